/*
 * Tests OparateStorageMove bills against a database that TestDb sets up empty, so any stock or
 * plan rows are inserted by the tests themselves. StockRows builds an in-memory table of stock
 * rows keyed by tid to feed AddOutPd. SavedBill chains InsertRow, AddOutPd and SaveData to store a
 * bill with two lines. The tests then check defaults, saving and refusal, listing by data range,
 * reading, approving, voiding, choosing out plans, printing and stock locking.
 */
using System;
using System.Data;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateStorageMoveTests
    {
        private readonly OparateStorageMove _move = new OparateStorageMove();

        public OparateStorageMoveTests()
        {
            TestDb.Create();
        }

        /// <summary>
        /// 新单加两行明细并保存，返回单据编号
        /// </summary>
        private long SavedBill(string arg_billno)
        {
            DataSet v_set = _move.InsertRow();
            v_set.Tables[0].Rows[0]["billno"] = arg_billno;
            long v_id = Convert.ToInt64(v_set.Tables[0].Rows[0]["whsmove_M_ID"]);
            // tids 11 and 12 become the two lines, which makes SaveData return 3 for one head and
            // two lines.
            _move.AddOutPd(v_id.ToString(), v_set.Tables[1], StockRows(11, 12).Select());
            Assert.Equal(3, _move.SaveData(v_set));
            return v_id;
        }

        /// <summary>
        /// Columns are added without a type, so every value here is stored as a string, and
        /// AddOutPd has to convert what it needs.
        /// </summary>
        private static DataTable StockRows(params long[] arg_tids)
        {
            DataTable v_table = new DataTable();
            foreach (string v_name in new[] { "tid", "mattype", "channel", "ctype", "cid", "unitid", "storagetime", "wunitid", "salevol", "netweight", "client" })
            {
                v_table.Columns.Add(v_name);
            }
            foreach (long v_tid in arg_tids)
            {
                v_table.Rows.Add(v_tid, "M", "C1", "T", 5, 2, "2026-11-02", 3, 1.5, 20, "ACME");
            }
            return v_table;
        }

        [Fact]
        public void M1_InsertRow_sets_defaults_and_the_users_only_warehouse()
        {
            // The table is replaced rather than extended, so only the rows added here count.
            BaseOp.whs = new DataTable();
            BaseOp.whs.Columns.Add("wh_Code");
            BaseOp.whs.Rows.Add("W01");
            DataRow v_row = _move.InsertRow().Tables[0].Rows[0];
            // On an empty database the first head id is 1.
            Assert.Equal(1L, Convert.ToInt64(v_row["whsmove_M_ID"]));
            Assert.Equal("N", v_row["approve"]);
            Assert.Equal("wang", v_row["creater"]);
            Assert.Equal(DateTime.Today, Convert.ToDateTime(v_row["credate"]));
            Assert.Equal("W01", v_row["wh_Code"]);

            BaseOp.whs.Rows.Add("W02");
            // With a second warehouse the choice is no longer unique, so wh_Code is left null.
            Assert.Equal(DBNull.Value, _move.InsertRow().Tables[0].Rows[0]["wh_Code"]);
        }

        [Fact]
        public void M2_SaveData_writes_head_and_lines_and_answers_minus_one_when_refused()
        {
            long v_id = SavedBill("YK001");
            Assert.Equal("2", TestDb.Value("select count(*) from Tb_Whs_StoMove_D where whsmove_M_ID=" + v_id));
            DataSet v_open = _move.RetrieveRow(v_id);
            v_open.Tables[0].Rows[0]["Remark"] = "edited";
            // Only the edited head is written, so the count is 1.
            Assert.Equal(1, _move.SaveData(v_open));
            // The stored receiver is "wang", while M5 expects RetrieveRow to return a different
            // value in that column.
            Assert.Equal("wang", TestDb.Value("select receiver from Tb_Whs_StoMove_M where whsmove_M_ID=" + v_id));

            DataSet v_again = _move.InsertRow();
            v_again.Tables[0].Rows[0]["whsmove_M_ID"] = v_id;
            // A new head that reuses an existing whsmove_M_ID is refused with -1.
            Assert.Equal(-1, _move.SaveData(v_again));
        }

        [Fact]
        public void M3_IfExist_counts_the_bill_number()
        {
            SavedBill("YK001");
            Assert.Equal(1, _move.IfExist("YK001"));
            Assert.Equal(0, _move.IfExist("YK'002"));
        }

        [Fact]
        public void M4_RetrieveList_keeps_to_the_data_range()
        {
            SavedBill("YK001");
            SavedBill("YK002");
            BaseOp.Datarang = "自己";
            DataTable v_list = _move.RetrieveList("");
            Assert.Equal(2, v_list.Rows.Count);
            // The newest bill is listed first, along with its orgname.
            Assert.Equal("YK002", v_list.Rows[0]["billno"]);
            Assert.Equal("Org One", v_list.Rows[0]["orgname"]);

            BaseOp.Userid = 8;
            Assert.Empty(_move.RetrieveList("").Rows);
            BaseOp.Datarang = "整个企业";
            // The filter uses the zy alias of RetrieveList's head table; with range 整个企业 user 8
            // still finds the bill.
            Assert.Single(_move.RetrieveList(" and zy.billno='YK001'").Rows);
        }

        [Fact]
        public void M5_RetrieveRow_returns_head_and_lines()
        {
            long v_id = SavedBill("YK001");
            DataSet v_set = _move.RetrieveRow(v_id);
            Assert.Equal("YK001", v_set.Tables[0].Rows[0]["billno"]);
            Assert.Equal("Wang Wu", v_set.Tables[0].Rows[0]["receiver"]);
            Assert.Equal(2, v_set.Tables[1].Rows.Count);
            // Each line keeps the client value copied from its stock row.
            Assert.Equal("ACME", v_set.Tables[1].Rows[0]["client"]);
        }

        [Fact]
        public void M6_Approve_sets_the_state_that_isApprove_reads()
        {
            long v_id = SavedBill("YK001");
            Assert.Equal("N", _move.isApprove(v_id));
            // The state is passed already wrapped in single quotes, yet isApprove reads back a
            // plain Y.
            Assert.Equal(1, _move.Approve(v_id, "'Y'"));
            Assert.Equal("Y", _move.isApprove(v_id));
        }

        [Fact]
        public void M7_DelBill_voids_the_bill_and_frees_its_lines()
        {
            long v_id = SavedBill("YK001");
            // 3 is the head plus two lines: the head stays with state "I", and its lines are
            // deleted.
            Assert.Equal(3, _move.DelBill(v_id));
            Assert.Equal("I", _move.isApprove(v_id));
            Assert.Equal("0", TestDb.Value("select count(*) from Tb_Whs_StoMove_D where whsmove_M_ID=" + v_id));
        }

        [Fact]
        public void M8_AddOutPd_copies_chosen_stock_and_skips_a_tid_already_there()
        {
            DataSet v_set = _move.InsertRow();
            DataTable v_lines = v_set.Tables[1];
            _move.AddOutPd("1", v_lines, StockRows(11, 12).Select());
            // tid 12 is already a line, so only tid 13 is added, giving 3 rows.
            _move.AddOutPd("1", v_lines, StockRows(12, 13).Select());
            Assert.Equal(3, v_lines.Rows.Count);
            // Each new line gets stootype "A", its createdate from storagetime, and salevol
            // converted to a decimal, here 1.5.
            Assert.Equal("A", v_lines.Rows[0]["stootype"]);
            Assert.Equal(new DateTime(2026, 11, 2), Convert.ToDateTime(v_lines.Rows[0]["createdate"]));
            Assert.Equal(1.5m, Convert.ToDecimal(v_lines.Rows[0]["salevol"]));
        }

        [Fact]
        public void M9_SelectPdList_lists_out_plans_on_the_condition()
        {
            TestDb.Exec("insert into View_OutPlan (tid, billno, batch, plan_totalpack, bagep5, Wh_Code) values (1, 'P1', 'B1', 10, 'x', 'W01')");
            TestDb.Exec("insert into View_OutPlan (tid, billno, batch, plan_totalpack, bagep5, Wh_Code) values (2, 'P2', 'B2', 20, 'y', 'W01')");
            TestDb.Exec("insert into View_OutPlan (tid, billno, batch, plan_totalpack, bagep5, Wh_Code) values (3, 'P3', 'B3', 30, 'z', 'W02')");
            // The condition includes its own order by, so the rows come back sorted by tid.
            DataTable v_list = _move.SelectPdList("Wh_Code='W01' order by tid");
            Assert.Equal(2, v_list.Rows.Count);
            // The out plan's batch shows up as batchid and plan_totalpack as packqty, and isflage
            // starts as "N".
            Assert.Equal("B2", v_list.Rows[1]["batchid"]);
            Assert.Equal(20m, Convert.ToDecimal(v_list.Rows[1]["packqty"]));
            Assert.Equal("N", v_list.Rows[1]["isflage"]);
        }

        [Fact]
        public void M10_BillPrint_returns_the_bill_head()
        {
            long v_id = SavedBill("YK001");
            Assert.Equal("YK001", _move.BillPrint(v_id).Tables[0].Rows[0]["billno"]);
        }

        [Fact]
        public void M11_UpDataWhs_locks_the_stock_of_the_bills_lines()
        {
            long v_id = SavedBill("YK001");
            // Setting trackid to tid links the bill's lines to StorageData trackids 11 and 12.
            TestDb.Exec("update Tb_Whs_StoMove_D set trackid=tid where whsmove_M_ID=" + v_id);
            TestDb.Exec("insert into StorageData (stotid, trackid, lockreason) values (1, 11, 0)");
            TestDb.Exec("insert into StorageData (stotid, trackid, lockreason) values (2, 12, 3)");
            TestDb.Exec("insert into StorageData (stotid, trackid, lockreason) values (3, 99, NULL)");
            // Two stock rows match those trackids and are updated.
            Assert.Equal(2, _move.UpDataWhs(v_id));
            Assert.Equal("1", TestDb.Value("select lockreason from StorageData where stotid=1"));
            // lockreason goes from 0 to 1 on stock 1 and from 3 to 6 on stock 2.
            Assert.Equal("6", TestDb.Value("select lockreason from StorageData where stotid=2"));
            // Stock 3's trackid 99 is on no line, and it reads back as "0".
            Assert.Equal("0", TestDb.Value("select lockreason from StorageData where stotid=3"));
        }
    }
}
