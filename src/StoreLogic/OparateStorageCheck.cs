/*
 * Provides data access for stock-check bills, which are stored as a WHSCHECK_M header table and a
 * WHSCHECK_D detail table; every method builds SQL text and passes it to BaseClient.BaseOp. A
 * typical flow: InsertRow creates an empty two-table DataSet holding one new header row;
 * SelectPdList lists stock that can be counted; AddOutPd copies the chosen stock rows into the
 * detail table through SetOutPdItem; SaveData then writes both tables in one batch. Approve sets
 * the header status, and UpDataWhs zeroes the matching STOREMATE_STOCK quantities for a check
 * bill.
 */
using System;
using System.Data;
using System.Text;

namespace StoreLogic	
{
	public class OparateStorageCheck
	{
		/// <summary>
		/// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
		/// O'Neil becomes O''Neil. Null stays null, and appending null to a StringBuilder adds
		/// nothing, so the literal becomes empty.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
		//检查单号是否已被使用。
		public int IfExist(string Arg_billno)
		{
			// Counts the headers that carry this bill number, so 0 means the number is free and
			// any positive count means it is taken. int.Parse throws if the returned text is not
			// an integer.
			StringBuilder sb = new StringBuilder();
			sb.Append("Select Count(*) From WHSCHECK_M Where Bill_No = '");
			sb.Append(EscapeSql(Arg_billno));
			sb.Append("'");
			return int.Parse(BaseClient.BaseOp.ReturnValu(sb.ToString())); 
		}
		//是否已审核
		public string isApprove(long arg_ID)
		{
			// Returns the raw Status text of the header; a new bill from InsertRow starts at "1".
			StringBuilder sb = new StringBuilder("Select Status From WHSCHECK_M where WhsCheck_MID =");
			sb.Append(arg_ID);
			return BaseClient.BaseOp.ReturnValu(sb.ToString());
		}
		//审核单据
		public int Approve(long arg_ID,string arg_approve)
		{
			// Approved_Date comes from the database server's GetDate(), not from the client clock.
			// The caller's status text is escaped because it goes into a quoted literal.
			StringBuilder sb = new StringBuilder("Update WHSCHECK_M Set Status = '");
			sb.Append(EscapeSql(arg_approve));
			sb.Append("', Approved_Date = GetDate() where WhsCheck_MID = ");
			sb.Append(arg_ID);
			return BaseClient.BaseOp.ExcStr(sb.ToString());
		}
		//生成库存盘点单
		public DataSet InsertRow()
		{
			long id = 0;
			StringBuilder sb = new StringBuilder();
			// The two TOP 0 selects in one batch return a DataSet whose Tables[0] and Tables[1]
			// carry the header and detail schemas with no rows. SaveData depends on this table
			// order.
			sb.Append("SELECT TOP 0 * FROM WHSCHECK_M ");
			sb.Append("SELECT TOP 0 * FROM WHSCHECK_D");
			DataSet ResultSet = BaseClient.BaseOp.ReturnDataSet(sb.ToString());
			DataRow dr = ResultSet.Tables[0].NewRow();
			// This id becomes the header key. AddOutPd copies the value it is given into
			// WhsCheck_MID on each detail row.
			id = BaseClient.BaseOp.GetTableId("WHSCHECK_M");
			dr["WhsCheck_MID"] = id;
			dr["Status"] = "1";
			dr["Org_ID"] = BaseClient.BaseOp.Orgid;
			dr["Dept_ID"] = BaseClient.BaseOp.Dept;
			dr["DeptId"] = BaseClient.BaseOp.Deptid;
			dr["Posted_By"] = BaseClient.BaseOp.Username;
			dr["Posted_Name"] = BaseClient.BaseOp.Username;
			dr["Posted_ID"] = BaseClient.BaseOp.Userid;
			// A new bill starts with Status "1" and Check_Mode "未盘". Posted_Date uses the server
			// date.
			dr["Check_Mode"] = "未盘";
			dr["Posted_Date"] = BaseClient.BaseOp.GetServerDate();
			// The warehouse is preset only when the user's whs table has exactly one row; with
			// zero or several rows, WH_ID stays unset.
			if(BaseClient.BaseOp.whs.Rows.Count == 1)
				dr["WH_ID"] = BaseClient.BaseOp.whs.Rows[0]["WH_ID"];
			ResultSet.Tables[0].Rows.Add(dr);
			return ResultSet; 
		}

		/// <summary>
		/// Puts the caller's filter first, then adds a clause chosen by Datarang: "本人" filters
		/// Posted_ID to Userid, "部门" and "公司" both filter Org_Id to Orgid, "分厂" filters DeptId to
		/// Deptid, and any other value adds nothing. For example, " and Bill_No like 'A%'" with
		/// "公司" and Orgid 5 gives " and Bill_No like 'A%' and Org_Id =5".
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
			return sb.Insert(0,arg_where).ToString();
		}
		//取得库存盘点单列表
		public DataTable RetrieveList(string Arg_where)
		{
			StringBuilder sb = new StringBuilder();
			// "where 1=1" lets every later fragment begin with " and". Sorting by descending id
			// lists the newest bills first.
			sb.Append("Select * from WHSCHECK_M where 1=1 ");
			sb.Append(CreateWhere(Arg_where));
			sb.Append(" order by WhsCheck_MID Desc");
			return BaseClient.BaseOp.ReturnDataTable(sb.ToString());
		}
		//检索库存盘点单
		public DataSet RetrieveRow(long Arg_WhsCheck_MID)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Select * from WHSCHECK_M where WhsCheck_MID = ");
			sb.Append(Arg_WhsCheck_MID);
			// The ';' splits the batch into two result sets: the header goes in Tables[0] and its
			// detail rows, ordered by detail id, go in Tables[1]. This matches the layout
			// InsertRow builds.
			sb.Append("; Select * from WHSCHECK_D where WhsCheck_MID = ");
			sb.Append(Arg_WhsCheck_MID);
			sb.Append(" order by WhsCheck_DID");
			return BaseClient.BaseOp.ReturnDataSet(sb.ToString());
		}
		//删除单据
		public int DelBill(long arg_WhsCheck_Mid)
		{
			int ResultValue;
			StringBuilder sb = new StringBuilder();
			sb.Append("Delete from WHSCHECK_M where WhsCheck_MID = ");
			sb.Append(arg_WhsCheck_Mid);
			// The header and its details are deleted in a single ExcSql batch, and ExcSql's result
			// is returned unchanged.
			sb.Append("; Delete from WHSCHECK_D where WhsCheck_MID = ");
			sb.Append(arg_WhsCheck_Mid);
			ResultValue = BaseClient.BaseOp.ExcSql(sb.ToString());
			return ResultValue;
		}
		//保存库存盘点单
		public int SaveData(DataSet Arg_Set)
		{
			StringBuilder sb = new StringBuilder();
			int ResultValue = 0;
			// The save SQL for the header comes before the detail SQL. If both calls return empty
			// text, nothing runs and 0 is returned.
			sb.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[0],"WHSCHECK_M","WhsCheck_MID"));
			sb.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[1],"WHSCHECK_D","WhsCheck_DID"));
			if(sb.Length>0)
			{
				try
				{
					ResultValue = BaseClient.BaseOp.ExcSql(sb.ToString()) ;
					if(ResultValue >0)
					{
						// AcceptChanges runs only after a positive result, so that rows already
						// saved are not sent again by a later save.
						Arg_Set.AcceptChanges();
						BaseClient.BaseOp.OpenSaved();
					}
				}
				catch(Exception)
				{ 
					// Any exception is turned into -1, and the DataSet keeps its pending changes
					// so the caller can retry.
					ResultValue = -1;
				}
			}
			return ResultValue;
		}
		//生成盘点单子表记录
		public void SetOutPdItem(DataRow Arg_FromRow,DataRow Arg_ToRow)
		{
			// STOCK_Material fills both Material_ID and Original_ID, and OPER_CENTER fills
			// Storage. UpDataWhs later matches stock rows on exactly these columns.
			Arg_ToRow["STOCK_ID"] = Arg_FromRow["STOCK_ID"];
			Arg_ToRow["Material_ID"] = Arg_FromRow["STOCK_Material"];
			Arg_ToRow["Original_ID"] = Arg_FromRow["STOCK_Material"];
			Arg_ToRow["Batch_Number"] = Arg_FromRow["BATCH_NUMBER"];
			Arg_ToRow["Storage"] = Arg_FromRow["OPER_CENTER"];
			Arg_ToRow["STOCK_BillType"] = Arg_FromRow["STOCK_BillType"];
			Arg_ToRow["STOCK_regiment"] = Arg_FromRow["STOCK_regiment"];
			Arg_ToRow["STOCK_Defective"] = Arg_FromRow["STOCK_Defective"];
			Arg_ToRow["Status"] = "1";
			Arg_ToRow["STOCK_Default"] = Arg_FromRow["STOCK_Default"];
			Arg_ToRow["STOCK_Waste"] = Arg_FromRow["STOCK_Waste"];
			Arg_ToRow["Location_ID"] = Arg_FromRow["Location_ID"];
			Arg_ToRow["LOT_NUMBER"] = Arg_FromRow["LOT_NUMBER"];
			Arg_ToRow["STOCK_Num"] = Arg_FromRow["STOCK_Num"];
			Arg_ToRow["QC_ID"] = Arg_FromRow["QC_ID"];
			Arg_ToRow["IO_Flag"] = Arg_FromRow["IO_Flag"];
		}
		/// <summary>
		/// 生成盘点单子表记录
		/// </summary>
		public int AddOutPd(string arg_WhsCheck_Mid,DataTable Arg_Table,DataRow[] Arg_SelectRow)
		{
			int ResultValue = 0;
			DataRow OutRow = null;
			DataRow[] DetailRows = null;
			long tableid = 0;
			// Adds a detail row, with a new WhsCheck_DID, only for stock not already in the table.
			// Choosing the same STOCK_ID twice therefore adds it once. Rows change only in memory
			// until SaveData runs, and the method always returns 0.
			foreach(DataRow ChoseRow in Arg_SelectRow)
			{
				// The filter puts the STOCK_ID text in unquoted, so that value has to be numeric
				// for Select to parse the expression.
				DetailRows = Arg_Table.Select("STOCK_ID =" + ChoseRow["STOCK_ID"].ToString());
				if(DetailRows.Length == 0)
				{
					tableid = BaseClient.BaseOp.GetTableId("WHSCHECK_D");
					OutRow = Arg_Table.NewRow();
					OutRow["WhsCheck_MID"] = arg_WhsCheck_Mid;
					OutRow["WhsCheck_DID"] = tableid;
					SetOutPdItem(ChoseRow,OutRow);
					Arg_Table.Rows.Add(OutRow);
				}
			}
			return ResultValue;
		}
		//-- 选择盘点库存 查询
		public DataTable SelectPdList(string arg_where)
		{
			// arg_where goes straight after the left join, so it has to begin with WHERE. The
			// appended "and s.STOCK_Material = t.ID" then joins material to stock. The empty
			// strings and zeros are constant columns that give the result extra detail-style
			// fields.
			string sql = @"SELECT '' BATCH_NUMBER,'' STOCK_BillType,'' STOCK_regiment,'' STOCK_Defective,'' STOCK_Default,'' STOCK_Waste, s.STOCK_Material Original_ID,
									t.ID, t.Name, t.Specs, s.Oper_Center Storage, s.Location_ID Geo_ID, g.Geo_HopeCode, s.IO_Flag, 'Mmd_Materiel' TableName,
									0 WhsCheck_DID, 0 WhsCheck_MID, t.ID Material_ID, 0 STOCK_ID,0 STOCK_Num,0 For_YN,'' LOT_NUMBER,s.QC_ID FROM Mmd_Materiel t , STOREMATE_STOCK s left join STD_GEO g on s.Location_ID = g.Geo_ID " + arg_where + @" and s.STOCK_Material = t.ID";
			return BaseClient.BaseOp.ReturnDataTable(sql);
		}
		public DataSet BillPrint(long arg_StoreID)
		{
			// Returns only the header row, not the detail lines.
			return BaseClient.BaseOp.ReturnDataSet("Select * from WHSCHECK_M where WhsCheck_MID=" + arg_StoreID.ToString() );
		}
		//盘点后将原仓库数量设0
		public int UpDataWhs(long arg_WhsCheck_Mid)
		{
			// Zeroes every quantity and bill-link column of the stock rows that match a detail row
			// of this bill on material and storage. Both Original_ID and Material_ID are compared
			// with STOCK_Material, so a detail row whose two ids differ matches no stock row.
			StringBuilder sb = new StringBuilder();
			sb.Append("Update STOREMATE_STOCK  Set	");
			sb.Append("	[STOCK_Defective] = 0,");
			sb.Append("	[STOCK_Default] = 0,");
			sb.Append("	[STOCK_IAOqty] = 0,");
			sb.Append("	[STOCK_IAOReg] = 0,");
			sb.Append("	[STOCK_IOqty] = 0,");
			sb.Append("	[STOCK_IOReg] = 0,");
			sb.Append("	[STOCK_num] = 0,");
			sb.Append("	[STOCK_regiment] = 0,");
			sb.Append("	[STOCK_waste] = 0,");
			sb.Append("	Line_number = 0,");
			sb.Append("	Work_ID = 0,");
			sb.Append("	WorkIO_ID = 0,");
			sb.Append("	Bill_ID = 0		from STOREMATE_STOCK A inner join  WHSCHECK_D B");
			sb.Append(" on A.STOCK_Material = B.Original_ID and A.OPER_CENTER=B.Storage and A.STOCK_Material=B.Material_ID ");
			sb.Append(" where  WhsCheck_MID = ");
			sb.Append(arg_WhsCheck_Mid); 
			sb.Append(";");
			return BaseClient.BaseOp.ExcSql(sb.ToString());
		}
	}
}
