/*
 * Checks the outbound bill logic of OparateOutStore against a database that TestDb.Create rebuilds
 * before each test. SavedBill makes the common fixture: AddRow("2") gives a head, two lines on
 * tracks 501 and 502 are added, and SaveData writes them. Most tests then read back, approve,
 * list, print, export or delete that bill by its STORE_ID. Static values on BaseOp and
 * GetBaseData, such as the warehouse list, org id, user id, data range, report table and user
 * warehouses, change what the calls return. Storage update requests are counted in
 * StandIn_Request, and fee statistics and history are read from StandIn_ tables.
 */
using System;
using System.Data;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateOutStoreTests
    {
        private readonly OparateOutStore _out = new OparateOutStore();

        public OparateOutStoreTests()
        {
            TestDb.Create();
        }

        /// <summary>
        /// 新单两行明细，保存
        /// </summary>
        private DataSet SavedBill(string arg_remark)
        {
            DataSet v_set = _out.AddRow("2");
            DataRow v_head = v_set.Tables[0].Rows[0];
            // REMARK doubles as the bill number that IsExistbillno looks for.
            v_head["REMARK"] = arg_remark;
            v_head["CS"] = "ACME";
            v_head["IN_SEALNO"] = "S1";
            DataTable v_lines = v_set.Tables[1];
            // Each line needs the head's STORE_ID and its own PRE_ID. The tracks are 501 and 502,
            // with one unit each.
            for (int i = 1; i <= 2; i++)
            {
                DataRow v_line = v_lines.NewRow();
                v_line["STORE_ID"] = v_head["STORE_ID"];
                v_line["PRE_ID"] = BaseOp.GetTableId("storedetail");
                v_line["TRACK_ID"] = 500 + i;
                v_line["IN_QTY"] = 1;
                v_lines.Rows.Add(v_line);
            }
            // Three rows are written: the head and two lines.
            Assert.Equal(3, _out.SaveData(v_set));
            return v_set;
        }

        private static long Id(DataSet arg_set)
        {
            // A bill is identified by the STORE_ID of its one head row.
            return Convert.ToInt64(arg_set.Tables[0].Rows[0]["STORE_ID"]);
        }

        [Fact]
        public void O1_AddRow_and_AddHead_set_the_new_bill_and_the_only_warehouse()
        {
            // With exactly one warehouse in BaseOp.whs, AddRow fills WHS_CODE with it.
            BaseOp.whs = new DataTable();
            BaseOp.whs.Columns.Add("WHS_CODE");
            BaseOp.whs.Rows.Add("W01");
            DataSet v_set = _out.AddRow("2");
            Assert.Equal(4, v_set.Tables.Count);
            DataRow v_head = v_set.Tables[0].Rows[0];
            Assert.Equal("W01", v_head["WHS_CODE"]);
            Assert.Equal("2", v_head["IN_TYPE"]);
            Assert.Equal(DateTime.Today, Convert.ToDateTime(v_head["BEG_STORE_DATE"]));
            DataRow v_second = _out.AddHead(v_set.Tables[0]);
            // AddHead sets IN_TYPE "6", whatever type AddRow was given, and the next store id.
            Assert.Equal("6", v_second["IN_TYPE"]);
            Assert.Equal(Id(v_set) + 1, Convert.ToInt64(v_second["STORE_ID"]));
        }

        [Fact]
        public void O2_numbers_in_use_are_counted_in_the_users_organisation()
        {
            long v_id = Id(SavedBill("R1"));
            // Order and in-store numbers are set on every head so that each check below has one
            // match.
            TestDb.Exec("update store set ORDER_NO='O1', IN_STORE_NO='I1'");
            Assert.Equal(1, _out.IsExistbillno("R1"));
            // A number containing a single quote counts as 0 rather than failing the query.
            Assert.Equal(0, _out.IsExistbillno("R'2"));
            Assert.Equal(1, _out.IsExistsealno("S1"));
            Assert.Equal(1, _out.IsExistCarriageno("O1"));
            Assert.Equal(1, _out.IsExistinstoreno("I1"));
            // IsExistStoredetail returns the bill's line count, 2.
            Assert.Equal(2, _out.IsExistStoredetail(v_id));
            // Counts are limited to BaseOp.Orgid, so under org 2 seal S1 is not found.
            BaseOp.Orgid = 2;
            Assert.Equal(0, _out.IsExistsealno("S1"));
        }

        [Fact]
        public void O3_approve_and_bill_state()
        {
            long v_id = Id(SavedBill("R1"));
            // A freshly saved bill reads as approval step "1".
            Assert.Equal("1", _out.isApprove(v_id));
            Assert.Equal(1, _out.Approve(v_id, "2"));
            Assert.Equal("2", _out.isApprove(v_id));
            // Approving records the operator name in PRV_ID and today's time in PRV_TIME.
            Assert.Equal("wang", TestDb.Value("select PRV_ID from store"));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(TestDb.Value("select PRV_TIME from store")).Date);
            // After Approve with an empty step and a STORE_B value, AffirmList shows the bill.
            _out.Approve(v_id, "");
            TestDb.Exec("update store set STORE_B='B1'");
            Assert.Single(_out.AffirmList("").Rows);
            TestDb.Exec("update storedetail set pre_type='1' where TRACK_ID=501");
            // One line with pre_type "1" makes isAffirm return 1.
            Assert.Equal(1, _out.isAffirm(v_id));
            TestDb.Exec("insert into operateoutstore (store_ID, status) values (" + v_id + ", 2)");
            TestDb.Exec("insert into operateoutstore (store_ID, status) values (" + v_id + ", 5)");
            // With statuses 2 and 5 recorded for the bill, GetInstatus gives "5".
            Assert.Equal("5", _out.GetInstatus(v_id));
        }

        [Fact]
        public void O6_RetrieveRow_returns_head_lines_and_fees()
        {
            long v_id = Id(SavedBill("R1"));
            // A fee_d row for the bill fills the third table.
            TestDb.Exec("insert into fee_d (PAY_RULE_ID, STORE_ID, FeeCode) values (1, " + v_id + ", 'CN017')");
            DataSet v_set = _out.RetrieveRow(v_id);
            Assert.Equal(4, v_set.Tables.Count);
            Assert.Equal("R1", v_set.Tables[0].Rows[0]["REMARK"]);
            Assert.Equal(2, v_set.Tables[1].Rows.Count);
            Assert.Single(v_set.Tables[2].Rows);
        }

        [Fact]
        public void O7_DelBill_flags_a_bill_that_IsCanDele_allows()
        {
            long v_id = Id(SavedBill("R1"));
            Assert.Equal("", _out.IsCanDele(v_id));
            TestDb.Exec("insert into operateinstore (store_id) values (" + v_id + ")");
            // Any operateinstore row for the bill makes IsCanDele return this message.
            Assert.StartsWith("入仓单已通知出仓", _out.IsCanDele(v_id));
            // DelBill does not consult IsCanDele. It returns 1, sets DEL_FLAG instead of removing
            // rows, and adds a second UpdateStorage request.
            Assert.Equal(1, _out.DelBill(v_id));
            Assert.Equal("1", TestDb.Value("select DEL_FLAG from store"));
            Assert.Equal("2", TestDb.Value("select count(*) from StandIn_Request where service='UpdateStorage'"));
        }

        [Fact]
        public void O9_SaveData_asks_for_a_storage_update_when_lines_changed()
        {
            DataSet v_set = SavedBill("R1");
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request where arg='" + Id(v_set) + "'"));
            v_set.Tables[0].Rows[0]["LINK_NO"] = "L9";
            // A change to the head only writes 1 row and adds no storage request.
            Assert.Equal(1, _out.SaveData(v_set));
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request"));
            v_set.Tables[0].Rows[0]["LINK_NO"] = "L10";
            // SaveSendData saves LINK_NO and always adds a request.
            Assert.Equal(1, _out.SaveSendData(v_set));
            Assert.Equal("2", TestDb.Value("select count(*) from StandIn_Request"));
            Assert.Equal("L10", TestDb.Value("select LINK_NO from store"));
        }


        [Fact]
        public void O8_SelectPd_lists_free_locations_of_the_owners_warehouse()
        {
            // Warehouse W01 belongs to customer 5. Cells 1 and 2 are free; cell 3 has used_flag
            // "1" and stays out of the result.
            TestDb.Exec("insert into bas_warehouse (whs_id, whs_code, cs_id) values (1, 'W01', 5)");
            TestDb.Exec("insert into bas_whs_cell_rl (whs_cell_id, whs_id, org_id, used_flag, cell_no, room_no, layer_no, p_width, p_height, p_long) values (1, 1, 1, '0', 'C1', 'R1', 'L1', 1, 2, 3)");
            TestDb.Exec("insert into bas_whs_cell_rl (whs_cell_id, whs_id, org_id, used_flag, cell_no, room_no, layer_no, p_width, p_height, p_long) values (2, 1, 1, '0', 'C2', 'R1', 'L1', 1, 2, 3)");
            TestDb.Exec("insert into bas_whs_cell_rl (whs_cell_id, whs_id, org_id, used_flag, cell_no, room_no, layer_no) values (3, 1, 1, '1', 'C3', 'R1', 'L1')");
            DataTable v_free = _out.SelectPd("W01", "", "", 5);
            Assert.Equal(2, v_free.Rows.Count);
            // places joins cell, room, layer, width, height and length with hyphens.
            Assert.Equal("C1-R1-L1-1-2-3", v_free.Rows[0]["places"]);
            Assert.True(v_free.Columns.Contains("STORE_ID"));
            // Kind "3" filters on cell number. Kind "2" with R9 matches nothing.
            Assert.Equal("C2", _out.SelectPd("W01", "3", "C2", 5).Rows[0]["cell_no"]);
            Assert.Empty(_out.SelectPd("W01", "2", "R9", 5).Rows);
        }

        [Fact]
        public void O10_lines_from_stock_one_bill_one_row_per_track()
        {
            DataSet v_stock = SavedBill("R1");
            // Stock lines come from the first saved bill. MARK_NO and IN_UNIT_RATE are set so
            // their copy can be checked.
            DataTable v_stocklines = _out.RetrieveRow(Id(v_stock)).Tables[1];
            v_stocklines.Rows[0]["MARK_NO"] = "M1";
            v_stocklines.Rows[0]["IN_UNIT_RATE"] = 2.5m;
            DataSet v_set = _out.AddRow("2");
            DataTable v_lines = v_set.Tables[1];
            DataRow v_current = v_lines.NewRow();
            v_current["STORE_ID"] = v_set.Tables[0].Rows[0]["STORE_ID"];
            v_current["PRE_ID"] = BaseOp.GetTableId("storedetail");
            v_lines.Rows.Add(v_current);
            // The current line takes the first stock row and one new line takes the second, so the
            // call returns 2. Quantities are not copied.
            Assert.Equal(2, _out.AddOutPd(v_lines, v_current, 1, v_stocklines.Select()));
            Assert.Equal(2, v_lines.Rows.Count);
            Assert.Equal("M1", v_current["MARK_NO"]);
            Assert.Equal(2.5m, Convert.ToDecimal(v_current["IN_UNIT_RATE"]));
            Assert.Equal(DBNull.Value, v_current["IN_QTY"]);
            // Offering a track the bill already holds adds nothing and returns 0. It also clears
            // the current line's TRACK_ID to "".
            Assert.Equal(0, _out.AddOutPd(v_lines, v_current, 1, new[] { v_stocklines.Rows[0] }));
            Assert.Equal("", v_current["TRACK_ID"]);

            // This overload appends new lines under the given store id, 99. One row is added here.
            Assert.Equal(1, _out.AddOutPd(v_lines, 99, v_stocklines.Select()));
            Assert.Equal(3, v_lines.Rows.Count);
            Assert.Equal("99", v_lines.Rows[2]["STORE_ID"].ToString());
        }

        [Fact]
        public void O11_SelectPdList_finds_each_kind_of_count_difference()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("update store set STORE_B='B1'");
            // Count lines: pre 1 counts 3 on track 501, pre 2 counts 2 on track -1, and pre 3
            // counts 0 on track 502. The update below gives them all count number B1.
            TestDb.Exec("insert into s_storedetail (pre_id, store_id, track_id, qty) values (1, " + v_id + ", 501, 3)");
            TestDb.Exec("insert into s_storedetail (pre_id, store_id, track_id, qty) values (2, " + v_id + ", -1, 2)");
            TestDb.Exec("insert into s_storedetail (pre_id, store_id, track_id, qty) values (3, " + v_id + ", 502, 0)");
            TestDb.Exec("insert into r_battrack_storage (track_id, pre_type, whs_name, c_cell_no, c_lot_no) values (501, 2, 'W01', 'C1', 'L1')");
            TestDb.Exec("update s_storedetail set store_b='B1'");
            // 多1单库存 returns 2 rows. track_name is the count number followed by 盘库实物, and places
            // joins warehouse name and cell.
            DataTable v_more = _out.SelectPdList(" and 1=1", "多1单库存");
            Assert.Equal(2, v_more.Rows.Count);
            DataRow v_first = v_more.Select("pre_id=1")[0];
            Assert.Equal("B1盘库实物", v_first["track_name"]);
            Assert.Equal("B1", v_first["snofrom"]);
            Assert.Equal("W01-C1", v_first["places"]);
            // 1单多库存 finds pre 2, whose track is -1.
            Assert.Equal(2L, Convert.ToInt64(_out.SelectPdList("", "1单多库存").Rows[0]["pre_id"]));
            // 盘点差异 finds a single row.
            Assert.Single(_out.SelectPdList("", "盘点差异").Rows);
        }

        [Fact]
        public void O12_print_data_by_procedures_and_the_report_table()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("insert into sd_pallet (pallet_id, store_id, pallet_no) values (1, " + v_id + ", 'P1')");
            // BillPrint by id returns the head and the two lines.
            DataSet v_bill = _out.BillPrint(v_id);
            Assert.Equal("R1", v_bill.Tables[0].Rows[0]["REMARK"]);
            Assert.Equal(2, v_bill.Tables[1].Rows.Count);
            // This overload writes OutBill.xml, whose second table holds the lines.
            _out.BillPrint(v_id.ToString(), "OutBill");
            DataSet v_printed = new DataSet();
            v_printed.ReadXml(System.IO.Path.Combine(TestDb.Dir, "OutBill.xml"));
            Assert.Equal(2, v_printed.Tables[1].Rows.Count);
            // SplitPrint writes Split.xml with the bill's pallets in its second table.
            _out.SplitPrint(v_id.ToString(), "Split");
            v_printed = new DataSet();
            v_printed.ReadXml(System.IO.Path.Combine(TestDb.Dir, "Split.xml"));
            Assert.Equal("P1", v_printed.Tables[1].Rows[0]["pallet_no"]);

            BaseOp.BillReport.Columns.Add("BILLREPORT_ID", typeof(int));
            BaseOp.BillReport.Columns.Add("BILLREPORT_TYPE");
            BaseOp.BillReport.Columns.Add("BILLREPORT_SQL");
            // Report 4's SQL names the bill id as @sv_id. An id with no row, 5, gives null.
            BaseOp.BillReport.Rows.Add(4, "r_sto", "select REMARK from store where STORE_ID=@sv_id");
            Assert.Equal("R1", _out.BillPrint(v_id, 4).Tables[0].Rows[0]["REMARK"]);
            Assert.Null(_out.BillPrint(v_id, 5));
            Assert.Equal(2, _out.WorksheetPrint(v_id).Tables[0].Rows.Count);
            // Warehouse work print lists track 501 first.
            Assert.Equal("501", _out.WhsWorkPrint(v_id).Tables[0].Rows[0]["TRACK_ID"].ToString());
        }

        [Fact]
        public void O14_FeeRefered_marks_the_bill_or_clears_the_storage_source()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("insert into storage (store_id, source_sn) values (" + v_id + ", 'S1')");
            // "是" sets FEE_REFERED to 1 on the bill.
            Assert.Equal(1, _out.FeeRefered(v_id, "是"));
            Assert.Equal("1", TestDb.Value("select FEE_REFERED from store"));
            // "否" clears source_sn on the bill's storage rows to an empty string.
            Assert.Equal(1, _out.FeeRefered(v_id, "否"));
            Assert.Equal("", TestDb.Value("select source_sn from storage"));
        }

        [Fact]
        public void O13_SendReport_is_recorded_and_StatFee_answers_from_the_server()
        {
            // SendReport records a request whose arg is "9,22" for report 9 and returns it.
            Assert.Equal("9,22", _out.SendReport(9).Tables[0].Rows[0]["arg"]);
            TestDb.Exec("insert into StandIn_StatFee (csno, fee_name, fee_amt) values ('C1', 'rent', 12)");
            TestDb.Exec("insert into StandIn_StatFee (csno, fee_name, fee_amt) values ('C2', 'rent', 5)");
            // Fee statistics are filtered by customer, so only C1's rent row of 12 comes back.
            DataTable v_fee = _out.StatFee("C1", "", "", "", "2026-01-01", "2026-12-31", "", "", "").Tables[0];
            Assert.Single(v_fee.Rows);
            Assert.Equal(12m, Convert.ToDecimal(v_fee.Rows[0]["fee_amt"]));
        }


        [Fact]
        public void O4_lists_show_bills_by_state_within_the_data_range_and_rights()
        {
            long v_first = Id(SavedBill("R1"));
            long v_second = Id(SavedBill("R2"));
            // Both bills get owner C01, warehouse W01 and count number LT01. The first is then
            // unapproved and dated 2026-01-01.
            TestDb.Exec("update store set CS_NO='C01', WHS_CODE='W01', STORE_B='LT01'");
            TestDb.Exec("update store set BEG_STORE_DATE='2026-01-01', APPROVE='0' where STORE_ID=" + v_first);
            TestDb.Exec("insert into DELIVERYSHEET (STORE_DETAIL_ID, ORG_ID, STORE_ID, CM_CODE, GOODSNO) values (1, 1, " + v_second + ", 'CM1', 'G1')");
            TestDb.Exec("insert into R_COMMODITY_CM (ORG_ID, CM_CODE, C_NAME) values (1, 'CM1', 'Tea')");
            TestDb.Exec("insert into r_commodity_info (ORG_ID, COMMODITY_NO, PC_ID) values (1, 'G1', 5)");
            TestDb.Exec("insert into P_COMMODITY_CATEGORY (PC_ID, ORG_ID, NAME) values (5, 1, 'Drinks')");
            BaseOp.Datarang = "0";
            // InformList shows only the second bill. Owner code, commodity name and category come
            // from the delivery sheet and the commodity tables.
            DataTable v_inform = _out.InformList(" and 1=1");
            Assert.Single(v_inform.Rows);
            Assert.Equal(v_second, Convert.ToInt64(v_inform.Rows[0]["STORE_ID"]));
            Assert.Equal("C01", v_inform.Rows[0]["货主编码"]);
            Assert.Equal("Tea", v_inform.Rows[0]["商品名称"]);
            Assert.Equal("Drinks", v_inform.Rows[0]["商品分类"]);
            // The unapproved first bill is the first row of AffirmList.
            Assert.Equal(v_first, Convert.ToInt64(_out.AffirmList("").Rows[0]["STORE_ID"]));
            DataTable v_all = _out.ReturnList("");
            Assert.Equal(2, v_all.Rows.Count);
            // ReturnList shows both bills, with the second first.
            Assert.Equal(v_second, Convert.ToInt64(v_all.Rows[0]["STORE_ID"]));

            // Once user warehouses are listed, bills show only if SYS_USER_WHS grants W01 to user
            // 7 in org 1 with DEL_FLAG "0".
            GetBaseData.UserWhs.Columns.Add("WHS_CODE");
            GetBaseData.UserWhs.Rows.Add("W01");
            Assert.Empty(_out.ReturnList("").Rows);
            TestDb.Exec("insert into SYS_USER_WHS (USER_ID, ORG_ID, WHS_CODE, DEL_FLAG) values (7, 1, 'W01', '0')");
            Assert.Equal(2, _out.ReturnList("").Rows.Count);
            // User 8 has no warehouse right, so InformList is empty.
            BaseOp.Userid = 8;
            Assert.Empty(_out.InformList("").Rows);
        }

        [Fact]
        public void O5_fee_lists_of_today_of_all_bills_and_of_storage_fees()
        {
            long v_first = Id(SavedBill("R1"));
            long v_second = Id(SavedBill("R2"));
            // Both bills are approved step "2" for customer C01, with begging set to 1.
            TestDb.Exec("update store set APPROVE='2', begging=1, CS_NO='C01'");
            TestDb.Exec("insert into fee_d (PAY_RULE_ID, STORE_ID, FeeCode, DEL_FLAG, MODIFY_TIME) values (1, " + v_first + ", 'CN017', '0', datetime('now','localtime'))");
            TestDb.Exec("insert into fee_d (PAY_RULE_ID, STORE_ID, FeeCode, DEL_FLAG, MODIFY_TIME) values (2, " + v_second + ", 'CN001', '0', '2020-01-01')");
            // Only the fee modified today is listed. The 2020 fee of the second bill is left out.
            DataTable v_today = _out.StoreFeeList("");
            Assert.Single(v_today.Rows);
            Assert.Equal(v_first, Convert.ToInt64(v_today.Rows[0]["STORE_ID"]));
            Assert.Equal(2, _out.StorageFeeList(" where 1=1").Rows.Count);
            // With the org filter, history lists the first bill only.
            DataTable v_his = _out.HisStorageFeeList(" where store.ORG_ID=1");
            Assert.Single(v_his.Rows);
            Assert.Equal(v_first, Convert.ToInt64(v_his.Rows[0]["store_id"]));
        }

        [Fact]
        public void O5_HisStorageFeeList_of_a_customer_and_its_show_list_come_from_the_server()
        {
            TestDb.Exec("insert into StandIn_HisDayWhsPd (csid, bgdate, countday, show, store_no, fee_amt) values (5, '2026-11-01', '30', 0, 'A1', 10)");
            TestDb.Exec("insert into StandIn_HisDayWhsPd (csid, bgdate, countday, show, store_no, fee_amt) values (5, '2026-11-01', '30', 0, 'A2', 20)");
            TestDb.Exec("insert into StandIn_HisDayWhsPd (csid, bgdate, countday, show, store_no, fee_amt) values (5, '2026-11-01', '30', 1, 'A1', 30)");
            // Rows with show 0 go to HisStorageFeeList, and the row with show 1 goes to the show
            // list. Customer 6 has none.
            Assert.Equal(2, _out.HisStorageFeeList(5, "2026-11-01", "30").Rows.Count);
            Assert.Equal(30m, Convert.ToDecimal(_out.HisStorageFeeShowList(5, "2026-11-01", "30").Rows[0]["fee_amt"]));
            Assert.Empty(_out.HisStorageFeeList(6, "2026-11-01", "30").Rows);
        }

        [Fact]
        public void O15_stock_and_remaining_quantities()
        {
            TestDb.Exec("insert into battrack_whscell_rl (track_id, org_id, c_qty) values (501, 1, 7.5)");
            TestDb.Exec("insert into store_App_d (pre_id, qty) values (3, 2)");
            TestDb.Exec("insert into store_App_d (pre_id, qty) values (3, 1.5)");
            // Stock quantity is the c_qty of track 501 in org 1, 7.5.
            Assert.Equal(7.5, _out.StorageQty(501L));
            // The two store_App_d rows of pre 3 add up to 2 + 1.5 = 3.5. Pre 4 has none and gives
            // 0.
            Assert.Equal(3.5, _out.AffirmQty("3"));
            Assert.Equal(0, _out.AffirmQty("4"));

            TestDb.Exec("insert into STOREACCOUNTS (ACCOUNTS_ID, ORG_ID, ORDER_DATE, order_no) values (1, 1, '2026-12-01', 'O1')");
            TestDb.Exec("insert into store (STORE_ID, ORG_ID, CS, STORE_B, SH_QTY) values (1, 1, 'ACME', 'B1', 10)");
            TestDb.Exec("insert into s_storedetail (pre_id, store_id, ORG_ID, ACCOUNTS_ID, YS_GOODSNO, PACK_KIND, STORE_DESCP, IN_UNIT_RATE, MARK_NO) values (1, 1, 1, 1, 'Y1', 4, '出仓', 2, 'M1')");
            DataTable v_lines = new DataTable();
            foreach (string v_name in new[] { "YS_GOODSNO", "MARK_NO", "IN_QTY", "IN_UNIT_RATE", "IN_VOLUME_RATE", "OUT_QTY", "OUT_BRANCHING_QTY" })
            {
                v_lines.Columns.Add(v_name);
            }
            DataRow v_row = v_lines.Rows.Add("Y1");
            // The row is filled from the s_storedetail line with YS_GOODSNO Y1. IN_QTY matches the
            // head's SH_QTY of 10, and both out quantities match PACK_KIND 4.
            _out.StorageQty(v_row);
            Assert.Equal("M1", v_row["MARK_NO"]);
            Assert.Equal("10.0000", v_row["IN_QTY"]);
            Assert.Equal("4.00", v_row["OUT_BRANCHING_QTY"]);
            Assert.Equal("4.00", v_row["OUT_QTY"]);
            TestDb.Exec("insert into s_storedetail (pre_id, store_id, ORG_ID, YS_GOODSNO, STORE_DESCP, MARK_NO) values (2, 1, 1, 'Y3', '出仓', 'M3')");
            v_row["YS_GOODSNO"] = "Y3";
            // Line Y3 has no ACCOUNTS_ID or PACK_KIND, yet IN_QTY still reads 10.0000.
            _out.StorageQty(v_row);
            Assert.Equal("10.0000", v_row["IN_QTY"]);
            v_row["YS_GOODSNO"] = "Y2";
            _out.StorageQty(v_row);
            // No stock line for Y2 gives IN_QTY "0".
            Assert.Equal("0", v_row["IN_QTY"]);
        }


        [Fact]
        public void O16_Export_fills_the_template_and_ReturnDataSet_reads_either_layout()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("update store set CS_NO='C01', WHS_CODE='W01', beg_type='B', ys_carryno='P01'");
            // One line setup serves both layouts: dimensions 60, 40 and 30, pack_kind 1200, p_box
            // 6 and remark2 "1".
            TestDb.Exec("update storedetail set commodity_descp='Tea', p_box=6, pack_kind=1200, WHS_LONG=60, WHS_WIDTH=40, WHS_HIGH=30, remark2='1', GOODSNO='G1', YS_GOODSNO='G1'");
            TestDb.Exec("insert into BASECOLLECT (c_no, c_name) values ('B', 'Truck')");
            TestDb.Exec("insert into partner (cs_id, cs_no, cs) values (1, 'P01', 'Loaders')");
            TestDb.Exec("insert into r_commodity_info (ORG_ID, COMMODITY_NO, PC_ID, c_name) values (1, 'G1', 102, 'Green tea')");
            // Category 102, Drinks, sits under 101, Food. 103 is an unrelated top category.
            TestDb.Exec("insert into P_COMMODITY_CATEGORY (PC_ID, p_id, NAME) values (101, 0, 'Food')");
            TestDb.Exec("insert into P_COMMODITY_CATEGORY (PC_ID, p_id, NAME) values (102, 101, 'Drinks')");
            TestDb.Exec("insert into P_COMMODITY_CATEGORY (PC_ID, p_id, NAME) values (103, 0, 'Other')");
            // The 礼多 layout uses Chinese headings. 方式 comes from BASECOLLECT through beg_type, and
            // 装卸组 comes from partner through ys_carryno.
            DataSet v_gift = _out.ReturnDataSet(v_id, "礼多", "礼多");
            Assert.Equal("Truck", v_gift.Tables[0].Rows[0]["方式"]);
            Assert.Equal("Loaders", v_gift.Tables[0].Rows[0]["装卸组"]);
            Assert.Equal(2, v_gift.Tables[1].Rows.Count);
            // remark2 "1" reads as 是, and the commodity's own category name, Drinks, is shown.
            Assert.Equal("是", v_gift.Tables[1].Rows[0]["危险品属性"]);
            Assert.Equal("Drinks", v_gift.Tables[1].Rows[0]["商品类型"]);
            // 60 × 40 × 30 = 72000 is expected as 0.072 for each piece.
            Assert.Equal(0.072m, Convert.ToDecimal(v_gift.Tables[1].Rows[0]["每件体积"]));
            Assert.Equal(7.2m, Convert.ToDecimal(v_gift.Tables[1].Rows[0]["件重"]));
            DataSet v_plain = _out.ReturnDataSet(v_id, "", "");
            Assert.Equal("Gr", v_plain.Tables[1].Rows[0]["PACN_CODE"]);
            // 货量 7200 matches pack_kind 1200 times p_box 6.
            Assert.Equal(7200m, Convert.ToDecimal(v_plain.Tables[1].Rows[0]["货量"]));

            // Template 9 is placed as an empty workbook under files/Export/1ExportTemplate in the
            // test folder.
            string v_store = System.IO.Path.Combine(TestDb.Dir, "files", "Export", "1ExportTemplate");
            System.IO.Directory.CreateDirectory(v_store);
            using (System.IO.FileStream v_stream = System.IO.File.Create(System.IO.Path.Combine(v_store, "9.xls")))
            {
                new NPOI.HSSF.UserModel.HSSFWorkbook().Write(v_stream);
            }
            // A No answer is queued for the prompt Export shows.
            MessageAnswer.Next(System.Windows.Forms.DialogResult.No);
            _out.Export(v_id, 9, ";", "out");
            Assert.True(MessageAnswer.Answered);
            // The result is written as Export\out.zip and opened as an HSSF workbook.
            using (System.IO.FileStream v_stream = System.IO.File.OpenRead(TestDb.Dir + "\\Export\\out.zip"))
            {
                NPOI.HSSF.UserModel.HSSFWorkbook v_book = new NPOI.HSSF.UserModel.HSSFWorkbook(v_stream);
                Assert.Equal("装柜地点", v_book.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("W01", v_book.GetSheetAt(0).GetRow(1).GetCell(0).StringCellValue);
                // LastRowNum 2 on the second sheet means a header and two lines.
                Assert.Equal(2, v_book.GetSheetAt(1).LastRowNum);
            }
        }

        [Fact]
        public void O17_split_bill_is_created_saved_and_read_back_with_its_pallets()
        {
            SavedBill("other");
            // AddSplitRow starts with no lines and CREATE_ID set to the operator. Table 4 holds
            // the pallets.
            DataSet v_set = _out.AddSplitRow("3");
            Assert.Empty(v_set.Tables[1].Rows);
            DataRow v_head = v_set.Tables[0].Rows[0];
            Assert.Equal("wang", v_head["CREATE_ID"]);
            v_head["REMARK"] = "split";
            long v_id = Convert.ToInt64(v_head["STORE_ID"]);
            for (int i = 1; i <= 2; i++)
            {
                DataRow v_line = v_set.Tables[1].NewRow();
                v_line["STORE_ID"] = v_id;
                v_line["YS_GOODSNO"] = "G" + i;
                v_set.Tables[1].Rows.Add(v_line);
            }
            DataRow v_pallet = v_set.Tables[4].NewRow();
            v_pallet["pallet_id"] = 1;
            v_pallet["store_id"] = v_id;
            v_set.Tables[4].Rows.Add(v_pallet);
            // Four rows are written: the head, two lines and one pallet.
            Assert.Equal(4, _out.SaveSplitData(v_set));
            // Saving a split bill also adds one UpdateStorage request for its id.
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request where service='UpdateStorage' and arg='" + v_id + "'"));
            DataSet v_row = _out.RetrieveSplitRow(v_id);
            // RetrieveSplitRow returns five tables, the pallets in the fifth.
            Assert.Equal(5, v_row.Tables.Count);
            Assert.Equal("split", v_row.Tables[0].Rows[0]["REMARK"]);
            Assert.Equal(2, v_row.Tables[1].Rows.Count);
            Assert.Single(v_row.Tables[4].Rows);
        }

        [Fact]
        public void O18_deposit_rent_is_created_saved_and_read_back()
        {
            // The fee_d row for rule 831 is not loaded into the new set's fee table.
            TestDb.Exec("insert into fee_d (PAY_RULE_ID, STORE_ID) values (831, 101)");
            DataSet v_set = _out.AddWhsDayhFee();
            Assert.Equal(3, v_set.Tables.Count);
            Assert.Empty(v_set.Tables[1].Rows);
            DataRow v_head = v_set.Tables[0].NewRow();
            v_head["STORE_ID"] = 40;
            v_head["ORG_ID"] = 1;
            v_head["CO_CUSTOMID"] = 2;
            v_set.Tables[0].Rows.Add(v_head);
            DataRow v_fee = v_set.Tables[1].NewRow();
            v_fee["PAY_RULE_ID"] = 1;
            v_fee["STORE_ID"] = 40;
            v_fee["ORG_ID"] = 1;
            v_set.Tables[1].Rows.Add(v_fee);
            DataRow v_stock = v_set.Tables[2].NewRow();
            v_stock["STORE_ID"] = 40;
            v_set.Tables[2].Rows.Add(v_stock);
            // One row per table is written, 3 in all.
            Assert.Equal(3, _out.SaveWhsDayhFee(v_set));
            TestDb.Exec("update fee_stockage set org_id=1, T_ID=9");
            TestDb.Exec("insert into partner (cs_id, cs_no, cs) values (2, 'P02', 'Customs Co')");
            // The filter text picks fee_stockage rows. CO_CUSTOM is the partner name for
            // CO_CUSTOMID 2.
            DataSet v_row = _out.RetrieveWhsDayhFee("T_ID=9");
            Assert.Single(v_row.Tables[0].Rows);
            Assert.Equal("Customs Co", v_row.Tables[1].Rows[0]["CO_CUSTOM"]);
            // An unmatched T_ID leaves the second table empty.
            Assert.Empty(_out.RetrieveWhsDayhFee("T_ID=8").Tables[1].Rows);
        }

        [Fact]
        public void O19_billing_plan_change_updates_quantities_and_finds_the_first_day()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("insert into battrack_whscell_rl (track_id, org_id, c_qty) values (501, 1, 7)");
            TestDb.Exec("insert into battrack_whscell_rl (track_id, org_id, c_qty) values (502, 1, 9)");
            // Track ids are separated by ";". Each line's IN_QTY takes its track's c_qty, so 7 + 9
            // = 16.
            _out.UpateChangeQty("501;502");
            Assert.Equal("16", TestDb.Value("select sum(IN_QTY) from storedetail"));
            TestDb.Exec("update store set BEG_STORE_DATE='2026-03-04', CS='O''Neil Foods'");
            // A customer name containing a quote still matches and gives the bill's
            // BEG_STORE_DATE. An unknown name gives today.
            Assert.Equal(new DateTime(2026, 3, 4), _out.GetMinIndate("O'Neil Foods"));
            Assert.Equal(DateTime.Today, _out.GetMinIndate("NOBODY").Date);
        }

        [Fact]
        public void O20_OutTips_lists_the_tips_of_the_chosen_pallets()
        {
            TestDb.Exec("insert into tc_drivertipsrl (TIPS_NO, cs_id, DEL_FLAG, TIPS) values ('T1', 5, 0, 'gate 2')");
            TestDb.Exec("insert into tc_drivertipsrl (TIPS_NO, cs_id, DEL_FLAG, TIPS) values ('T2', 5, 0, 'gate 3')");
            TestDb.Exec("insert into tc_trackdrivertipsrl (TIPS_NO, PALLET_NO, DEL_FLAG) values ('T1', 'P1', 0)");
            TestDb.Exec("insert into tc_trackdrivertipsrl (TIPS_NO, PALLET_NO, DEL_FLAG) values ('T2', 'P2', 0)");
            DataTable v_pallets = new DataTable();
            v_pallets.Columns.Add("PALLET_NO");
            v_pallets.Rows.Add("P1");
            v_pallets.Rows.Add("");
            // Only tips of customer 5 that are linked to listed pallets come back. Blank pallet
            // numbers are skipped, so an all-blank list gives none.
            Assert.Equal("gate 2", _out.OutTips("5", v_pallets).Rows[0]["TIPS"]);
            v_pallets.Rows[0]["PALLET_NO"] = "";
            Assert.Empty(_out.OutTips("5", v_pallets).Rows);
        }
    }
}
