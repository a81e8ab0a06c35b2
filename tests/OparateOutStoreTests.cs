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
            v_head["REMARK"] = arg_remark;
            v_head["CS"] = "ACME";
            v_head["IN_SEALNO"] = "S1";
            DataTable v_lines = v_set.Tables[1];
            for (int i = 1; i <= 2; i++)
            {
                DataRow v_line = v_lines.NewRow();
                v_line["STORE_ID"] = v_head["STORE_ID"];
                v_line["PRE_ID"] = BaseOp.GetTableId("storedetail");
                v_line["TRACK_ID"] = 500 + i;
                v_line["IN_QTY"] = 1;
                v_lines.Rows.Add(v_line);
            }
            Assert.Equal(3, _out.SaveData(v_set));
            return v_set;
        }

        private static long Id(DataSet arg_set)
        {
            return Convert.ToInt64(arg_set.Tables[0].Rows[0]["STORE_ID"]);
        }

        [Fact]
        public void O1_AddRow_and_AddHead_set_the_new_bill_and_the_only_warehouse()
        {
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
            Assert.Equal("6", v_second["IN_TYPE"]);
            Assert.Equal(Id(v_set) + 1, Convert.ToInt64(v_second["STORE_ID"]));
        }

        [Fact]
        public void O2_numbers_in_use_are_counted_in_the_users_organisation()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("update store set ORDER_NO='O1', IN_STORE_NO='I1'");
            Assert.Equal(1, _out.IsExistbillno("R1"));
            Assert.Equal(0, _out.IsExistbillno("R'2"));
            Assert.Equal(1, _out.IsExistsealno("S1"));
            Assert.Equal(1, _out.IsExistCarriageno("O1"));
            Assert.Equal(1, _out.IsExistinstoreno("I1"));
            Assert.Equal(2, _out.IsExistStoredetail(v_id));
            BaseOp.Orgid = 2;
            Assert.Equal(0, _out.IsExistsealno("S1"));
        }

        [Fact]
        public void O3_approve_and_bill_state()
        {
            long v_id = Id(SavedBill("R1"));
            Assert.Equal("1", _out.isApprove(v_id));
            Assert.Equal(1, _out.Approve(v_id, "2"));
            Assert.Equal("2", _out.isApprove(v_id));
            Assert.Equal("wang", TestDb.Value("select PRV_ID from store"));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(TestDb.Value("select PRV_TIME from store")).Date);
            TestDb.Exec("update storedetail set pre_type='1' where TRACK_ID=501");
            Assert.Equal(1, _out.isAffirm(v_id));
            TestDb.Exec("insert into operateoutstore (store_ID, status) values (" + v_id + ", 2)");
            TestDb.Exec("insert into operateoutstore (store_ID, status) values (" + v_id + ", 5)");
            Assert.Equal("5", _out.GetInstatus(v_id));
        }

        [Fact]
        public void O6_RetrieveRow_returns_head_lines_and_fees()
        {
            long v_id = Id(SavedBill("R1"));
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
            Assert.StartsWith("入仓单已通知出仓", _out.IsCanDele(v_id));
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
            Assert.Equal(1, _out.SaveData(v_set));
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request"));
            v_set.Tables[0].Rows[0]["LINK_NO"] = "L10";
            Assert.Equal(1, _out.SaveSendData(v_set));
            Assert.Equal("2", TestDb.Value("select count(*) from StandIn_Request"));
            Assert.Equal("L10", TestDb.Value("select LINK_NO from store"));
        }

        [Fact]
        public void O13_SendReport_is_recorded_and_StatFee_answers_from_the_server()
        {
            Assert.Equal("9,22", _out.SendReport(9).Tables[0].Rows[0]["arg"]);
            TestDb.Exec("insert into StandIn_StatFee (csno, fee_name, fee_amt) values ('C1', 'rent', 12)");
            TestDb.Exec("insert into StandIn_StatFee (csno, fee_name, fee_amt) values ('C2', 'rent', 5)");
            DataTable v_fee = _out.StatFee("C1", "", "", "", "2026-01-01", "2026-12-31", "", "", "").Tables[0];
            Assert.Single(v_fee.Rows);
            Assert.Equal(12m, Convert.ToDecimal(v_fee.Rows[0]["fee_amt"]));
        }


        [Fact]
        public void O4_lists_show_bills_by_state_within_the_data_range_and_rights()
        {
            long v_first = Id(SavedBill("R1"));
            long v_second = Id(SavedBill("R2"));
            TestDb.Exec("update store set CS_NO='C01', WHS_CODE='W01', STORE_B='LT01'");
            TestDb.Exec("update store set BEG_STORE_DATE='2026-01-01', APPROVE='0' where STORE_ID=" + v_first);
            TestDb.Exec("insert into DELIVERYSHEET (STORE_DETAIL_ID, ORG_ID, STORE_ID, CM_CODE, GOODSNO) values (1, 1, " + v_second + ", 'CM1', 'G1')");
            TestDb.Exec("insert into R_COMMODITY_CM (ORG_ID, CM_CODE, C_NAME) values (1, 'CM1', 'Tea')");
            TestDb.Exec("insert into r_commodity_info (ORG_ID, COMMODITY_NO, PC_ID) values (1, 'G1', 5)");
            TestDb.Exec("insert into P_COMMODITY_CATEGORY (PC_ID, ORG_ID, NAME) values (5, 1, 'Drinks')");
            BaseOp.Datarang = "0";
            DataTable v_inform = _out.InformList(" and 1=1");
            Assert.Single(v_inform.Rows);
            Assert.Equal(v_second, Convert.ToInt64(v_inform.Rows[0]["STORE_ID"]));
            Assert.Equal("C01", v_inform.Rows[0]["货主编码"]);
            Assert.Equal("Tea", v_inform.Rows[0]["商品名称"]);
            Assert.Equal("Drinks", v_inform.Rows[0]["商品分类"]);
            Assert.Equal(v_first, Convert.ToInt64(_out.AffirmList("").Rows[0]["STORE_ID"]));
            DataTable v_all = _out.ReturnList("");
            Assert.Equal(2, v_all.Rows.Count);
            Assert.Equal(v_second, Convert.ToInt64(v_all.Rows[0]["STORE_ID"]));

            GetBaseData.UserWhs.Columns.Add("WHS_CODE");
            GetBaseData.UserWhs.Rows.Add("W01");
            Assert.Empty(_out.ReturnList("").Rows);
            TestDb.Exec("insert into SYS_USER_WHS (USER_ID, ORG_ID, WHS_CODE, DEL_FLAG) values (7, 1, 'W01', '0')");
            Assert.Equal(2, _out.ReturnList("").Rows.Count);
            BaseOp.Userid = 8;
            Assert.Empty(_out.InformList("").Rows);
        }

        [Fact]
        public void O5_fee_lists_of_today_of_all_bills_and_of_storage_fees()
        {
            long v_first = Id(SavedBill("R1"));
            long v_second = Id(SavedBill("R2"));
            TestDb.Exec("update store set APPROVE='2', begging=1, CS_NO='C01'");
            TestDb.Exec("insert into fee_d (PAY_RULE_ID, STORE_ID, FeeCode, DEL_FLAG, MODIFY_TIME) values (1, " + v_first + ", 'CN017', '0', datetime('now','localtime'))");
            TestDb.Exec("insert into fee_d (PAY_RULE_ID, STORE_ID, FeeCode, DEL_FLAG, MODIFY_TIME) values (2, " + v_second + ", 'CN001', '0', '2020-01-01')");
            DataTable v_today = _out.StoreFeeList("");
            Assert.Single(v_today.Rows);
            Assert.Equal(v_first, Convert.ToInt64(v_today.Rows[0]["STORE_ID"]));
            Assert.Equal(2, _out.StorageFeeList(" where 1=1").Rows.Count);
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
            Assert.Equal(7.5, _out.StorageQty(501L));
            Assert.Equal(3.5, _out.AffirmQty("3"));
            Assert.Equal(0, _out.AffirmQty("4"));
        }

        [Fact]
        public void O19_billing_plan_change_updates_quantities_and_finds_the_first_day()
        {
            long v_id = Id(SavedBill("R1"));
            TestDb.Exec("insert into battrack_whscell_rl (track_id, org_id, c_qty) values (501, 1, 7)");
            TestDb.Exec("insert into battrack_whscell_rl (track_id, org_id, c_qty) values (502, 1, 9)");
            _out.UpateChangeQty("501;502");
            Assert.Equal("16", TestDb.Value("select sum(IN_QTY) from storedetail"));
            TestDb.Exec("update store set BEG_STORE_DATE='2026-03-04'");
            Assert.Equal(new DateTime(2026, 3, 4), _out.GetMinIndate("ACME"));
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
            Assert.Equal("gate 2", _out.OutTips("5", v_pallets).Rows[0]["TIPS"]);
            v_pallets.Rows[0]["PALLET_NO"] = "";
            Assert.Empty(_out.OutTips("5", v_pallets).Rows);
        }
    }
}
