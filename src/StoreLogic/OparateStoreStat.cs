/*
 * Builds stock and in/out report queries and returns each result as a DataTable from
 * BaseClient.BaseOp. Most methods write a select list, then the caller's Arg_where, then the
 * permission filters from CreateWhere, then grouping or ordering. The caller's text therefore
 * supplies the FROM tables and the aliases such as d, cs, wh and ms1 that the filters refer to.
 * StorageStat and DaystorageFee instead choose among fixed queries by system parameter, and
 * ComputeDaystorageFee runs a stored procedure with the current user's ids.
 */
using System;
using System.Data;
using System.Text;

namespace StoreLogic {
	public class OparateStoreStat {
		/// <summary>
		/// Doubles single quotes for use inside '...' literals. In this class only
		/// ComputeDaystorageFee calls it.
		/// </summary>
		private static string EscapeSql(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
		/// <summary>
		/// Adds the same Datarang clause as the check-bill class, then one subquery for each
		/// non-empty permission table. UserCs limits cs.CS_Id, UserWhs limits wh.WH_ID and
		/// UserStoretype limits d.Code, each to that user's Ref_OID values with Status = 1. For
		/// example, "本人" with Userid 7 and a non-empty UserWhs appends " and Posted_ID =7 and
		/// (wh.WH_ID in (Select Ref_OID from USER_WH where Status = 1 and User_ID =7))".
		/// </summary>
		private string CreateWhere(string arg_where) {
			StringBuilder sb = new StringBuilder("");
			switch(BaseClient.BaseOp.Datarang) {
				case "本人":
					sb.Append(" and Posted_ID =");
					sb.Append(BaseClient.BaseOp.Userid); break;
				case "部门":
					sb.Append(" and Org_Id =");
					sb.Append(BaseClient.BaseOp.Orgid); break;
				case "公司":
					sb.Append(" and Org_Id =");
					sb.Append(BaseClient.BaseOp.Orgid); break;
				case "分厂":
					sb.Append(" and DeptId =");
					sb.Append(BaseClient.BaseOp.Deptid); break;
				default:break;
			}
			// An empty permission table adds no restriction. A non-empty one requires the caller's
			// FROM to define the alias it refers to.
			if(BaseClient.GetBaseData.UserCs.Rows.Count >0 ) {
				sb.Append(" and (cs.CS_Id in (Select Ref_OID from USER_CS where Status = 1 and User_ID =");
				sb.Append(BaseClient.BaseOp.Userid);
				sb.Append("))");
			}
			if(BaseClient.GetBaseData.UserWhs.Rows.Count>0) {
				sb.Append(" and (wh.WH_ID in (Select Ref_OID from USER_WH where Status = 1 and User_ID =");
				sb.Append(BaseClient.BaseOp.Userid);
				sb.Append("))");
			}
			if(BaseClient.GetBaseData.UserStoretype.Rows.Count >0 ) {
				sb.Append(" and (d.Code in (Select Ref_OID from USER_BILLTYPE where Status = 1 and User_ID =");
				sb.Append(BaseClient.BaseOp.Userid);
				sb.Append("))");
			}
			return sb.Insert(0,arg_where).ToString();
		}
		public DataTable StoreStat(string Arg_where) {
			StringBuilder sb = new StringBuilder();
			// Status is the constant '已完成'. The Group By lists every non-constant column, so each
			// distinct combination of them forms one row.
			sb.Append( @"Select d.Oper_Center Cs_Id, cs.CsNo Cs_No, cs.CS Cs_Name, 
		wh.WH_ID, wh.WH_No, wh.WH_Name, 
		d.Code, d.OPERCODE, de.Caption CODE_Name ,
		'已完成' Status, d.Qc_ID, 
		d.Org_ID Org_ID, org.OrgNumber Org_No, org.OrgName Org_Name, 
		d.Dept_Id Dept_ID, dept.DeptNumber Dept_No, dept.DeptName Dept_Name, 
		d.Line_ID, Line.DeptNumber line_No, Line.DeptName line_Name, d.Posted_By, d.Posted_Name 
	from " );
			sb.Append(CreateWhere(Arg_where));
			sb.Append(" Group by d.Oper_Center, cs.CsNo,cs.CS, wh.WH_ID,wh.WH_No,wh.WH_Name,d.Code,de.Caption,d.OPERCODE,d.Qc_ID,d.Org_ID,org.OrgNumber,org.OrgName,d.Dept_Id, dept.DeptNumber, dept.DeptName,d.Line_ID, Line.DeptNumber, Line.DeptName, d.Posted_By, d.Posted_Name ");
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}

		//进出存统计
		public DataTable InStorageStat(string Arg_where) {
			// The select list ends in ", ", so Arg_where has to go on with more columns and then
			// the FROM and WHERE. The trailing Group By groups on Code and Caption.
			StringBuilder sb = new StringBuilder("Select 'in' Type, '已完成' Status, ");
			sb.Append(CreateWhere(Arg_where));
			sb.Append("	Group By Code, Caption");
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}

		/// <summary>
		/// 将要出入库汇总
		/// </summary>
		/// <param name="stype">类型:in入库out出库</param>
		/// <param name="instatus">状态With 仅未完成 WithOut仅已完成 默认价格完成和未完成</param>
		/// <param name="Arg_where">where</param>
		// 将要出入库统计
		public DataTable WillInStorageStat(string stype,string instatus,string Arg_where) {
			// The whole assembled text is passed through string.Format, so {0} receives stype and
			// {1} receives instatus wherever they appear, normally inside Arg_where. Any literal
			// brace in the SQL has to be doubled, or Format throws FormatException.
			StringBuilder sb = new StringBuilder(
@"Select 'in' Type, '未完成' Status, d.Code, p.BillType_Name CODE_Name,");
			sb.Append(CreateWhere(Arg_where));
			sb.Append("	Group By Code, Caption");
			string sql = sb.ToString();
			sql = string.Format(sql,stype,instatus);
			return BaseClient.BaseOp.ReturnDataTable(sql);
		}
		public DataTable WillOutStorageStat(string stype,string instatus,string Arg_where) {
			// Same as WillInStorageStat except that the Type column is 'out'.
			StringBuilder sb = new StringBuilder(
					@"Select 'out' Type, '未完成' Status, d.Code, p.BillType_Name CODE_Name,");
			sb.Append(CreateWhere(Arg_where));
			sb.Append("	Group By Code, Caption");
			string sql = sb.ToString();
			sql = string.Format(sql,stype,instatus);
			return BaseClient.BaseOp.ReturnDataTable(sql);
		}
		/// <summary>
		/// 进出库流水账统计
		/// </summary>
		public DataTable InOutStorageRelate(string Arg_where) {
			StringBuilder sb = new StringBuilder();
			// Planned quantity is the IAOqty sum minus the IAOReg sum, and real quantity is the
			// IOqty sum minus the IOReg sum. For example, sums of 100 and 30 give PlanIOQty 70 and
			// PlanIORegQty 30. Max is used on columns that are not grouped, so those columns do
			// not split the groups.
			sb.Append(@"SELECT ms1.STOCK_Material Material_ID, b.ID Material_No, Max(b.Name) Material_Name, b.Specs Meterial_Spec,Max(d.Code) DOC_CODE,
			Max(ms1.BATCH_NUMBER) BATCH_NUMBER,Max(ms1.STOCK_BillType) Box_Type,Max(s2.Storage_Mode) Box_Spec, 
			Sum(ms1.stock_Num) StockNum,sum(ms1.stock_regiment) BoxNum, 
						Sum(ms1.STOCK_IAOqty)-Sum(ms1.STOCK_IAOReg) PlanIOQty,Sum(ms1.STOCK_IAOReg) PlanIORegQty, 
						Sum(ms1.STOCK_IOqty)-Sum(ms1.STOCK_IOReg) RealIOQty,Sum(ms1.STOCK_IOReg) RealIORegQty, 
						Max(ms1.STOCK_Waste)+Max(ms1.STOCK_defective) Waste2,Max(ms1.STOCK_Default) Waste1,
			'合格' qc_result,Max(fqc.reason) reason,
			'已完成' Status,
						Max(ms1.STOCK_Time) create_date,   Max(ms1.STOCK_Time) last_change_date,       
						d.Org_ID, org.OrgNumber Org_No, org.OrgName Org_Name,      
						d.Dept_ID, dept.DeptNumber Dept_No, dept.DeptName Dept_Name, 
						d.Line_ID, Line.DeptNumber line_No, Line.DeptName line_Name, d.Posted_By, d.Posted_Name 
					From ");
			sb.Append(CreateWhere(Arg_where));
			sb.Append(" Group By ms1.STOCK_Material, ms1.batch_number, b.ID,b.Name,b.Specs, d.Code, d.org_id,org.OrgNumber,org.OrgName,d.Dept_ID, dept.DeptNumber, dept.DeptName,d.Line_ID, Line.DeptNumber, Line.DeptName, d.Posted_By, d.Posted_Name ");
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}

		public DataTable InOutBillRelate(string Arg_where) {
			StringBuilder sb = new StringBuilder();
			// The per-row form of InOutStorageRelate, with the same quantity arithmetic but no
			// aggregation, ordered by STOCK_Time.
			sb.Append(@"SELECT ms1.stock_id,ms1.batch_number,ms1.oper_center, ms1.STOCK_Material Material_ID,e.BillType_Name CODE_Name, f.STORAGE_MODE Box_Type,
			ms1.STOCK_Num StockNum,ms1.stock_regiment BoxNum, ms1.STOCK_IAOqty-ms1.STOCK_IAOReg PlanIOQty,ms1.STOCK_IAOReg PlanIORegQty, 
						ms1.STOCK_IOqty-ms1.STOCK_IOReg RealIOQty,ms1.STOCK_IOReg RealIORegQty, 
						ms1.STOCK_Waste+ms1.STOCK_defective Waste2,ms1.STOCK_Default Waste1,
			'合格' qc_result,fqc.reason reason,
			'已完成' Status,
						ms1.STOCK_Time create_date
						From ");
			sb.Append(CreateWhere(Arg_where));
			sb.Append(" Order By ms1.STOCK_Time");
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}

		public DataTable OutStorageStat(string Arg_where) {
			StringBuilder sb = new StringBuilder();
			// Same shape as InStorageStat except that the Type column is 'out'.
			sb.Append("Select 'out' Type, '已完成' Status, ");
			sb.Append(CreateWhere(Arg_where));
			sb.Append("	Group By Code, Caption");
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}

		public DataTable SplitDetail(string Arg_where) {
			StringBuilder sb = new StringBuilder();
			// Has no grouping or ordering, so every row the caller's FROM/WHERE produces is
			// returned as it is.
			sb.Append(@"SELECT ms1.STOCK_ID, ms1.Oper_Center cs_Id, cs.CsNo cs_No, cs.CsName cs_Name, d.OPERCODE,d.Code, de.Caption CODE_Name, m.ID,m.Name,m.Specs, ms1.STOCK_Num SplitNum, '未完成' Status,b.BILL_NUM bill_num,org.ORGNAME org_Name, dept.DEPTNAME dept_Name,de.InoutFlag");
			sb.Append(" From ");
			sb.Append(CreateWhere(Arg_where));
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}

		public DataTable StorageStat(string Arg_where) {
			// If DaystorageFee is "1", boxes are the plain regiment sum. Otherwise, if IsConsignBg
			// is "1", active StoreMate_Batch_Work_Item quantities matched by material and batch
			// are added, with isnull counting a missing match as 0. Arg_where follows "where 1=1",
			// and because sums are mixed with plain columns it must also supply a matching Group
			// By.
			string stype = BaseClient.BaseOp.GetSysparaValue("DaystorageFee");
			string sql;
			if(stype == "1") {
				sql = @"select s.stock_csid cs_id,cs.csno cs_no,cs.cs cs_name,
									s.stock_material material_id,m.id material_no,m.name material_name,
									sb.batch_number, m.specs material_spec,m.measure_unit unit,m.safecount
									,storage_mode box_Type,'' balck,box.specs box_Spec,sum(s.stock_num) num,
									sum(s.stock_regiment) regiment,0 InBoxValue,0 OutBoxValue,0 InValue,0 OutValue                                                                                                                                                  
								from storemate_stock s
								inner join BOX on box.box_id = s.stock_billtype left join STOREMATE_BATCH sb on s.STOCK_BATCH = sb.BATCH_ID
									left join std_cs cs on s.stock_csid=cs.csid left join mmd_materiel m on s.stock_material=m.id                         
								where 1=1 " + Arg_where;
			} else {
				string nextstep = BaseClient.BaseOp.GetSysparaValue("IsConsignBg");
				if(nextstep == "1") {
					sql = @"select s.stock_csid cs_id,cs.csno cs_no,cs.cs cs_name,
									s.stock_material material_id,m.id material_no,m.name material_name,
									sb.batch_number, m.specs material_spec,m.measure_unit unit,m.safecount
									,storage_mode box_Type,'' balck,box.specs box_Spec,sum(s.stock_num) num,
									sum(s.stock_regiment)+sum(isnull(sbw.Num,0)) regiment,0 InBoxValue,0 OutBoxValue,0 InValue,0 OutValue		                                                                                                                                                  
								from storemate_stock s
								inner join BOX on box.box_id = s.stock_billtype left join STOREMATE_BATCH sb on s.STOCK_BATCH = sb.BATCH_ID
									left join std_cs cs on s.stock_csid=cs.csid left join mmd_materiel m on s.stock_material=m.id  
									left join StoreMate_Batch_Work_Item sbw on s.stock_material = sbw.Material_ID and s.BATCH_NUMBER = sbw.Batch_Number and sbw.Status = 1
								where 1=1 " + Arg_where;
				} else {
					sql = @"select s.stock_csid cs_id,cs.csno cs_no,cs.cs cs_name,
									s.stock_material material_id,m.id material_no,m.name material_name,
									sb.batch_number, m.specs material_spec,m.measure_unit unit,m.safecount
									,storage_mode box_Type,'' balck,box.specs box_Spec,sum(s.stock_num) num,
									sum(s.stock_regiment) regiment,0 InBoxValue,0 OutBoxValue,0 InValue,0 OutValue                                                                               
								from storemate_stock s
								inner join BOX on box.box_id = s.stock_billtype left join STOREMATE_BATCH sb on s.STOCK_BATCH = sb.BATCH_ID
									left join std_cs cs on s.stock_csid=cs.csid left join mmd_materiel m on s.stock_material=m.id                         
								where 1=1 " + Arg_where;
				}
			}
			return BaseClient.BaseOp.ReturnDataTable(sql);
		}
		/// <summary>
		/// 取得库存
		/// </summary>
		public DataTable DaystorageFee(string Arg_where) {
			// If DaystorageFee is "1", only storemate_stock rows are returned. Otherwise a union
			// all adds StdBalance_Detail rows whose method equals the value of
			// dbo.GetSysparaValue('@StdBalanceMethod'). Arg_where filters only the first part of
			// that union, and the "--" after it comments out the rest of that line only.
			string stype = BaseClient.BaseOp.GetSysparaValue("DaystorageFee");
			string sql;
			if(stype == "1") {
				sql = @"select s.stock_csid cs_id,cs.csno cs_no,cs.cs cs_name,
									s.stock_material material_id,m.id material_no,m.name material_name,
									sb.batch_number, m.specs material_spec,m.measure_unit unit,m.safecount
									,storage_mode box_Type,'' balck,box.specs box_Spec,s.stock_num num,
									s.stock_regiment regiment
								from storemate_stock s
								inner join BOX on box.box_id = s.stock_billtype left join STOREMATE_BATCH sb on s.STOCK_BATCH = sb.BATCH_ID
									left join std_cs cs on s.stock_csid=cs.csid left join mmd_materiel m on s.stock_material=m.id      
								where 1=1 " + Arg_where +@" --and stock_zt <> 1";
			} else {
				sql = @"DECLARE @StdBalanceMethod varchar(20)set @StdBalanceMethod= dbo.GetSysparaValue('@StdBalanceMethod') select s.stock_csid cs_id,cs.csno cs_no,cs.cs cs_name, 
									s.stock_material material_id,m.id material_no,m.name material_name,      
									sb.batch_number, m.specs material_spec,m.measure_unit unit,m.safecount 
									,storage_mode box_Type,'' balck,box.specs box_Spec,s.stock_num num, 
									s.stock_regiment regiment            
								from storemate_stock s  
								inner join BOX on box.box_id = s.stock_billtype left join STOREMATE_BATCH sb on s.STOCK_BATCH = sb.BATCH_ID 
									left join std_cs cs on s.stock_csid=cs.csid left join mmd_materiel m on s.stock_material=m.id    
								where 1=1 " + Arg_where + @" --and stock_zt <> 1 	
								union all 
								select s.Cs_Id cs_id,cs.csno cs_no,cs.cs cs_name, 
									s.Material_ID material_id,m.id material_no,m.name material_name,      
									sb.batch_number, m.specs material_spec,m.measure_unit unit,m.safecount 
									,Box_Type box_Type,'' balck,box.specs box_Spec,a.IQOHQty num, 
									a.BoxNum  regiment           
								from StdBalance_Detail a 
								inner join STD_BALANCE s on a.SB_MID = s.SB_MID 
								inner join BOX on box.box_id = a.Box_Type left join STOREMATE_BATCH sb on a.BATCH_NUMBER = sb.BATCH_NUMBER
									left join std_cs cs on s.Cs_Id=cs.csid left join mmd_materiel m on s.Material_ID=m.id  
								where StdBalance_Method = @StdBalanceMethod ";
			}
			return BaseClient.BaseOp.ReturnDataTable(sql);
		}
		/// <summary>
		/// 计算每日库存费用
		/// </summary>
		public void ComputeDaystorageFee(string arg_csno,string arg_bgdate,string arg_eddate) {
			// Text arguments are escaped and quoted, while Orgid and Userid are added as bare
			// numbers. The order is: customer number, begin date, end date, org, user name, user
			// id. ExcStr's result is discarded.
			string s = "exec spComputeDayStorageFee '" + EscapeSql(arg_csno) + "','" + EscapeSql(arg_bgdate) + "','" + EscapeSql(arg_eddate) + "'," + BaseClient.BaseOp.Orgid.ToString() + ",'" + EscapeSql(BaseClient.BaseOp.Username) + "'," + BaseClient.BaseOp.Userid.ToString();
			BaseClient.BaseOp.ExcStr(s);
		}
	}
}
