/*
 * Tests OparateStorageFreeze, whose bills are typed by the stype string 冻結 or 解冻, against a
 * database that TestDb seeds with three StorageData rows. FreezeBill saves a 冻結 bill for stocks 1
 * and 2, and ThawBill saves a 解冻 bill for everything that FreezeStorage still lists as frozen.
 * Together they give the states that the detail lists, FreezeQty, IsThaw and IsBillThaw are
 * checked in. Saving or deleting a bill also writes an UpdateFreezeStorage request row, which the
 * tests count.
 */
using System;
using System.Data;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateStorageFreezeTests
    {
        private readonly OparateStorageFreeze _freeze = new OparateStorageFreeze();

        public OparateStorageFreezeTests()
        {
            TestDb.Create();
            for (int i = 1; i <= 3; i++)
            {
                // Stock i gets trackid 500+i, batch Bi and realqty 10*i (10, 20, 30); all three
                // share material 11 and warehouse 31.
                TestDb.Exec("insert into StorageData (stotid, trackid, matid, batch, whsid, locationid, ownid, realqty, MatStatus, bdate, shelflife) values ("
                    + i + ", " + (500 + i) + ", 11, 'B" + i + "', 31, 51, 21, " + (10 * i) + ", 'A', '2026-10-0" + i + "', 90)");
            }
        }

        /// <summary>
        /// 冻结前两条库存的单据
        /// </summary>
        private long FreezeBill(string arg_billno)
        {
            DataSet v_set = _freeze.InsertRow("冻结");
            v_set.Tables[0].Rows[0]["billno"] = arg_billno;
            long v_id = Convert.ToInt64(v_set.Tables[0].Rows[0]["Whsfreeze_MID"]);
            // The condition here has no " where " or " and "; this SelectPdList puts it into its
            // own where clause, unlike the check class.
            _freeze.AddOutPd(v_id.ToString(), v_set.Tables[1], _freeze.SelectPdList("s.stotid<3").Select(), "冻结");
            Assert.Equal(3, _freeze.SaveData(v_set));
            return v_id;
        }

        /// <summary>
        /// 解冻全部冻结库存的单据
        /// </summary>
        private long ThawBill()
        {
            DataSet v_set = _freeze.InsertRow("解冻");
            long v_id = Convert.ToInt64(v_set.Tables[0].Rows[0]["Whsfreeze_MID"]);
            // FreezeStorage("") lists every frozen stock line, so this bill thaws all of them; its
            // SaveData result is not checked.
            _freeze.AddOutPd(v_id.ToString(), v_set.Tables[1], _freeze.FreezeStorage("").Select(), "解冻");
            _freeze.SaveData(v_set);
            return v_id;
        }

        [Fact]
        public void Z1_InsertRow_sets_defaults_and_the_users_only_warehouse()
        {
            // The single warehouse row is what lets InsertRow fill wh_Code; the stype passed in is
            // copied into the head.
            BaseOp.whs.Columns.Add("wh_Code");
            BaseOp.whs.Rows.Add("W01");
            DataSet v_set = _freeze.InsertRow("冻结");
            Assert.Equal(2, v_set.Tables.Count);
            DataRow v_head = v_set.Tables[0].Rows[0];
            Assert.Equal("0", v_head["state"]);
            Assert.Equal("冻结", v_head["stype"]);
            Assert.Equal("wang", v_head["creater"]);
            Assert.Equal("W01", v_head["wh_Code"]);
            Assert.Equal(DateTime.Today, Convert.ToDateTime(v_head["credate"]));
        }

        [Fact]
        public void Z2_SaveData_writes_the_bill_and_asks_for_a_frozen_stock_update()
        {
            long v_id = FreezeBill("DJ001");
            Assert.Equal("2", TestDb.Value("select count(*) from Whsfreeze_D where Whsfreeze_MID=" + v_id));
            // After saving, exactly one UpdateFreezeStorage request exists, and its arg is the
            // bill id as text.
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request where service='UpdateFreezeStorage' and arg='" + v_id + "'"));
            DataSet v_again = _freeze.InsertRow("冻结");
            v_again.Tables[0].Rows[0]["Whsfreeze_MID"] = v_id;
            // As in the other bill classes, a reused head id makes SaveData return -1.
            Assert.Equal(-1, _freeze.SaveData(v_again));
        }

        [Fact]
        public void Z3_IfExist_counts_the_bill_number()
        {
            FreezeBill("DJ001");
            Assert.Equal(1, _freeze.IfExist("DJ001"));
            Assert.Equal(0, _freeze.IfExist("DJ'002"));
        }

        [Fact]
        public void Z4_RetrieveList_lists_bills_of_the_type_within_the_data_range()
        {
            long v_first = FreezeBill("DJ001");
            long v_second = FreezeBill("DJ002");
            // The thaw bill is made here so the 解冻 list below has exactly one bill to find.
            ThawBill();
            BaseOp.Datarang = "自己";
            // The second argument chooses the stype, so the thaw bill stays out of this two-row
            // list; the newer freeze bill comes first, along with its orgname.
            DataTable v_list = _freeze.RetrieveList("", "冻结");
            Assert.Equal(2, v_list.Rows.Count);
            Assert.Equal(v_second, Convert.ToInt64(v_list.Rows[0]["Whsfreeze_MID"]));
            Assert.Equal("Org One", v_list.Rows[0]["orgname"]);
            Assert.Single(_freeze.RetrieveList("", "解冻").Rows);
            BaseOp.Userid = 8;
            // Under user 8 the 自己 range hides every bill.
            Assert.Empty(_freeze.RetrieveList("", "冻结").Rows);
        }

        [Fact]
        public void Z5_detail_lists_of_counts_moves_freezes_frozen_stock_and_thaws()
        {
            // These count and move rows are inserted directly with no bill class involved; the
            // check head has two lines and the move head has one.
            TestDb.Exec("insert into WHSCHECK_M (WhsCheck_MID, Posted_ID, Org_ID) values (1, 7, 1)");
            TestDb.Exec("insert into WHSCHECK_D (WhsCheck_DID, WhsCheck_MID) values (1, 1)");
            TestDb.Exec("insert into WHSCHECK_D (WhsCheck_DID, WhsCheck_MID) values (2, 1)");
            TestDb.Exec("insert into Tb_Whs_StoMove_M (whsmove_M_ID, billno, approve, createid) values (1, 'YK1', 'N', 7)");
            TestDb.Exec("insert into Tb_Whs_StoMove_D (whsmove_D_ID, whsmove_M_ID) values (1, 1)");
            BaseOp.Datarang = "自己";
            // Two check lines come back, one per WHSCHECK_D row under head 1.
            Assert.Equal(2, _freeze.WhsWhsCheckDetail("").Rows.Count);
            Assert.Equal("YK1", _freeze.WhsWhsMoveDetail("").Rows[0]["billno"]);
            FreezeBill("DJ001");
            Assert.Equal(2, _freeze.WhsFreezeDetail("").Rows.Count);
            // The condition is appended after " and ", and only stock 2 has batch B2.
            DataTable v_frozen = _freeze.FreezeStorage(" and s.batch='B2'");
            Assert.Single(v_frozen.Rows);
            // The frozen quantity is stock 2's whole realqty of 20.
            Assert.Equal(20m, Convert.ToDecimal(v_frozen.Rows[0]["freezeqty"]));
            ThawBill();
            // Once the thaw bill is saved, nothing counts as frozen any more, and the thaw detail
            // shows its two lines.
            Assert.Empty(_freeze.FreezeStorage("").Rows);
            Assert.Equal(2, _freeze.WhsThawDetail("").Rows.Count);
        }

        [Fact]
        public void Z6_RetrieveRow_returns_head_and_lines()
        {
            long v_id = FreezeBill("DJ001");
            DataSet v_set = _freeze.RetrieveRow(v_id);
            Assert.Equal("DJ001", v_set.Tables[0].Rows[0]["billno"]);
            Assert.Equal(2, v_set.Tables[1].Rows.Count);
            // storageid 1 on the first line is stock 1, the first stock on the bill.
            Assert.Equal(1L, Convert.ToInt64(v_set.Tables[1].Rows[0]["storageid"]));
        }

        [Fact]
        public void Z7_DelBill_voids_the_bill_and_asks_for_a_frozen_stock_update()
        {
            long v_id = FreezeBill("DJ001");
            // DelBill returns 3, but the head survives with state "I", so the bill is voided
            // rather than removed.
            Assert.Equal(3, _freeze.DelBill(v_id));
            Assert.Equal("I", _freeze.isApprove(v_id));
            // The voided bill no longer counts toward stock 1's frozen quantity.
            Assert.Equal(0, _freeze.FreezeQty(1));
            // Two requests are expected: one from the save and one from the delete.
            Assert.Equal("2", TestDb.Value("select count(*) from StandIn_Request where service='UpdateFreezeStorage'"));
        }

        [Fact]
        public void Z8_Approve_sets_the_state_that_isApprove_reads()
        {
            long v_id = FreezeBill("DJ001");
            Assert.Equal("0", _freeze.isApprove(v_id));
            // Here the state is passed as a plain "Y", unlike the move class, which takes it
            // already quoted.
            Assert.Equal(1, _freeze.Approve(v_id, "Y"));
            Assert.Equal("Y", _freeze.isApprove(v_id));
        }

        [Fact]
        public void Z9_AddOutPd_copies_stock_for_a_freeze_and_freeze_lines_for_a_thaw()
        {
            DataSet v_set = _freeze.InsertRow("冻结");
            DataTable v_lines = v_set.Tables[1];
            DataTable v_stock = _freeze.SelectPdList("1=1");
            _freeze.AddOutPd("1", v_lines, v_stock.Select("stotid<3"), "冻结");
            // Stock 2 is in both selections and is added only once, giving 3 lines.
            _freeze.AddOutPd("1", v_lines, v_stock.Select("stotid>1"), "冻结");
            Assert.Equal(3, v_lines.Rows.Count);
            DataRow v_line = v_lines.Rows[1];
            // Rows[1] is stock 2: storageid and stockid both take its stotid, trackno its trackid
            // 502, and freezeqty its full realqty of 20.
            Assert.Equal(2L, Convert.ToInt64(v_line["storageid"]));
            Assert.Equal(2L, Convert.ToInt64(v_line["stockid"]));
            Assert.Equal("B2", v_line["batchno"]);
            Assert.Equal(502L, Convert.ToInt64(v_line["trackno"]));
            Assert.Equal(20m, Convert.ToDecimal(v_line["freezeqty"]));

            FreezeBill("DJ001");
            DataSet v_thaw = _freeze.InsertRow("解冻");
            DataTable v_frozen = _freeze.FreezeStorage("");
            // For a thaw, the lines are built from FreezeStorage rows, and each one keeps the
            // freezedid of the frozen line it undoes.
            _freeze.AddOutPd("9", v_thaw.Tables[1], v_frozen.Select(), "解冻");
            DataRow v_thawline = v_thaw.Tables[1].Select("storageid=2")[0];
            Assert.Equal(v_frozen.Select("stotid=2")[0]["freezedid"], v_thawline["freezedid"]);
            Assert.Equal("B2", v_thawline["batchno"]);
        }

        [Fact]
        public void Z10_SelectPdList_lists_stock_on_the_condition()
        {
            // Only stocks 2 and 3 have realqty of at least 20, and stock 2 is listed first.
            DataTable v_list = _freeze.SelectPdList("s.realqty>=20");
            Assert.Equal(2, v_list.Rows.Count);
            Assert.Equal(2L, Convert.ToInt64(v_list.Rows[0]["storageid"]));
            Assert.Equal(20m, Convert.ToDecimal(v_list.Rows[0]["freezeqty"]));
        }

        [Fact]
        public void Z11_BillPrint_returns_the_bill_head()
        {
            long v_id = FreezeBill("DJ001");
            Assert.Equal("DJ001", _freeze.BillPrint(v_id).Tables[0].Rows[0]["billno"]);
        }

        [Fact]
        public void Z12_FreezeQty_nets_freezes_against_thaws_and_StorageQty_reads_the_stock()
        {
            FreezeBill("DJ001");
            // After the freeze, stock 2 has 20 frozen; the thaw subtracts 20 again, so the net is
            // 0.
            Assert.Equal(20, _freeze.FreezeQty(2));
            ThawBill();
            Assert.Equal(0, _freeze.FreezeQty(2));
            Assert.Equal(30, _freeze.StorageQty(3));
            // For an unknown stock id, StorageQty returns 0 rather than failing.
            Assert.Equal(0, _freeze.StorageQty(9));
        }

        [Fact]
        public void Z13_IsThaw_and_IsBillThaw_count_thaw_lines()
        {
            long v_id = FreezeBill("DJ001");
            // min picks the bill's first line, which is the line IsThaw is asked about.
            string v_line = TestDb.Value("select min(Whsfreeze_Did) from Whsfreeze_D");
            Assert.Equal(0, _freeze.IsThaw(v_line));
            Assert.Equal(0, _freeze.IsBillThaw(v_id.ToString()));
            ThawBill();
            Assert.Equal(1, _freeze.IsThaw(v_line));
            // After the thaw, that one freeze line has 1 thaw line pointing to it, and the whole
            // bill has 2, one per freeze line.
            Assert.Equal(2, _freeze.IsBillThaw(v_id.ToString()));
        }
    }
}
