/*
 * Exercises the stock-count bill logic in OparateStorageCheck against a database that TestDb
 * builds, so each test runs against fresh rows. The constructor seeds three stock rows, their
 * materials and one location. The SavedBill helper strings together InsertRow, AddOutPd and
 * SaveData to produce a stored bill with two lines, and most tests start from that bill. The tests
 * then check how listing, reading, approving, deleting, printing and stock clearing work on it.
 */
using System;
using System.Data;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateStorageCheckTests
    {
        private readonly OparateStorageCheck _check = new OparateStorageCheck();

        /// <summary>
        /// xUnit builds a new instance for each test, so this seeding runs again before every test.
        /// </summary>
        public OparateStorageCheckTests()
        {
            TestDb.Create();
            for (int i = 1; i <= 3; i++)
            {
                // Stock i gets material 10+i, batch Bi, STOCK_Num 5*i (5, 10, 15) and location 61,
                // except stock 3, which gets location 99.
                TestDb.Exec("insert into STOREMATE_STOCK (STOCK_ID, STOCK_Material, BATCH_NUMBER, OPER_CENTER, Location_ID, STOCK_Num, STOCK_Defective, STOCK_IOqty, Bill_ID, IO_Flag)"
                    + " values (" + i + ", " + (10 + i) + ", 'B" + i + "', 31, " + (i == 3 ? 99 : 61) + ", " + (5 * i) + ", 1, 2, 9, 'I')");
                TestDb.Exec("insert into Mmd_Materiel (ID, Name, Specs) values (" + (10 + i) + ", 'Item" + i + "', 'S')");
            }
            // Only location 61 has a code, so stock 3 at location 99 is left without one, as C9
            // checks.
            TestDb.Exec("insert into STD_GEO (Geo_ID, Geo_HopeCode) values (61, 'A-01')");
        }

        /// <summary>
        /// InsertRow gives the head its WhsCheck_MID, and that id is read back before saving so the
        /// lines can point to it.
        /// </summary>
        private long SavedBill(string arg_billno)
        {
            DataSet v_set = _check.InsertRow();
            v_set.Tables[0].Rows[0]["Bill_No"] = arg_billno;
            long v_id = Convert.ToInt64(v_set.Tables[0].Rows[0]["WhsCheck_MID"]);
            // STOCK_ID<3 picks stocks 1 and 2, so the bill carries exactly two lines.
            _check.AddOutPd(v_id.ToString(), v_set.Tables[1], BaseOp.ReturnDataTable("select * from STOREMATE_STOCK where STOCK_ID<3").Select());
            // The expected 3 is one head row plus the two lines, which matches the line count C2
            // reads back.
            Assert.Equal(3, _check.SaveData(v_set));
            return v_id;
        }

        [Fact]
        public void C1_InsertRow_gives_head_and_line_tables_with_defaults()
        {
            // The column is added to BaseOp.whs without replacing the table, and the test expects
            // InsertRow to copy warehouse 31 into the head's WH_ID.
            BaseOp.whs.Columns.Add("WH_ID");
            BaseOp.whs.Rows.Add(31);
            DataSet v_set = _check.InsertRow();
            Assert.Equal(2, v_set.Tables.Count);
            DataRow v_head = v_set.Tables[0].Rows[0];
            Assert.Equal("1", v_head["Status"]);
            Assert.Equal("未盘", v_head["Check_Mode"]);
            Assert.Equal(31L, Convert.ToInt64(v_head["WH_ID"]));
            Assert.True(v_set.Tables[1].Columns.Contains("WhsCheck_DID"));
        }

        [Fact]
        public void C2_SaveData_writes_head_and_lines_and_answers_minus_one_when_refused()
        {
            long v_id = SavedBill("PD001");
            Assert.Equal("2", TestDb.Value("select count(*) from WHSCHECK_D where WhsCheck_MID=" + v_id));
            DataSet v_again = _check.InsertRow();
            // A new head that reuses a stored WhsCheck_MID is refused, and SaveData reports this
            // as -1 instead of a row count.
            v_again.Tables[0].Rows[0]["WhsCheck_MID"] = v_id;
            Assert.Equal(-1, _check.SaveData(v_again));
        }

        [Fact]
        public void C3_IfExist_counts_the_bill_number()
        {
            SavedBill("PD001");
            Assert.Equal(1, _check.IfExist("PD001"));
            // The number contains a single quote, and the test expects a count of 0 rather than an
            // error.
            Assert.Equal(0, _check.IfExist("PD'002"));
        }

        [Fact]
        public void C4_RetrieveList_keeps_to_the_data_range()
        {
            long v_first = SavedBill("PD001");
            long v_second = SavedBill("PD002");
            // With range 本人, both bills are listed and the later one comes first.
            BaseOp.Datarang = "本人";
            DataTable v_list = _check.RetrieveList("");
            Assert.Equal(2, v_list.Rows.Count);
            Assert.Equal(v_second, Convert.ToInt64(v_list.Rows[0]["WhsCheck_MID"]));
            // Under another user id the 本人 range hides both bills, so that range filters by the
            // current user.
            BaseOp.Userid = 8;
            Assert.Empty(_check.RetrieveList("").Rows);
            BaseOp.Datarang = "分厂";
            // The filter starts with " and " because RetrieveList appends it to its own condition;
            // with range 分厂 the user id no longer hides the bill.
            Assert.Single(_check.RetrieveList(" and Bill_No='PD001'").Rows);
        }

        [Fact]
        public void C5_RetrieveRow_returns_head_and_ordered_lines()
        {
            long v_id = SavedBill("PD001");
            DataSet v_set = _check.RetrieveRow(v_id);
            Assert.Equal("PD001", v_set.Tables[0].Rows[0]["Bill_No"]);
            Assert.Equal(2, v_set.Tables[1].Rows.Count);
            // The first line holds material 11, taken from stock 1, which shows the lines come
            // back in order.
            Assert.Equal(11L, Convert.ToInt64(v_set.Tables[1].Rows[0]["Material_ID"]));
        }

        [Fact]
        public void C6_Approve_sets_the_status_that_isApprove_reads()
        {
            long v_id = SavedBill("PD001");
            Assert.Equal("1", _check.isApprove(v_id));
            // Approve returns 1 for the single head it updates, and it also stamps Approved_Date
            // with today.
            Assert.Equal(1, _check.Approve(v_id, "2"));
            Assert.Equal("2", _check.isApprove(v_id));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(TestDb.Value("select Approved_Date from WHSCHECK_M")).Date);
        }

        [Fact]
        public void C7_DelBill_deletes_head_and_lines()
        {
            long v_id = SavedBill("PD001");
            long v_other = SavedBill("PD002");
            // Deleting gives 3, the head plus its two lines, and the other bill's lines stay in
            // place.
            Assert.Equal(3, _check.DelBill(v_id));
            Assert.Equal("0", TestDb.Value("select count(*) from WHSCHECK_D where WhsCheck_MID=" + v_id));
            Assert.Equal("2", TestDb.Value("select count(*) from WHSCHECK_D where WhsCheck_MID=" + v_other));
        }

        [Fact]
        public void C8_AddOutPd_copies_stock_and_skips_a_stock_already_there()
        {
            DataSet v_set = _check.InsertRow();
            DataTable v_lines = v_set.Tables[1];
            DataTable v_stock = BaseOp.ReturnDataTable("select * from STOREMATE_STOCK order by STOCK_ID");
            // Each line takes Batch_Number from BATCH_NUMBER and Storage from OPER_CENTER (31),
            // and starts with Status "1".
            _check.AddOutPd("1", v_lines, v_stock.Select("STOCK_ID<3"));
            Assert.Equal(2, v_lines.Rows.Count);
            Assert.Equal("B1", v_lines.Rows[0]["Batch_Number"]);
            Assert.Equal(31L, Convert.ToInt64(v_lines.Rows[0]["Storage"]));
            Assert.Equal("1", v_lines.Rows[0]["Status"]);
            // Stocks 2 and 3 are offered, but stock 2 is already a line, so only stock 3 is added
            // and the count goes from 2 to 3.
            _check.AddOutPd("1", v_lines, v_stock.Select("STOCK_ID>=2"));
            Assert.Equal(3, v_lines.Rows.Count);
        }

        [Fact]
        public void C9_SelectPdList_lists_stock_with_material_and_location()
        {
            // The condition is passed with its own " where " and the s alias of the stock table.
            DataTable v_list = _check.SelectPdList(" where s.IO_Flag='I'");
            Assert.Equal(3, v_list.Rows.Count);
            // Original_ID holds the material id, so 11 finds stock 1 with material name Item1 and
            // location code A-01.
            DataRow v_first = v_list.Select("Original_ID=11")[0];
            Assert.Equal("Item1", v_first["Name"]);
            Assert.Equal("A-01", v_first["Geo_HopeCode"]);
            // Stock 3's location 99 has no code row, yet the stock is still listed, with a null
            // code.
            Assert.Equal(DBNull.Value, v_list.Select("Original_ID=13")[0]["Geo_HopeCode"]);
        }

        [Fact]
        public void C10_BillPrint_returns_the_bill_head()
        {
            long v_id = SavedBill("PD001");
            Assert.Equal("PD001", _check.BillPrint(v_id).Tables[0].Rows[0]["Bill_No"]);
        }

        [Fact]
        public void C11_UpDataWhs_clears_the_counted_stock()
        {
            long v_id = SavedBill("PD001");
            // Only stocks 1 and 2 are on the bill, so 2 rows are updated.
            Assert.Equal(2, _check.UpDataWhs(v_id));
            // For the counted stock, STOCK_Num, STOCK_Defective and Bill_ID all become 0, so their
            // sum is 0.
            Assert.Equal("0", TestDb.Value("select sum(STOCK_Num) + sum(STOCK_Defective) + sum(Bill_ID) from STOREMATE_STOCK where STOCK_ID<3"));
            // Stock 3 is not on the bill and keeps its 15.
            Assert.Equal("15", TestDb.Value("select STOCK_Num from STOREMATE_STOCK where STOCK_ID=3"));
        }
    }
}
