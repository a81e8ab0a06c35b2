/*
 * Checks the statistics queries of OparateStoreStat, which take a FROM part written by the caller,
 * or a select list plus FROM part, and add their own select, grouping and rights conditions. The
 * Bills constant is that part: one inventory check bill with three detail lines, joined to three
 * stock lines and to the warehouse, customer, box, company, department and material tables.
 * Literal one-row subqueries supply the bill caption and type. Some tests rename aliases in the
 * part with string replacements to fit each method. Others add Sys_Para rows to switch a method's
 * mode.
 */
using System;
using System.Data;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    /// <summary>
    /// 统计界面传入 FROM 部分（或选列和 FROM 部分）；这里用盘点单作单据 d，库存作 ms1
    /// </summary>
    public class OparateStoreStatTests
    {
        private readonly OparateStoreStat _stat = new OparateStoreStat();

        /// <summary>
        /// Ends in 'where 1=1' so that tests and methods can append conditions starting with ' and
        /// '; subquery d carries code 'PD' and line 'D01' as literals, and the left joins for the
        /// line department, box and QC reason keep a row even when the lookup finds nothing.
        /// </summary>
        private const string Bills = @"(select m.WhsCheck_MID, k.Storage as Oper_Center, k.STOCK_ID, 'PD' as Code, m.Check_Mode as OPERCODE, k.QC_ID as Qc_ID, m.Org_ID,
    m.Dept_ID as Dept_Id, m.DeptId, m.WH_ID, 'D01' as Line_ID, m.Posted_By, m.Posted_Name, m.Posted_ID from WHSCHECK_M m join WHSCHECK_D k on k.WhsCheck_MID = m.WhsCheck_MID) d
 join STOREMATE_STOCK ms1 on ms1.STOCK_ID = d.STOCK_ID
 join std_cs cs on cs.csid = d.Oper_Center
 join (select tid as WH_ID, whs_Code as WH_No, whs_Name as WH_Name from Tb_Whs_Info) wh on wh.WH_ID = d.WH_ID
 join (select 'PD' as BillCode, '盘点' as Caption, 'I' as InoutFlag) de on de.BillCode = d.Code
 join (select 'PD' as TypeCode, '盘点单' as BillType_Name) p on p.TypeCode = d.Code
 join (select comp_id, comp_code as OrgNumber, comp_name as OrgName from tb_Comp) org on org.comp_id = d.Org_ID
 join (select dept_id, dept_code as DeptNumber, dept_name as DeptName from tb_dept) dept on dept.dept_id = d.Dept_Id
 left join (select dept_id, dept_code as DeptNumber, dept_name as DeptName from tb_dept) Line on Line.dept_id = d.Line_ID
 left join BOX s2 on s2.box_id = ms1.STOCK_BillType
 left join (select 0 as QC_ID, '' as reason) fqc on fqc.QC_ID = d.Qc_ID
 join Mmd_Materiel b on b.ID = ms1.STOCK_Material
 where 1=1";

        public OparateStoreStatTests()
        {
            TestDb.Create();
            TestDb.Exec("insert into Tb_Whs_Info (tid, whs_Code, whs_Name) values (31, 'W01', 'North')");
            TestDb.Exec("insert into std_cs (csid, CS_Id, csno, cs, CsName) values (21, 21, 'C21', 'ACME', 'ACME Ltd')");
            TestDb.Exec("insert into BOX (box_id, specs, storage_mode) values ('BX', '40x40', 'carton')");
            TestDb.Exec("insert into STOREMATE_BATCH (BATCH_ID, batch_number) values (1, 'B1')");
            TestDb.Exec("insert into STOREMATE_BATCH (BATCH_ID, batch_number) values (2, 'B2')");
            for (int i = 1; i <= 3; i++)
            {
                TestDb.Exec("insert into Mmd_Materiel (ID, Name, Specs, measure_unit) values (" + (10 + i) + ", 'Item" + i + "', 'S', 'pcs')");
                TestDb.Exec("insert into STOREMATE_STOCK (STOCK_ID, STOCK_Material, BATCH_NUMBER, OPER_CENTER, STOCK_BillType, STOCK_Num, STOCK_regiment, STOCK_IAOqty, STOCK_IAOReg, STOCK_IOqty, STOCK_IOReg,"
                    + " STOCK_Waste, STOCK_Defective, STOCK_Default, QC_ID, stock_csid, STOCK_BATCH, STOCK_Time) values (" + i + ", " + (i == 3 ? 12 : 11) + ", 'B" + (i == 3 ? 2 : 1) + "', 21, 'BX', "
                    + (10 * i) + ", " + i + ", 5, 1, 4, 1, 0, 0, 0, 0, 21, " + (i == 3 ? 2 : 1) + ", '2026-12-0" + i + "')");
            }
            // One check bill, posted by id 7, for warehouse 31; each of its three detail lines
            // points at the stock line with the same number and at customer 21.
            TestDb.Exec("insert into WHSCHECK_M (WhsCheck_MID, Org_ID, Dept_ID, DeptId, WH_ID, Check_Mode, Posted_By, Posted_Name, Posted_ID) values (1, 1, 'D01', 3, 31, '未盘', 'wang', 'Wang Wu', 7)");
            for (int i = 1; i <= 3; i++)
            {
                TestDb.Exec("insert into WHSCHECK_D (WhsCheck_DID, WhsCheck_MID, STOCK_ID, Storage, QC_ID) values (" + i + ", 1, " + i + ", 21, 0)");
            }
        }

        [Fact]
        public void T1_StoreStat_groups_bills_by_customer_warehouse_and_type_within_rights()
        {
            // All three lines share customer, warehouse, bill type and department, so they fall
            // into one group.
            DataTable v_stat = _stat.StoreStat(Bills);
            Assert.Single(v_stat.Rows);
            Assert.Equal("ACME", v_stat.Rows[0]["Cs_Name"]);
            Assert.Equal("North", v_stat.Rows[0]["WH_Name"]);
            Assert.Equal("盘点", v_stat.Rows[0]["CODE_Name"]);
            Assert.Equal("Stores", v_stat.Rows[0]["Dept_Name"]);

            // With the data range set and user 8, the bill posted by id 7 is hidden. Back at user
            // 7, a non-empty customer right list hides it again until USER_CS gives that user
            // customer 21 with status 1.
            BaseOp.Datarang = "本人";
            BaseOp.Userid = 8;
            Assert.Empty(_stat.StoreStat(Bills).Rows);
            BaseOp.Userid = 7;
            GetBaseData.UserCs.Columns.Add("CS_Id");
            GetBaseData.UserCs.Rows.Add(21);
            Assert.Empty(_stat.StoreStat(Bills).Rows);
            TestDb.Exec("insert into USER_CS (User_ID, Ref_OID, Status) values (7, 21, 1)");
            Assert.Single(_stat.StoreStat(Bills).Rows);
        }

        [Fact]
        public void T2_InStorageStat_and_OutStorageStat_total_by_bill_type()
        {
            // The caller passes the select list and FROM part, and the result carries an added
            // Type column of 'in'; Num is 10 + 20 + 30 = 60 over 3 lines.
            DataTable v_in = _stat.InStorageStat("d.Code, de.Caption, sum(ms1.STOCK_Num) as Num, count(*) as Lines from " + Bills);
            Assert.Single(v_in.Rows);
            Assert.Equal("in", v_in.Rows[0]["Type"]);
            Assert.Equal(60m, Convert.ToDecimal(v_in.Rows[0]["Num"]));
            Assert.Equal(3L, Convert.ToInt64(v_in.Rows[0]["Lines"]));
            DataTable v_out = _stat.OutStorageStat("d.Code, de.Caption, sum(ms1.STOCK_Num) as Num from " + Bills + " and ms1.STOCK_ID>1");
            Assert.Equal("out", v_out.Rows[0]["Type"]);
            Assert.Equal(50m, Convert.ToDecimal(v_out.Rows[0]["Num"]));
        }

        [Fact]
        public void T3_WillIn_and_WillOut_take_the_type_and_state_into_the_callers_part()
        {
            // {0} and {1} are filled with the bill type and the in/out flag passed to the method.
            string v_part = " count(*) as Lines from " + Bills + " and d.Code = '{0}' and de.InoutFlag = '{1}'";
            // 'PD' and 'I' match the literal de and p rows, so all three lines count; the type
            // name and the Status column come from the method.
            DataTable v_in = _stat.WillInStorageStat("PD", "I", v_part);
            Assert.Equal(3L, Convert.ToInt64(v_in.Rows[0]["Lines"]));
            Assert.Equal("盘点单", v_in.Rows[0]["CODE_Name"]);
            Assert.Equal("未完成", v_in.Rows[0]["Status"]);
            // 'O' matches no de row, so the result is empty; with 'I' the out method labels its
            // row 'out'.
            Assert.Empty(_stat.WillOutStorageStat("PD", "O", v_part).Rows);
            Assert.Equal("out", _stat.WillOutStorageStat("PD", "I", v_part).Rows[0]["Type"]);
        }

        [Fact]
        public void T4_InOutStorageRelate_sums_the_ledger_per_material_and_batch()
        {
            // Grouping by material and batch gives two rows: material 11 with B1 and material 12
            // with B2.
            DataTable v_ledger = _stat.InOutStorageRelate(Bills);
            Assert.Equal(2, v_ledger.Rows.Count);
            DataRow v_first = v_ledger.Select("Material_ID=11")[0];
            Assert.Equal(30m, Convert.ToDecimal(v_first["StockNum"]));
            Assert.Equal(8m, Convert.ToDecimal(v_first["PlanIOQty"]));
            Assert.Equal(6m, Convert.ToDecimal(v_first["RealIOQty"]));
            Assert.Equal("carton", v_first["Box_Spec"]);
        }

        [Fact]
        public void T5_InOutBillRelate_lists_stock_lines_in_time_order()
        {
            DataTable v_lines = _stat.InOutBillRelate(Bills.Replace(" p on p.", " e on e.").Replace("BOX s2 on s2.", "BOX f on f."));
            Assert.Equal(3, v_lines.Rows.Count);
            Assert.Equal(1L, Convert.ToInt64(v_lines.Rows[0]["stock_id"]));
            Assert.Equal("盘点单", v_lines.Rows[0]["CODE_Name"]);
            Assert.Equal("carton", v_lines.Rows[0]["Box_Type"]);
            Assert.Equal(3m, Convert.ToDecimal(v_lines.Rows[0]["RealIOQty"]));
        }

        [Fact]
        public void T6_SplitDetail_lists_each_split_stock_line()
        {
            // Renames the material alias to m so that b is free for a one-row table with BILL_NUM
            // 2, joined on 1=1 before std_cs; that join keeps all three lines.
            DataTable v_split = _stat.SplitDetail(Bills.Replace(" b on b.ID", " m on m.ID").Replace("join std_cs", "join (select 2 as BILL_NUM) b on 1=1 join std_cs"));
            Assert.Equal(3, v_split.Rows.Count);
            // cs_Name is expected from std_cs.CsName rather than from cs.
            Assert.Equal("ACME Ltd", v_split.Rows[0]["cs_Name"]);
            Assert.Equal("I", v_split.Rows[0]["InoutFlag"]);
            Assert.Equal("Org One", v_split.Rows[0]["org_Name"]);
        }

        [Fact]
        public void T7_StorageStat_follows_the_day_rent_and_consignment_parameters()
        {
            // One batch work item for material 11, batch B1, with status 1 and Num 4.
            TestDb.Exec("insert into StoreMate_Batch_Work_Item (Material_ID, Batch_Number, Status, Num) values (11, 'B1', 1, 4)");
            // Appended to the method's query; groups stock per customer, material and batch and
            // orders by material, so material 11 comes first.
            const string v_group = " group by s.stock_csid, s.stock_material, sb.batch_number order by s.stock_material";
            DataTable v_plain = _stat.StorageStat(v_group);
            Assert.Equal(2, v_plain.Rows.Count);
            Assert.Equal(3m, Convert.ToDecimal(v_plain.Rows[0]["regiment"]));
            Assert.Equal(30m, Convert.ToDecimal(v_plain.Rows[0]["num"]));
            Assert.Equal("carton", v_plain.Rows[0]["box_Type"]);

            // With IsConsignBg set to '1', the same first row's regiment becomes 11 instead of 3.
            TestDb.Exec("insert into Sys_Para (para_name, para_value) values ('IsConsignBg', '1')");
            Assert.Equal(11m, Convert.ToDecimal(_stat.StorageStat(v_group).Rows[0]["regiment"]));

            TestDb.Exec("insert into Sys_Para (para_name, para_value) values ('DaystorageFee', '1')");
            DataTable v_day = _stat.StorageStat(" and s.stock_material = 12" + v_group);
            Assert.Single(v_day.Rows);
            Assert.Equal(3m, Convert.ToDecimal(v_day.Rows[0]["regiment"]));
        }

        [Fact]
        public void T8_DaystorageFee_reads_stock_and_with_balances_by_the_balance_method()
        {
            // With DaystorageFee on, the two stock lines of material 11 come back as two separate
            // rows.
            TestDb.Exec("insert into Sys_Para (para_name, para_value) values ('DaystorageFee', '1')");
            Assert.Equal(2, _stat.DaystorageFee(" and s.stock_material = 11").Rows.Count);

            // The switch is turned off and balance method 'M1' is named. Two balance heads for
            // customer 21 and material 13 then differ only in method, with detail quantities 7 and
            // 9.
            TestDb.Exec("update Sys_Para set para_value='0' where para_name='DaystorageFee'");
            TestDb.Exec("insert into Sys_Para (para_name, para_value) values ('@StdBalanceMethod', 'M1')");
            TestDb.Exec("insert into STD_BALANCE (SB_MID, Cs_Id, Material_ID, StdBalance_Method) values (1, 21, 13, 'M1')");
            TestDb.Exec("insert into STD_BALANCE (SB_MID, Cs_Id, Material_ID, StdBalance_Method) values (2, 21, 13, 'M2')");
            TestDb.Exec("insert into StdBalance_Detail (SB_DID, SB_MID, Box_Type, BATCH_NUMBER, IQOHQty, BoxNum) values (1, 1, 'BX', 'B2', 7, 1)");
            TestDb.Exec("insert into StdBalance_Detail (SB_DID, SB_MID, Box_Type, BATCH_NUMBER, IQOHQty, BoxNum) values (2, 2, 'BX', 'B2', 9, 1)");
            DataTable v_fee = _stat.DaystorageFee(" and s.stock_material = 11");
            // Three rows come back, and the material 13 row has num 7, the M1 head's quantity, not
            // the M2 head's 9; its name comes from Mmd_Materiel.
            Assert.Equal(3, v_fee.Rows.Count);
            DataRow v_balance = v_fee.Select("material_id=13")[0];
            Assert.Equal(7m, Convert.ToDecimal(v_balance["num"]));
            Assert.Equal("Item3", v_balance["material_name"]);
        }

        [Fact]
        public void T9_ComputeDaystorageFee_records_the_customers_stock_for_the_period()
        {
            // A fourth stock line for customer 21 with 12 units, dated after the period passed
            // below.
            TestDb.Exec("insert into STOREMATE_STOCK (STOCK_ID, STOCK_Num, stock_csid, STOCK_Time) values (4, 12, 21, '2027-01-20')");
            // Takes the customer number, not its id, plus the start and end of the period.
            _stat.ComputeDaystorageFee("C21", "2026-12-01", "2026-12-31");
            DataTable v_fee = BaseOp.ReturnDataTable("select * from Day_StorageFee");
            Assert.Single(v_fee.Rows);
            Assert.Equal(60m, Convert.ToDecimal(v_fee.Rows[0]["Num"]));
            Assert.Equal("wang", v_fee.Rows[0]["Posted_Name"]);
            // A customer number with a single quote and no stock; a record with Num 0 is expected,
            // read back by doubling the quote inside the SQL literal.
            _stat.ComputeDaystorageFee("C'99", "2026-12-01", "2026-12-31");
            Assert.Equal("0", TestDb.Value("select Num from Day_StorageFee where CsNo='C''99'"));
        }
    }
}
