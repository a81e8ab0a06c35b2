/*
 * xUnit tests for OparateFee's fee lists and fee computation. Each test starts from TestDb.Create
 * and four cs_feelist rows for customer 5, with F9 in organisation 2 and the rest in organisation
 * 1. It also sets amounts for F1 to F3, which CallCommonService.GetFeeAmt reads from the
 * StandIn_FeeAmt table for store 30 and fee type '0'.
 */
using System;
using System.Data;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateFeeTests
    {
        private readonly OparateFee _fee = new OparateFee();

        public OparateFeeTests()
        {
            TestDb.Create();
            TestDb.Exec("insert into cs_feelist (feeid, feename, orgid, csid, feetype, mdy_by, addrate_id, othshow) values ('F1', 'Rent  ', 1, 5, '0', 'li', 'A1', 'ab')");
            TestDb.Exec("insert into cs_feelist (feeid, feename, orgid, csid, feetype, mdy_by, addrate_id, othshow) values ('F2', 'Handling', 1, 5, '0', 'li', 'A2', 'x')");
            TestDb.Exec("insert into cs_feelist (feeid, feename, orgid, csid, feetype, mdy_by, addrate_id, othshow) values ('F3', 'Manual', 1, 5, '0', 'li', 'A3', 'c')");
            TestDb.Exec("insert into cs_feelist (feeid, feename, orgid, csid, feetype, othshow) values ('F9', 'Other org', 2, 5, '0', '')");
            ServerAmount("F1", 100);
            ServerAmount("F2", 40);
            ServerAmount("F3", 70);
        }

        /// <summary>
        /// The delete runs before the insert so each fee id has one row and a later call replaces
        /// its amount; fee_amt and fee_actual_amt get the same value.
        /// </summary>
        private static void ServerAmount(string arg_feeid, decimal arg_amount)
        {
            TestDb.Exec("delete from StandIn_FeeAmt where feeid='" + arg_feeid + "'");
            TestDb.Exec("insert into StandIn_FeeAmt (csid, storeid, feetype, feeid, fee_amt, fee_actual_amt, start_dt, lst_dt, lst_amt) values (5, 30, '0', '"
                + arg_feeid + "', " + arg_amount + ", " + arg_amount + ", 20261201, 20261210, 1)");
        }

        [Fact]
        public void F1_GetFeeName_lists_the_customers_fee_items_in_the_users_organisation()
        {
            DataTable v_names = _fee.GetFeeName("0", "5", "0");
            Assert.Equal(3, v_names.Rows.Count);
            // The stored name 'Rent  ' has trailing spaces, so expecting "Rent" requires
            // GetFeeName to trim it.
            Assert.Equal("Rent", v_names.Select("feeid='F1'")[0]["FeeName"]);
            Assert.Empty(_fee.GetFeeName("0", "5", "1").Rows);
        }

        [Fact]
        public void F2_ComputeFee_adds_new_fees_updates_open_ones_and_skips_status_five()
        {
            // Two of the three fees are expected to be saved, with billseq 1 and 2 in feeid order
            // and opby taken from addrate_id.
            _fee.ComputeFee(5, 30, "0", "0");
            DataTable v_saved = BaseClient.BaseOp.ReturnDataTable("select * from store_fee order by feeid");
            Assert.Equal(2, v_saved.Rows.Count);
            Assert.Equal(100m, Convert.ToDecimal(v_saved.Rows[0]["fee_no_paid_amt"]));
            Assert.Equal(1, Convert.ToInt32(v_saved.Rows[0]["billseq"]));
            Assert.Equal(2, Convert.ToInt32(v_saved.Rows[1]["billseq"]));
            Assert.Equal("1", v_saved.Rows[0]["by_check_value"]);
            Assert.Equal("A1", v_saved.Rows[0]["opby"]);

            ServerAmount("F1", 120);
            // F1 is recomputed from 100 to 120. F2, marked with shouldpaydate2 '2', must keep 40
            // although the server now says 50. The row count stays 2, so existing rows are updated
            // rather than added.
            TestDb.Exec("update store_fee set shouldpaydate2='2' where feeid='F2'");
            ServerAmount("F2", 50);
            DataTable v_fee = BaseClient.BaseOp.ReturnDataTable("select * from store_fee where 1>1");
            _fee.ComputeFee(v_fee, 5, 30, "0", "0");
            Assert.Equal("120", TestDb.Value("select fee_amt from store_fee where feeid='F1'"));
            Assert.Equal("40", TestDb.Value("select fee_amt from store_fee where feeid='F2'"));
            Assert.Equal("2", TestDb.Value("select count(*) from store_fee"));

            // With store 30 at pro_storestatus '5', a run with third argument "1" must leave F1 at
            // 120 even though the server now says 130.
            TestDb.Exec("insert into W_storeCurrent (StoreID, pro_storestatus) values (30, '5')");
            ServerAmount("F1", 130);
            _fee.ComputeFee(5, 30, "1", "0");
            Assert.Equal("120", TestDb.Value("select fee_amt from store_fee where feeid='F1'"));
        }

        [Fact]
        public void F3_IsExistSFeeName_finds_the_bills_fee_of_its_kind()
        {
            _fee.ComputeFee(5, 30, "0", "0");
            Assert.Single(_fee.IsExistSFeeName("30", "5", "F1", "0").Rows);
            Assert.Empty(_fee.IsExistSFeeName("30", "5", "F1", "1").Rows);
            Assert.Single(_fee.IsExistSFeeName("30", "1", "5", "F2", "0").Rows);
            Assert.Empty(_fee.IsExistSFeeName("31", "1", "5", "F2", "0").Rows);
            // The fee id contains a quote, doubled in this SQL, so the lookup must escape it to
            // find the row; store 31 has no fees.
            TestDb.Exec("insert into store_fee (sfeeid, storeid, feeid, feetype) values (99, 30, 'Day''s rent', '0')");
            Assert.Single(_fee.IsExistSFeeName("30", "1", "5", "Day's rent", "0").Rows);
        }

        [Fact]
        public void F4_SaveFeeData_writes_changed_fee_rows()
        {
            _fee.ComputeFee(5, 30, "0", "0");
            DataTable v_rows = _fee.IsExistSFeeName("30", "5", "F2", "0");
            v_rows.Rows[0]["paid_amt"] = 15;
            v_rows.Rows[0]["status"] = "1";
            Assert.Equal(1, _fee.SaveFeeData(v_rows));
            Assert.Equal("15", TestDb.Value("select paid_amt from store_fee where feeid='F2'"));
            // The first save accepted the changes, so a second save finds nothing to write and
            // returns 0.
            Assert.Equal(0, _fee.SaveFeeData(v_rows));
        }
    }
}
