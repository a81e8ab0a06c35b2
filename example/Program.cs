/*
 * Rebuilds the database from schema.sql and runs one bill through OparateStorageMove. It moves to
 * the program's folder, deletes example.db, runs each GO-separated batch through BaseOp.ExcSql and
 * adds a company, department and user row. The BaseOp session fields are set before the bill is
 * created, saved, listed, approved and printed, in that order.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using BaseClient;
using StoreLogic;

namespace Example
{
    /// <summary>
    /// 调用程序的部分：安装数据库、设置登录会话，然后通过 OparateStorageMove 开一张移库单
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // Makes the relative names example.db, schema.sql and StoMove.xml resolve in the
            // program's own folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            File.Delete("example.db");
            // With Multiline, ^ and $ match at each line, so a line holding only GO (upper case,
            // since no IgnoreCase is given) ends a batch; the GO lines are dropped and blank
            // pieces are skipped below.
            foreach (string v_batch in Regex.Split(File.ReadAllText("schema.sql"), @"^\s*GO\s*$", RegexOptions.Multiline))
            {
                if (v_batch.Trim().Length > 0) BaseOp.ExcSql(v_batch);
            }
            BaseOp.ExcSql("insert into tb_Comp (comp_id, comp_name) values (1, 'Org One') insert into tb_dept (dept_id, dept_name) values ('D01', 'Stores') insert into Tb_Muserinfo (u_code, u_name) values ('wang', 'Wang Wu')");
            BaseOp.Userid = 7;
            BaseOp.Orgid = 1;
            BaseOp.Deptid = 3;
            BaseOp.Dept = "D01";
            BaseOp.Username = "wang";
            BaseOp.Datarang = "自己";

            OparateStorageMove v_move = new OparateStorageMove();
            DataSet v_bill = v_move.InsertRow();
            v_bill.Tables[0].Rows[0]["billno"] = "YK0001";
            Console.WriteLine("saved rows: " + v_move.SaveData(v_bill));
            foreach (DataRow v_row in v_move.RetrieveList("").Rows)
            {
                Console.WriteLine("bill " + v_row["whsmove_M_ID"] + " " + v_row["billno"] + " approve=" + v_row["approve"] + " by " + v_row["u_name"]);
            }
            long v_id = Convert.ToInt64(v_bill.Tables[0].Rows[0]["whsmove_M_ID"]);
            v_move.Approve(v_id, "'Y'");
            Console.WriteLine("approved: " + v_move.isApprove(v_id));
            BaseOp.Print(v_move.BillPrint(v_id), "StoMove", "", "");
            Console.WriteLine("printed to " + Path.GetFullPath("StoMove.xml"));
        }
    }
}
