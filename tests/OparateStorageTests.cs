/*
 * Checks the stock queries and updates of OparateStorage against a fresh test database. The
 * constructor seeds code, dictionary, warehouse, channel, location, type and user rows. It then
 * writes three matching stock rows into both StorageData and History_Storage. xUnit builds a new
 * instance for each test, so every test starts from the same data. Several tests then change the
 * static rights on BaseOp and GetBaseData, or the Config.ini file, between calls and check how the
 * row count moves.
 */
using System;
using System.Data;
using System.IO;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    public class OparateStorageTests
    {
        private readonly OparateStorage _storage = new OparateStorage();

        public OparateStorageTests()
        {
            TestDb.Create();
            // Material 11 points through assemblycode '90' to the row seeded next, which is where
            // S1's expected stockcodename comes from; row 21 supplies the owner name and 'A' the
            // status name used by the stock rows.
            TestDb.Exec("insert into Tb_CodeSinge (tid, Code, Name, whs_class, assemblycode) values ('11', 'M11', 'Tea', 'M0101{Code}', '90')");
            TestDb.Exec("insert into Tb_CodeSinge (tid, Code, Name) values ('90', 'S90', 'Drinks')");
            TestDb.Exec("insert into Tb_CodeSinge (tid, cust_code, cust_name, whs_class) values ('21', 'C21', 'ACME', 'B01{Code}')");
            TestDb.Exec("insert into Tb_CodeSinge (tid, Name) values ('A', 'good')");
            TestDb.Exec("insert into Tb_SysDict (TypeCode, Name, MnemonCode) values ('A', 'good', 'MATSTATUS')");
            TestDb.Exec("insert into Tb_SysDict (TypeCode, Name, MnemonCode) values ('CNY', 'yuan', 'CURRENCY')");
            TestDb.Exec("insert into Tb_Whs_Info (tid, whs_Code, whs_Name) values (31, 'W01', 'North')");
            TestDb.Exec("insert into Tb_CodeBoth (tid, bothtable, both_Code_Name, Code, Name) values (41, 1, 'CH1', 'K41', 'Contract')");
            TestDb.Exec("insert into Tb_Whs_Cargo_Allo (tid, whs_caname) values (51, 'A-01')");
            TestDb.Exec("insert into Tb_Ddl_Type (Tid, TypeCode, TypeName) values (1, 'IN', 'Inbound')");
            TestDb.Exec("insert into Tb_Muserinfo (u_code, u_name, tid) values ('li', 'Li Si', 7)");
            // Both tables get the same three rows, differing only by i: stotid 1 to 3, trackid 501
            // to 503, realqty 10/20/30, tid 11 to 13 and batch B1 to B3; creator id is 7 for rows
            // one and two and 8 for row three, and only row one has GoodsMoreStorageSw set to 1.
            foreach (string v_table in new[] { "StorageData", "History_Storage" })
            {
                for (int i = 1; i <= 3; i++)
                {
                    TestDb.Exec("insert into " + v_table + " (stotid, trackid, matid, MatStatus, whsid, channelid, ttype, tid, locationid, ownid, currencyid, dept, deptid, scompid, contractid,"
                        + " createid, tbilltable, storagetime, realqty, stockvol, stocknetweight, GoodsMoreStorageSw, batch) values (" + i + ", " + (500 + i) + ", 11, 'A', 31, 41, 1, " + (10 + i) + ", 51, 21, 'CNY', 'D01', 3, 1, 41,"
                        + (i == 3 ? 8 : 7) + ", 'IN', '2026-11-0" + i + "', " + (10 * i) + ", 1, 2, " + (i == 1 ? 1 : 0) + ", 'B" + i + "')");
                }
            }
            // Gives history row n an export day of n in the same month through SQL string
            // concatenation with ||, so S2 can cut the three rows by export date; storetime copies
            // storagetime.
            TestDb.Exec("update History_Storage set exporttime = '2026-12-0' || stotid, storetime = storagetime");
        }

        [Fact]
        public void S1_StorageList_lists_stock_within_the_data_range_rights_and_usable_switch()
        {
            // With no extra filter and default rights all three rows come back, stotid 3 first;
            // the names are looked up from the seeded code rows: material 11's assemblycode '90'
            // gives the stock code name, owner 21 the owner name and type 1 the type name.
            DataTable v_list = _storage.StorageList("");
            Assert.Equal(3, v_list.Rows.Count);
            Assert.Equal("Drinks", v_list.Rows[0]["stockcodename"]);
            Assert.Equal("ACME", v_list.Rows[0]["ownname"]);
            Assert.Equal("Inbound", v_list.Rows[0]["ttypename"]);
            Assert.Equal(3L, Convert.ToInt64(v_list.Rows[0]["stotid"]));

            // Setting the data range drops row three, the one created by id 8, and leaves rows one
            // and two.
            BaseOp.Datarang = "自己";
            Assert.Equal(2, _storage.StorageList("").Rows.Count);
            // A non-empty warehouse list empties the result until Tb_Whs_CS grants warehouse 31 to
            // id 7; the extra condition passed after that is appended as written and matches every
            // seeded batch.
            GetBaseData.UserWhs.Columns.Add("whsid");
            GetBaseData.UserWhs.Rows.Add(31);
            Assert.Empty(_storage.StorageList("").Rows);
            TestDb.Exec("insert into Tb_Whs_CS (WHS_Tid, whs_csType, whs_csUserOrRole, whs_csUserOrRoleID) values (31, 'R', 'Y', '7')");
            Assert.Equal(2, _storage.StorageList(" and sto.batch<>'B9'").Rows.Count);
            // A non-empty store type list empties the result again; it is replaced by an empty
            // table before the next step so that this restriction does not hide the effect of the
            // config switch.
            GetBaseData.UserStoretype.Columns.Add("tid");
            GetBaseData.UserStoretype.Rows.Add(1);
            Assert.Empty(_storage.StorageList("").Rows);

            GetBaseData.UserStoretype = new DataTable();
            // Appends a BUSINESS section with StockAmt=1 to Config.ini in the run directory; of
            // the two rows still in range only row one has GoodsMoreStorageSw set, and one row is
            // left.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini"), "[BUSINESS]\nStockAmt=1\n");
            Assert.Single(_storage.StorageList("").Rows);
        }

        [Fact]
        public void S2_HisStorageList_keeps_to_the_export_dates()
        {
            // Export days are 1, 2 and 3; an empty start and end put no bound on the date.
            Assert.Equal(3, _storage.HisStorageList("", "", "").Rows.Count);
            // A start of day 2 keeps rows 2 and 3 and an end of day 2 keeps rows 1 and 2, so both
            // bounds include the given day.
            Assert.Equal(2, _storage.HisStorageList("2026-12-02", "", "").Rows.Count);
            Assert.Equal(2, _storage.HisStorageList("", "2026-12-02", "").Rows.Count);
            // With both bounds on day 2 only stotid 2 is left, and the extra condition is added to
            // the query.
            DataTable v_one = _storage.HisStorageList("2026-12-02", "2026-12-02", " and sto.storagetime is not null");
            Assert.Single(v_one.Rows);
            Assert.Equal(2L, Convert.ToInt64(v_one.Rows[0]["stotid"]));
        }

        [Fact]
        public void S3_StorageAmtList_totals_usable_stock_with_the_configured_columns()
        {
            // Two usable rows with status 'A': RealQty 1 and 2, net weight 10 and 20. The third
            // row has status 'B' and RealQty 100, and the totals below leave it out.
            for (int i = 1; i <= 2; i++)
            {
                TestDb.Exec("insert into Tb_Whs_Storage (Tid, StockVol, StockNetWeight, RealQty, MatStatus, Whsid, Channelid, locationid, ownid, currencyid, Dept, Deptid, scompid, contractid, CreateID, TType, TBillTable)"
                    + " values (" + i + ", 1.5, " + (10 * i) + ", " + i + ", 'A', 31, 41, 51, 21, 'CNY', 'D01', 3, 1, 41, 7, 1, 'IN')");
            }
            TestDb.Exec("insert into Tb_Whs_Storage (Tid, RealQty, MatStatus, Whsid, Channelid, locationid, ownid, currencyid, Dept, Deptid, scompid, contractid, CreateID, TType, TBillTable)"
                + " values (3, 100, 'B', 31, 41, 51, 21, 'CNY', 'D01', 3, 1, 41, 7, 1, 'IN')");
            // Adds a configured column expression, read from _tb_HZ, to the total's select list;
            // it yields the Lines count of 2 below.
            TestDb.Exec("insert into _tb_HZ (HZ_Type1, HZ_Type2, HZ_ColCode, Sortid) values (50, 1, 'COUNT(b.RealQty) AS Lines', 1)");
            DataTable v_total = _storage.StorageAmtList("");
            Assert.Single(v_total.Rows);
            // 3 is 1 + 2 and 30 is 10 + 20, so the 'B' row is not counted.
            Assert.Equal(3m, Convert.ToDecimal(v_total.Rows[0]["RealQty"]));
            Assert.Equal(30m, Convert.ToDecimal(v_total.Rows[0]["StockNetWeight"]));
            Assert.Equal(2L, Convert.ToInt64(v_total.Rows[0]["Lines"]));
            // The Tb_Whs_Storage rows were created by id 7, so with the data range set and user 8
            // nothing matches; the single total row remains but its sum is DBNull.
            BaseOp.Datarang = "自己";
            BaseOp.Userid = 8;
            Assert.Equal(DBNull.Value, _storage.StorageAmtList("").Rows[0]["RealQty"]);
        }

        [Fact]
        public void S4_UpdateStageWeight_and_UpdateStageVol_correct_the_tracked_stock()
        {
            // trackid 502 is the second StorageData row; each call returns the affected row count,
            // and the stored value is read back as text.
            Assert.Equal(1, _storage.UpdateStageWeight("502", "8.5"));
            Assert.Equal(1, _storage.UpdateStageVol("502", "0.75"));
            Assert.Equal("8.5", TestDb.Value("select stocknetweight from StorageData where trackid=502"));
            Assert.Equal("0.75", TestDb.Value("select stockvol from StorageData where trackid=502"));
            // An unknown trackid changes nothing and returns 0.
            Assert.Equal(0, _storage.UpdateStageVol("599", "1"));
        }

        [Fact]
        public void S5_ChangeOwname_moves_history_stock_to_another_owner()
        {
            // Only the history row with stotid 2 moves to owner 22; row one keeps owner 21.
            Assert.Equal(1, _storage.ChangeOwname(2, "22"));
            Assert.Equal("22", TestDb.Value("select ownid from History_Storage where stotid=2"));
            Assert.Equal("21", TestDb.Value("select ownid from History_Storage where stotid=1"));
        }
    }
}
