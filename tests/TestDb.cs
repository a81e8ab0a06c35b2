using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using BaseClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StoreLogic.Tests
{
    /// <summary>
    /// 每个测试一个新数据库：写 Config.ini，用 BaseOp.ExcSql 安装 db/schema.sql，设置登录会话
    /// </summary>
    public static class TestDb
    {
        public static string Dir;

        public static void Create()
        {
            Dir = Path.Combine(Path.GetTempPath(), "storelogic-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // Config.ini lives in the shared base directory and is rewritten for every test, so
            // tests must not run in parallel.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini"),
                "[DATABASE]\nProvider=SqlServerStandIn\nConnectionString=Data Source=" + Path.Combine(Dir, "store.db") + "\n"
                + "[EXPORT]\nDefaultDir=" + Dir + "\n[FILESTORE]\nPath=" + Path.Combine(Dir, "files") + "\n");
            string v_schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
            // GO is a batch separator, not SQL, so the script is split on lines holding only GO;
            // Multiline makes ^ and $ match at each line.
            foreach (string v_batch in Regex.Split(v_schema, @"^\s*GO\s*$", RegexOptions.Multiline))
            {
                // Blank batches, such as any text after the last GO, are skipped.
                if (v_batch.Trim().Length > 0) BaseOp.ExcSql(v_batch);
            }
            BaseOp.Userid = 7;
            BaseOp.Orgid = 1;
            BaseOp.Deptid = 3;
            BaseOp.Dept = "D01";
            BaseOp.Username = "wang";
            BaseOp.Datarang = "";
            BaseOp.whs = new DataTable();
            BaseOp.BillReport = new DataTable();
            GetBaseData.UserCs = new DataTable();
            GetBaseData.UserWhs = new DataTable();
            GetBaseData.UserStoretype = new DataTable();
            // These rows match the session set above: comp_id 1 = Orgid, D01 = Dept, wang =
            // Username.
            Exec("insert into tb_Comp (comp_id, comp_name) values (1, 'Org One')");
            Exec("insert into tb_dept (dept_id, dept_name) values ('D01', 'Stores')");
            Exec("insert into Tb_Muserinfo (u_code, u_name) values ('wang', 'Wang Wu')");
        }

        public static int Exec(string arg_sql)
        {
            return BaseOp.ExcSql(arg_sql);
        }

        public static string Value(string arg_sql)
        {
            return BaseOp.ReturnValu(arg_sql);
        }
    }
}

namespace StoreLogic.Tests
{
    /// <summary>
    /// 回答下一个消息框（在消息框的模态循环里由窗体计时器关闭它）
    /// </summary>
    public static class MessageAnswer
    {
        public static bool Answered;

        public static void Next(System.Windows.Forms.DialogResult arg_answer)
        {
            Answered = false;
            System.Windows.Forms.Timer v_timer = new System.Windows.Forms.Timer();
            v_timer.Interval = 200;
            v_timer.Tick += delegate
            {
                foreach (System.Windows.Forms.Form v_form in System.Windows.Forms.Application.OpenForms)
                {
                    // The timer is stopped first so that only one form, the first open one, gets
                    // the answer.
                    v_timer.Stop();
                    Answered = true;
                    v_form.DialogResult = arg_answer;
                    return;
                }
            };
            v_timer.Start();
        }
    }
}
