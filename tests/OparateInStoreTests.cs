/*
 * Checks the inbound bill logic of OparateInStore against a database that TestDb.Create rebuilds
 * in the constructor. xUnit runs the constructor again for every test, and it seeds one company,
 * one warehouse and two count sheets under follow number PD01. Most tests build a saved bill
 * through SavedBill: AddRow gives a head, AddInPd turns the count sheets into lines, and SaveData
 * writes them. Later reads, updates and prints then work on that bill's F_StoreID. Several tests
 * set static values on BaseOp and GetBaseData, such as the warehouse list, data range, user id and
 * report table, and the results depend on them. Storage updates are checked by counting
 * StandIn_Request rows whose service is UpdateStorage.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using BaseClient;
using NPOI.HSSF.UserModel;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateInStoreTests
    {
        /// <summary>
        /// One OparateInStore serves each test. xUnit builds a new test object per test, so no
        /// instance carries over between tests.
        /// </summary>
        private readonly OparateInStore _in = new OparateInStore();

        public OparateInStoreTests()
        {
            // The rows below give customer 21, warehouse 31 and count sheets 101 and 102, which
            // later asserts refer to by these ids.
            TestDb.Create();
            TestDb.Exec("insert into BS_Company (f_csid, f_csname) values (21, 'ACME')");
            TestDb.Exec("insert into WM_Whs (f_whsid, f_whsname, F_whsname1) values (31, 'North', 'N1')");
            // Sheet 101 carries track 501 with quantity 10 and weight 11. Sheet 102 below carries
            // track 502 with quantity 20 and weight 22, the figure later expected as chargeable
            // weight.
            TestDb.Exec("insert into WM_PD (F_PDID, f_orgid, f_userid, F_FollowNo, f_qty, f_net, f_weight, f_tare, f_volume, F_TrackID, F_TrackN0, F_VASTID, F_No5029) values (101, 1, 7, 'PD01', 10, 9, 11, 2, 1.5, 501, 501, 2, 'x')");
            TestDb.Exec("insert into WM_PD (F_PDID, f_orgid, f_userid, F_FollowNo, f_qty, f_net, f_weight, f_tare, f_volume, F_TrackID, F_TrackN0, F_VASTID) values (102, 1, 7, 'PD01', 20, 18, 22, 4, 3, 502, 502, 1)");
        }

        /// <summary>
        /// 新入库单，两行理货单明细，保存
        /// </summary>
        private DataSet SavedBill()
        {
            DataSet v_set = _in.AddRow("A1");
            DataRow v_head = v_set.Tables[0].Rows[0];
            v_head["f_csid"] = 21;
            v_head["f_whsid"] = 31;
            v_head["f_F1"] = "5001";
            DataTable v_lines = v_set.Tables[1];
            DataRow v_line = v_lines.NewRow();
            // The first line needs its own detail id and the head's store id before AddInPd fills
            // it.
            v_line["F_DetailID"] = BaseOp.GetTableId("WMS_St_StoreDetailv2");
            v_line["F_StoreID"] = v_head["F_StoreID"];
            v_lines.Rows.Add(v_line);
            // PdRows lists sheet 102 before 101, so the rows are re-sorted by F_PDID. Sheet 101
            // then fills the existing line and 102 goes into one new line. The result 2 is the
            // number of sheets used.
            Assert.Equal(2, _in.AddInPd(v_lines, v_line, 1, PdRows().Select("", "F_PDID")));
            // Three rows are written: the head and two lines.
            Assert.Equal(3, _in.SaveData(v_set));
            return v_set;
        }

        private DataTable PdRows()
        {
            // The filter text is appended to the query, so it starts with "and" and uses alias a.
            return _in.SelectPdList(" and a.F_FollowNo='PD01'");
        }

        private static long Id(DataSet arg_set)
        {
            // A bill is identified by the F_StoreID of its one head row.
            return Convert.ToInt64(arg_set.Tables[0].Rows[0]["F_StoreID"]);
        }

        [Fact]
        public void I1_AddRow_and_AddHead_set_the_new_head()
        {
            // AddRow takes the warehouse from BaseOp.whs, so a list with one warehouse is set up,
            // holding the id as a string.
            BaseOp.whs = new DataTable();
            BaseOp.whs.Columns.Add("f_whsid");
            BaseOp.whs.Rows.Add("31");
            DataSet v_set = _in.AddRow("A1");
            // The set has four tables: head, lines, fees and a fourth.
            Assert.Equal(4, v_set.Tables.Count);
            DataRow v_head = v_set.Tables[0].Rows[0];
            Assert.Equal("A1", v_head["F_No4954"]);
            Assert.Equal("31", v_head["f_whsid"]);
            // The first approval date starts as today.
            Assert.Equal(DateTime.Today, Convert.ToDateTime(v_head["f_Approve_1"]));
            DataRow v_second = _in.AddHead(v_set.Tables[0]);
            // AddHead gives the next id, one above the first head, and F_No4954 "0" instead of the
            // value passed to AddRow.
            Assert.Equal(Id(v_set) + 1, Convert.ToInt64(v_second["F_StoreID"]));
            Assert.Equal("0", v_second["F_No4954"]);
        }

        [Fact]
        public void I2_SaveData_asks_for_a_storage_update_only_when_lines_changed()
        {
            DataSet v_set = SavedBill();
            // Saving new lines wrote both details and one UpdateStorage request whose arg is the
            // store id.
            Assert.Equal("2", TestDb.Value("select count(*) from WMS_St_StoreDetailv2 where F_StoreID=" + Id(v_set)));
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request where service='UpdateStorage' and arg='" + Id(v_set) + "'"));
            v_set.Tables[0].Rows[0]["f_F2"] = "C9";
            DataRow v_fee = v_set.Tables[2].NewRow();
            v_fee["F_StoreID"] = Id(v_set);
            v_fee["F_BillType"] = "A";
            v_set.Tables[2].Rows.Add(v_fee);
            // Only the changed head and the new fee row are written, 2 in all. The fee row is
            // stored with F_LotID 1 although the test never set it.
            Assert.Equal(2, _in.SaveData(v_set));
            Assert.Equal("1", TestDb.Value("select count(*) from Fee_Operation where F_LotID=1 and F_StoreID=" + Id(v_set)));
            // The lines did not change, so no second storage request is added.
            Assert.Equal("1", TestDb.Value("select count(*) from StandIn_Request"));
            v_set.Tables[0].Rows[0]["f_F2"] = "C10";
            // SaveSendData adds a storage request even though only the head changed.
            Assert.Equal(1, _in.SaveSendData(v_set));
            Assert.Equal("2", TestDb.Value("select count(*) from StandIn_Request"));
        }

        [Fact]
        public void I3_numbers_in_use_are_counted()
        {
            DataSet v_set = SavedBill();
            // Every saved head gets seal, carriage and in-store numbers and a follow number, so
            // each IsExist check below has one match.
            TestDb.Exec("update WMS_St_StoreDetail set f_F1='S5001', f_F2='C7002', f_F3='R8003', F_FollowNo='RK01'");
            TestDb.Exec("insert into WM_Bin (F_WHSID, f_binno) values (31, 'B-01')");
            TestDb.Exec("insert into Fee_Operation (F_LotID, F_OPID, F_level, f_orgid) values (1, 44, 250, 1)");
            Assert.Equal(1, _in.IsExistsealno("S5001"));
            Assert.Equal(0, _in.IsExistsealno("S5002"));
            Assert.Equal(1, _in.IsExistCarriageno("C7002"));
            Assert.Equal(1, _in.IsExistinstoreno("R8003"));
            Assert.Equal(1, _in.IsExistbillno("RK01"));
            // "1" matches no follow number, so the count is 0.
            Assert.Equal(0, _in.IsExistbillno("1"));
            Assert.Equal(1, _in.IsExistsBinno(31, "B-01"));
            Assert.Equal(1, _in.IsExistStoredetail(Id(v_set)));
            // Lot 44 counts while its F_level is 250. After F_level becomes 300 it no longer
            // counts.
            Assert.Equal(1, _in.IsExistLotno("44"));
            TestDb.Exec("update Fee_Operation set F_level=300");
            Assert.Equal(0, _in.IsExistLotno("44"));
        }

        [Fact]
        public void I4_bill_state_is_read_back()
        {
            long v_id = Id(SavedBill());
            // f_Affirm 8 and status 2 set the values read back below. The in-transit row for track
            // 501 makes both out-of-warehouse checks return 1.
            TestDb.Exec("update WMS_St_StoreDetail set f_Affirm=8, F_StatusID='2'");
            TestDb.Exec("insert into WM_InTransit (F_StoreID, f_trackid, f_totalqty) values (" + v_id + ", 501, -3)");
            // isApprove returns the first approval date as text, which AddRow set to today.
            Assert.Equal(DateTime.Today, DateTime.Parse(_in.isApprove(v_id)));
            Assert.Equal("0", _in.isSaccount(v_id));
            Assert.Equal(8, _in.isAffirm(v_id));
            Assert.Equal(1, _in.IsOutWhs("501"));
            Assert.Equal(1, _in.IsBillOutWhs(v_id.ToString()));
            Assert.Equal("2", _in.GetInstatus(v_id));
            TestDb.Exec("update WMS_St_StoreDetail set f_Affirm=1");
            // An f_Affirm of 1 reads back as 0, not as 1.
            Assert.Equal(0, _in.isAffirm(v_id));
        }

        [Fact]
        public void I5_Approve_stamps_the_step_with_the_date_and_operator()
        {
            long v_id = Id(SavedBill());
            // Approving step 2 stamps f_Approve_2 with today's date as yyyy-MM-dd and f_Operator
            // with the test database's operator name.
            Assert.Equal(1, _in.Approve(v_id, "2"));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), TestDb.Value("select f_Approve_2 from WMS_St_StoreDetail"));
            Assert.Equal("wang", TestDb.Value("select f_Operator from WMS_St_StoreDetail"));
            // Approving step 1 leaves f_Operator empty.
            _in.Approve(v_id, "1");
            Assert.Equal("", TestDb.Value("select f_Operator from WMS_St_StoreDetail"));
        }

        [Fact]
        public void I6_lists_keep_to_the_data_range_and_user_rights()
        {
            long v_first = Id(SavedBill());
            long v_second = Id(SavedBill());
            // The first bill's load date is moved off today. Both bills then get C2 and I3, so
            // F_Z1 has a known value.
            TestDb.Exec("update WMS_St_StoreDetail set f_loaddate='2026-01-01' where F_StoreID=" + v_first);
            TestDb.Exec("update WMS_St_StoreDetail set f_F2='C2', f_F3='I3'");
            BaseOp.Datarang = "0";
            DataTable v_list = _in.InformList(" where 1=1");
            // With Datarang "0" InformList still returns 4 rows for the two bills of two lines
            // each, with the second bill first.
            Assert.Equal(4, v_list.Rows.Count);
            Assert.Equal(v_second, Convert.ToInt64(v_list.Rows[0]["F_StoreID"]));
            Assert.Equal("ACME", v_list.Rows[0]["f_csname"]);
            // F_Z1 joins f_F1, f_F2 and f_F3 with slashes: 5001/C2/I3.
            Assert.Equal("5001/C2/I3", v_list.Rows[0]["F_Z1"]);
            Assert.Equal(2, _in.AffirmList(" where 1=1").Rows.Count);
            Assert.Equal(2, _in.ReturnList(" where 1=1").Rows.Count);
            Assert.Equal("N1", _in.IniWhsList(" where 1=1").Rows[0]["F_whsname1"]);

            // Once the user's warehouse list has rows, AffirmList shows only bills in warehouses
            // that BS_UserWarehouseRight grants to user 7. Without that row the list is empty.
            GetBaseData.UserWhs.Columns.Add("f_whsid");
            GetBaseData.UserWhs.Rows.Add(31);
            Assert.Empty(_in.AffirmList(" where 1=1").Rows);
            TestDb.Exec("insert into BS_UserWarehouseRight (f_userid, f_nodeid) values (7, 31)");
            Assert.Equal(2, _in.AffirmList(" where 1=1").Rows.Count);
            // User 8 holds no warehouse right, so InformList comes back empty.
            BaseOp.Userid = 8;
            Assert.Empty(_in.InformList(" where 1=1").Rows);
        }

        [Fact]
        public void I7_RetrieveRow_returns_head_lines_and_fees()
        {
            DataSet v_set = SavedBill();
            long v_id = Id(v_set);
            TestDb.Exec("insert into Fee_Operation (F_LotID, F_StoreID, F_BillType) values (1, " + v_id + ", 'A')");
            // The customer row matches F_No4954 "A1", set by AddRow, and user 7. That match
            // supplies DECNAME.
            TestDb.Exec("insert into CO_Customer (f_userid, F_ID, F_NAME) values (7, 'A1', 'Declarer')");
            DataSet v_row = _in.RetrieveRow(v_id);
            Assert.Equal(4, v_row.Tables.Count);
            Assert.Equal("Declarer", v_row.Tables[0].Rows[0]["DECNAME"]);
            // LOADDATE comes back as yyyy-MM-dd text, today for a new bill.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), v_row.Tables[0].Rows[0]["LOADDATE"]);
            Assert.Equal(2, v_row.Tables[1].Rows.Count);
            Assert.Equal(10m, Convert.ToDecimal(v_row.Tables[1].Rows[0]["F_QTY"]));
            Assert.Equal(v_set.Tables[1].Rows[0]["F_DetailID"].ToString(), v_row.Tables[1].Rows[0]["F_DetailID"].ToString());
            Assert.Single(v_row.Tables[2].Rows);
            // The fourth table holds no rows for this bill.
            Assert.Empty(v_row.Tables[3].Rows);

            TestDb.Exec("update WMS_St_StoreDetail set F_No4998='N1'");
            TestDb.Exec("insert into BS_OriginInstockNt (F_DNID, f_remark) values ('N1', 'origin')");
            TestDb.Exec("insert into BS_DestinationNt (F_DNID, f_remark) values ('N1', 'destination')");
            // Status 在建 reads the origin note and status 完成 reads the destination note. Both are
            // matched on F_No4998 "N1".
            Assert.Equal("origin", _in.RetrieveStillqty(v_id, "在建").Tables[1].Rows[0]["f_remark"]);
            Assert.Equal("destination", _in.RetrieveStillqty(v_id, "完成").Tables[1].Rows[0]["f_remark"]);
        }

        [Fact]
        public void I8_DelBill_deletes_a_bill_that_IsCanDele_allows()
        {
            long v_id = Id(SavedBill());
            // An empty message means the bill may be deleted.
            Assert.Equal("", _in.IsCanDele(v_id));
            TestDb.Exec("insert into WM_InTransit (F_StoreID, f_trackid, f_totalqty) values (" + v_id + ", 501, 3)");
            // A positive in-transit quantity blocks deletion with this message.
            Assert.Equal("货物已上架或已转入库存，不能删除！", _in.IsCanDele(v_id));
            // DelBill does not consult IsCanDele. It still deletes, returning 3, and adds a second
            // UpdateStorage request after the one from saving.
            Assert.Equal(3, _in.DelBill(v_id));
            Assert.Equal("0", TestDb.Value("select count(*) from WMS_St_StoreDetailv2"));
            Assert.Equal("2", TestDb.Value("select count(*) from StandIn_Request where service='UpdateStorage'"));
        }

        [Fact]
        public void I9_lines_come_from_count_sheets()
        {
            DataTable v_pd = PdRows();
            Assert.Equal(2, v_pd.Rows.Count);
            // SelectPdList lists sheet 102 before 101.
            Assert.Equal(102L, Convert.ToInt64(v_pd.Rows[0]["F_PDID"]));
            Assert.Equal(2, _in.SelectPd("PD01").Rows.Count);
            TestDb.Exec("insert into WM_PD_D (KeyID, F_PDID, f_goodsid) values (2, 101, 'G2')");
            TestDb.Exec("insert into WM_PD_D (KeyID, F_PDID, f_goodsid) values (1, 101, 'G1')");
            // Lines of sheet 101 come back in KeyID order, so G1 with KeyID 1 comes first although
            // it was inserted second.
            Assert.Equal("G1", _in.SelectCsPdList("101").Rows[0]["f_goodsid"]);

            DataSet v_set = SavedBill();
            DataTable v_lines = _in.RetrieveRow(Id(v_set)).Tables[1];
            DataTable v_saved = BaseOp.ReturnDataTable("select * from WMS_St_StoreDetailv2 order by F_DetailID");
            // Saved lines keep their sheet ids in F_DetailID order. The second line's chargeable
            // weight equals sheet 102's f_weight, 22.
            Assert.Equal(101L, Convert.ToInt64(v_saved.Rows[0]["F_PDID"]));
            Assert.Equal(22m, Convert.ToDecimal(v_saved.Rows[1]["F_ChargeAbleWeight"]));
            Assert.Equal(2, v_lines.Rows.Count);

            DataTable v_detail = v_set.Tables[1];
            v_detail.Rows[0]["F_FollowNo"] = "PD02";
            v_detail.Rows[0]["f_qty"] = 7;
            // UpdateStoreToPd writes the edited line back to a WM_PD row, here with follow number
            // PD02 and quantity 7.
            Assert.Equal(1, _in.UpdateStoreToPd("1", v_detail.Rows[0]));
            Assert.Equal("7", TestDb.Value("select f_qty from WM_PD where F_FollowNo='PD02'"));
            v_detail.Rows[0]["f_qty"] = 8;
            // A second write with quantity 8 changes that same row and adds none, so exactly one
            // PD02 row holds 8.
            Assert.Equal(1, _in.UpdateStoreToPd("1", v_detail.Rows[0]));
            Assert.Equal("1", TestDb.Value("select count(*) from WM_PD where F_FollowNo='PD02' and f_qty=8"));
        }

        [Fact]
        public void I10_print_data_for_the_bill_the_report_table_and_the_worksheets()
        {
            long v_id = Id(SavedBill());
            // This overload writes the print data to InStore.xml in the test folder. Its first
            // table holds the two lines.
            _in.BillPrint(v_id.ToString(), "InStore");
            DataSet v_printed = new DataSet();
            v_printed.ReadXml(Path.Combine(TestDb.Dir, "InStore.xml"));
            Assert.Equal(2, v_printed.Tables[0].Rows.Count);

            // BaseOp.BillReport is static. Report 3's F_SQL uses #F_StoreID# as the place for the
            // bill id, which BillPrint fills in.
            BaseOp.BillReport.Columns.Add("F_BillReportID", typeof(int));
            BaseOp.BillReport.Columns.Add("F_Defeault", typeof(int));
            BaseOp.BillReport.Columns.Add("F_SQL");
            BaseOp.BillReport.Rows.Add(3, 1, "select f_F1 from WMS_St_StoreDetail where F_StoreID=#F_StoreID#");
            Assert.Equal("5001", _in.BillPrint(v_id, 3).Tables[0].Rows[0]["f_F1"]);
            // A report id with no row in the report table gives null.
            Assert.Null(_in.BillPrint(v_id, 4));

            DataSet v_work = _in.WorksheetPrint(v_id);
            // The worksheet head names the warehouse through f_whsid 31, and its second table
            // holds the two lines.
            Assert.Equal("North", v_work.Tables[0].Rows[0]["f_whsname"]);
            Assert.Equal(2, v_work.Tables[1].Rows.Count);
            Assert.Equal(2, _in.WhsWorkPrint(v_id).Tables[0].Rows.Count);
        }

        [Fact]
        public void I11_CsChanged_finds_an_active_customer()
        {
            TestDb.Exec("insert into DEF_Company (F_CsID, F_csno, F_csstatus) values (1, 'C01', 0)");
            TestDb.Exec("insert into DEF_Company (F_CsID, F_csno, F_csstatus) values (2, 'C02', 1)");
            // Only customers with status 0 are found. C02 has status 1 and gives an empty table.
            Assert.Single(_in.CsChanged("C01").Rows);
            Assert.Empty(_in.CsChanged("C02").Rows);
        }

        [Fact]
        public void I12_quantities_of_stock_and_customer_storage()
        {
            TestDb.Exec("insert into WM_Stock (f_trackid, qty) values (501, 12.5)");
            TestDb.Exec("insert into DEF_ReferenceRela_4 (F_csid, F_OrgID, F_Storage) values (21, 1, 100)");
            Assert.Equal(12.5, _in.StorageQty(501));
            // No WM_Stock row for track 502 gives 0, not an error.
            Assert.Equal(0, _in.StorageQty(502));
            // Customer 21 has storage 100, so passing 40 leaves 100 − 40 = 60.
            Assert.Equal(60, _in.GetCsStorage("21", 40));
        }

        [Fact]
        public void I13_Export_fills_the_template_and_ReturnDataSet_reads_tables_or_views()
        {
            long v_id = Id(SavedBill());
            // With "1","0" the head table carries the company name. With "0","1" the second table
            // holds the two lines.
            Assert.Equal("ACME", _in.ReturnDataSet(v_id, "1", "0").Tables[0].Rows[0]["f_csname"]);
            Assert.Equal(2, _in.ReturnDataSet(v_id, "0", "1").Tables[1].Rows.Count);

            // The template for id 9 is placed as 9.xls under files/dd;1 in the test folder, with
            // one sheet named head.
            string v_store = Path.Combine(TestDb.Dir, "files", "dd;1");
            Directory.CreateDirectory(v_store);
            using (FileStream v_stream = File.Create(Path.Combine(v_store, "9.xls")))
            {
                HSSFWorkbook v_template = new HSSFWorkbook();
                v_template.CreateSheet("head");
                v_template.Write(v_stream);
            }
            // A No answer is queued for the message box that Export shows. Answered then confirms
            // the prompt appeared.
            MessageAnswer.Next(DialogResult.No);
            _in.Export(v_id, 9, "0;0", "bill");
            Assert.True(MessageAnswer.Answered);
            using (FileStream v_stream = File.OpenRead(TestDb.Dir + "\\bill.xls"))
            {
                HSSFWorkbook v_book = new HSSFWorkbook(v_stream);
                // The first sheet holds column names in row 0 and the bill's values in row 1.
                Assert.Equal("F_StoreID", v_book.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal(v_id.ToString(), v_book.GetSheetAt(0).GetRow(1).GetCell(0).StringCellValue);
                // LastRowNum is zero-based, so 2 means a header row and two line rows.
                Assert.Equal(2, v_book.GetSheetAt(1).LastRowNum);
            }
        }

        [Fact]
        public void I14_UpdateAlOutPd_marks_the_sheet_and_UpdateIndate_sets_an_empty_date()
        {
            long v_id = Id(SavedBill());
            TestDb.Exec("update WM_PD set F_Orderid=" + v_id);
            // Only sheet 101, whose track is 501, is marked 是. Sheet 102 keeps 0.
            _in.UpdateAlOutPd("501");
            Assert.Equal("是", TestDb.Value("select f_outstore from WM_PD where F_PDID=101"));
            Assert.Equal("0", TestDb.Value("select f_outstore from WM_PD where F_PDID=102"));
            _in.UpdateIndate(v_id.ToString(), "2026-12-01");
            // The second date is ignored because F_NO3050 already holds 2026-12-01.
            _in.UpdateIndate(v_id.ToString(), "2026-12-09");
            Assert.Equal("2026-12-01", TestDb.Value("select F_NO3050 from WMS_St_StoreDetail"));
        }

        [Fact]
        public void I15_GetLastCcountday_is_the_latest_confirmed_sheet_or_two_years_on()
        {
            TestDb.Exec("update WM_PD set F_CSID=21, F_OPERATORID=5 where F_PDID=101");
            // No sheet has a confirm date yet, so the result is today plus 730 days.
            Assert.Equal(DateTime.Today.AddDays(730), _in.GetLastCcountday("21"));
            TestDb.Exec("update WM_PD set F_CSID=21, F_OPERATORID=5, F_CONFIRMDATE='2026-10-01' where F_PDID=101");
            TestDb.Exec("update WM_PD set F_CSID=21, F_OPERATORID=5, F_CONFIRMDATE='2026-11-15' where F_PDID=102");
            // The latest confirm date among customer 21's sheets, 2026-11-15, is returned.
            Assert.Equal(new DateTime(2026, 11, 15), _in.GetLastCcountday("21"));
        }
    }
}
