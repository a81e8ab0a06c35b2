/*
 * Builds query and update text for stock-freeze bills from resource-table fragments and sends it
 * through BaseClient.BaseOp, which returns scalars, tables and data sets. InsertRow creates an
 * unsaved master row filled from the session. AddOutPd and SetItem copy picked stock lines into
 * the detail table, and SaveData writes both tables in one batch. After a successful save or
 * delete, CallCommonService.UpdateFreezeStorage is called with the master id. The list and detail
 * queries share CreateWhere, which appends a clause based on the session's data range.
 */
using System; 
using System.Text; 
using System.Data;
namespace StoreLogic 
{ 
    /// <summary>
    /// Keeps no state of its own; every value comes from arguments or from the static
    /// BaseClient.BaseOp session.
    /// </summary>
    public class OparateStorageFreeze 
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted literal, for example
        /// O'Neil becomes O''Neil; null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public int IfExist(string Arg_billno) 
        { 
            // The bill number is escaped and placed between two fixed fragments; Int32.Parse
            // throws if the returned scalar is null or not numeric.
            return Int32.Parse(BaseClient.BaseOp.ReturnValu(ResourceText.Lookup.GetString(26330) + EscapeSql(Arg_billno) + ResourceText.Lookup.GetString(14544))); 
        } 

        public string isApprove(long arg_ID) 
        { 
            StringBuilder sbsql = new StringBuilder(ResourceText.Lookup.GetString(26454)); 
            sbsql.Append(arg_ID); 
            // Returns the raw scalar text unparsed, so the caller interprets it.
            return BaseClient.BaseOp.ReturnValu(sbsql.ToString()); 
        } 

        public int Approve(long arg_ID, string arg_approve) 
        { 
            StringBuilder sbsql = new StringBuilder(ResourceText.Lookup.GetString(26566)); 
            sbsql.Append(EscapeSql(arg_approve)); 
            sbsql.Append(ResourceText.Lookup.GetString(26638)); 
            sbsql.Append(arg_ID); 
            // Returns ExcStr's result for a single statement built from the escaped approval value
            // and the numeric id.
            return BaseClient.BaseOp.ExcStr(sbsql.ToString()); 
        } 
        
        public DataSet InsertRow(string arg_stype) 
        { 			 
            // Builds a new master row in memory; nothing reaches the database until SaveData.
            long tmptableid = 0; 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(26686)); 
            sbsql.Append(ResourceText.Lookup.GetString(26802)); 
            // The loaded DataSet supplies the schema for NewRow; only its first table is used.
            DataSet tmpdata = BaseClient.BaseOp.ReturnDataSet(sbsql.ToString()); 
            DataRow newrow = tmpdata.Tables[0].NewRow(); 
            // The key comes from GetTableId with the same table key that SaveData uses for
            // Tables[0], so the row can be saved under that id.
            tmptableid = BaseClient.BaseOp.GetTableId(ResourceText.Lookup.GetString(26916)); 
            newrow[ResourceText.Lookup.GetString(26942)] = tmptableid; 
            newrow[ResourceText.Lookup.GetString(15056)] = ResourceText.Lookup.GetString(1016); 
            newrow[ResourceText.Lookup.GetString(15070)] = BaseClient.BaseOp.Orgid; 
            newrow[ResourceText.Lookup.GetString(15084)] = BaseClient.BaseOp.Dept; 
            newrow[ResourceText.Lookup.GetString(15096)] = BaseClient.BaseOp.Deptid; 
            newrow[ResourceText.Lookup.GetString(15112)] = BaseClient.BaseOp.Username; 
            newrow[ResourceText.Lookup.GetString(15132)] = BaseClient.BaseOp.Username; 
            newrow[ResourceText.Lookup.GetString(15150)] = BaseClient.BaseOp.Userid; 
            newrow[ResourceText.Lookup.GetString(26972)] = arg_stype; 
            // Fixed status-style defaults; the same key and value pair for 15056 is also written
            // by SetItem on detail rows.
            newrow[ResourceText.Lookup.GetString(15196)] = ResourceText.Lookup.GetString(15216); 
            newrow[ResourceText.Lookup.GetString(26986)] = BaseClient.BaseOp.GetServerDate(); 

            // A warehouse is prefilled only when the session has exactly one; with none or several
            // the field is left for the user.
            if (BaseClient.BaseOp.whs.Rows.Count == 1) 
            { 
                newrow[ResourceText.Lookup.GetString(15226)] = BaseClient.BaseOp.whs.Rows[0][ResourceText.Lookup.GetString(15226)]; 
            } 
            // Adding the row leaves it in the Added state, which the save step works from.
            tmpdata.Tables[0].Rows.Add(newrow); 
            return tmpdata; 
        } 

        /// <summary>
        /// Returns the caller's condition followed by one extra clause chosen by Datarang: the
        /// first case uses Userid, the second and third both append the same Orgid clause, and the
        /// fourth uses Deptid. Any other Datarang adds nothing, so the caller's text is returned as
        /// is.
        /// </summary>
        private string CreateWhere(string arg_where) 
        { 
            StringBuilder sbwhere = new StringBuilder(""); 
            string datarang = BaseClient.BaseOp.Datarang;
            if (datarang == ResourceText.Lookup.GetString(0))
            {
                sbwhere.Append(ResourceText.Lookup.GetString(52)+BaseClient.BaseOp.Userid.ToString()); 
            }
            else if (datarang == ResourceText.Lookup.GetString(12))
            {
                sbwhere.Append(ResourceText.Lookup.GetString(84)+BaseClient.BaseOp.Orgid.ToString()); 
            }
            else if (datarang == ResourceText.Lookup.GetString(26))
            {
                sbwhere.Append(ResourceText.Lookup.GetString(84)+BaseClient.BaseOp.Orgid.ToString()); 
            }
            else if (datarang == ResourceText.Lookup.GetString(38))
            {
                sbwhere.Append(ResourceText.Lookup.GetString(116)+BaseClient.BaseOp.Deptid.ToString()); 
            }
            // Insert at position 0 puts the caller's condition before the range clause. For
            // example, if Datarang matches the first case, the result is arg_where + lookup(52) +
            // Userid.
            return sbwhere.Insert(0, arg_where).ToString(); 
        } 

        public DataTable RetrieveList(string Arg_where, string arg_stype) 
        { 			
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(27018)); 
            // The range-limited condition sits between a fixed prefix and a middle fragment; the
            // escaped stype is placed inside two further fragments.
            sbsql.Append(CreateWhere(Arg_where)); 
            sbsql.Append(ResourceText.Lookup.GetString(27108));
            sbsql.Append(EscapeSql(arg_stype)); 
            sbsql.Append(ResourceText.Lookup.GetString(27138)); 
            return BaseClient.BaseOp.ReturnDataTable(sbsql.ToString()); 
        } 
        
        /// <summary>
        /// This and the next four methods differ only in the query prefix; all of them use
        /// CreateWhere and the same closing fragment 27360.
        /// </summary>
        public DataTable WhsWhsCheckDetail(string Arg_where) 
        { 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(27254)); 
            sbsql.Append(CreateWhere(Arg_where)); 
            sbsql.Append(ResourceText.Lookup.GetString(27360)); 
            return BaseClient.BaseOp.ReturnDataTable(sbsql.ToString()); 
        }
        
        public DataTable WhsWhsMoveDetail(string Arg_where) 
        { 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(27428)); 
            sbsql.Append(CreateWhere(Arg_where)); 
            sbsql.Append(ResourceText.Lookup.GetString(27360)); 
            return BaseClient.BaseOp.ReturnDataTable(sbsql.ToString()); 
        } 

        public DataTable WhsFreezeDetail(string Arg_where) 
        { 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(27532)); 
            sbsql.Append(CreateWhere(Arg_where)); 
            sbsql.Append(ResourceText.Lookup.GetString(27360)); 
            return BaseClient.BaseOp.ReturnDataTable(sbsql.ToString()); 
        } 

        public DataTable FreezeStorage(string Arg_where) 
        { 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(27634)); 
            sbsql.Append(CreateWhere(Arg_where)); 
            sbsql.Append(ResourceText.Lookup.GetString(27360)); 
            return BaseClient.BaseOp.ReturnDataTable(sbsql.ToString()); 
        }

        public DataTable WhsThawDetail(string Arg_where) 
        { 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(42540)); 
            sbsql.Append(CreateWhere(Arg_where)); 
            sbsql.Append(ResourceText.Lookup.GetString(27360)); 
            return BaseClient.BaseOp.ReturnDataTable(sbsql.ToString()); 
        } 

        public DataSet RetrieveRow(long Arg_Whsfreeze_MID) 
        { 
            StringBuilder sbsql = new StringBuilder(); 
            // The same id is placed at two points in the query, so one call can return several
            // result sets.
            sbsql.Append(ResourceText.Lookup.GetString(52074)); 
            sbsql.Append(Arg_Whsfreeze_MID); 
            sbsql.Append(ResourceText.Lookup.GetString(52172)); 
            sbsql.Append(Arg_Whsfreeze_MID); 
            sbsql.Append(ResourceText.Lookup.GetString(15626)); 
            return BaseClient.BaseOp.ReturnDataSet(sbsql.ToString());
        }

        /// <summary>
        /// Returns the affected-row count from ExcSql.
        /// </summary>
        public int DelBill(long arg_Whsfreeze_Mid) 
        { 
            int ir; 
            StringBuilder sbsql = new StringBuilder(); 
            sbsql.Append(ResourceText.Lookup.GetString(52274)); 
            sbsql.Append(arg_Whsfreeze_Mid); 
            sbsql.Append(ResourceText.Lookup.GetString(52386)); 
            sbsql.Append(arg_Whsfreeze_Mid); 
            ir = BaseClient.BaseOp.ExcSql(sbsql.ToString()); 
            // UpdateFreezeStorage runs only when something was deleted; a count of zero skips it.
            if (ir > 0) 
            { 
                BaseClient.CallCommonService  tmpCallCommon= new BaseClient.CallCommonService (); 
                tmpCallCommon.UpdateFreezeStorage(arg_Whsfreeze_Mid); 
            } 
            return ir; 
        } 

        /// <summary>
        /// Returns the affected count, 0 when there is nothing to save, or -1 on any exception.
        /// </summary>
        public int SaveData(DataSet Arg_Set) 
        { 
            StringBuilder sbret = new StringBuilder(); 
            int ir = 0; 
            // Tables[0] is saved as the master table keyed by 52498, and Tables[1] as the detail
            // table keyed by 52554. The two scripts are joined and run as one ExcSql call.
            sbret.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[0], ResourceText.Lookup.GetString(26916), ResourceText.Lookup.GetString(52498))); 
            sbret.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[1], ResourceText.Lookup.GetString(52528), ResourceText.Lookup.GetString(52554))); 
            // If neither table yields save text, nothing runs and 0 is returned.
            if (sbret.Length > 0) 
            { 
                try 
                { 
                    ir = BaseClient.BaseOp.ExcSql(sbret.ToString()); 
                    if (ir > 0) 
                    { 
                        // AcceptChanges runs only after rows were affected, so after a failure the
                        // DataSet keeps its pending states and can be saved again.
                        Arg_Set.AcceptChanges(); 
                        BaseClient.CallCommonService  tmpCallCommon= new BaseClient.CallCommonService (); 
                        // The master id is read from the first master row, so Tables[0] must hold
                        // at least one row at this point.
                        long m_Whsfreeze_Mid = Convert.ToInt64(Arg_Set.Tables[0].Rows[0][ResourceText.Lookup.GetString(52498)]); 
                        tmpCallCommon.UpdateFreezeStorage(m_Whsfreeze_Mid); 
                        BaseClient.BaseOp.OpenSaved(); 
                    } 
                } 
                catch(Exception) 
                { 
                    // Any exception here gives -1, including one thrown after the write. In that
                    // case AcceptChanges has already run.
                    ir = -1; 
                } 
            } 
            return ir; 
        } 
        
        /// <summary>
        /// Copies one picked source row into a detail row, and arg_type chooses how the leading
        /// columns map.
        /// </summary>
        public void SetItem(DataRow Arg_FromRow, DataRow Arg_ToRow, string arg_type) 
        { 
            // For the matching type, two target columns take values from two different source
            // columns.
            if(arg_type== ResourceText.Lookup.GetString(52584))
            {
                Arg_ToRow[ResourceText.Lookup.GetString(52592)] = Arg_FromRow[ResourceText.Lookup.GetString(25664)]; 
                Arg_ToRow[ResourceText.Lookup.GetString(25648)] = Arg_FromRow[ResourceText.Lookup.GetString(52614)];
            }
            else
            {
                // Otherwise the same source column fills both target columns, and one further
                // column is copied under the same name.
                Arg_ToRow[ResourceText.Lookup.GetString(52592)] = Arg_FromRow[ResourceText.Lookup.GetString(52592)]; 
                Arg_ToRow[ResourceText.Lookup.GetString(25648)] = Arg_FromRow[ResourceText.Lookup.GetString(52592)]; 
                Arg_ToRow[ResourceText.Lookup.GetString(52628)] = Arg_FromRow[ResourceText.Lookup.GetString(52628)]; 
            }
            // These copies run for both types. Most target columns take values from differently
            // named source columns.
            Arg_ToRow[ResourceText.Lookup.GetString(15974)] = Arg_FromRow[ResourceText.Lookup.GetString(15998)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(16016)] = Arg_FromRow[ResourceText.Lookup.GetString(16034)];
            Arg_ToRow[ResourceText.Lookup.GetString(16046)] = Arg_FromRow[ResourceText.Lookup.GetString(16068)];
            Arg_ToRow[ResourceText.Lookup.GetString(16084)] = Arg_FromRow[ResourceText.Lookup.GetString(16102)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(16114)] = Arg_FromRow[ResourceText.Lookup.GetString(16140)]; 
            // A fixed default, not a copied value, matching the value InsertRow writes to its new
            // master row.
            Arg_ToRow[ResourceText.Lookup.GetString(15056)] = ResourceText.Lookup.GetString(1016); 
            Arg_ToRow[ResourceText.Lookup.GetString(16160)] = Arg_FromRow[ResourceText.Lookup.GetString(16182)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(25694)] = Arg_FromRow[ResourceText.Lookup.GetString(1134)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(16218)] = Arg_FromRow[ResourceText.Lookup.GetString(16238)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(16252)] = Arg_FromRow[ResourceText.Lookup.GetString(16276)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(16294)] = Arg_FromRow[ResourceText.Lookup.GetString(16328)]; 
            Arg_ToRow[ResourceText.Lookup.GetString(16356)] = Arg_FromRow[ResourceText.Lookup.GetString(16356)]; 
        }

        /// <summary>
        /// Appends one new detail row per picked row, and skips any row whose key already appears
        /// in Arg_Table.
        /// </summary>
        public int AddOutPd(string arg_WhsFreeze_Mid, DataTable Arg_Table, DataRow[] Arg_SelectRow, string arg_type) 
        { 
            int ir = 0; 
            DataRow newrow = null; 
            DataRow[] rows = null; 
            long tempTableid = 0; 
            foreach (DataRow dr in Arg_SelectRow) 
            { 
                // DataTable.Select by default sees current rows, including rows added earlier in
                // this loop, so picking the same stock line twice adds it only once.
                rows = Arg_Table.Select(ResourceText.Lookup.GetString(16378)+dr[ResourceText.Lookup.GetString(16402)].ToString()+ResourceText.Lookup.GetString(16424)); 
                if (rows.Length == 0) 
                { 
                    // Each new row gets its own id from GetTableId, using the detail table key
                    // that SaveData uses for Tables[1].
                    tempTableid = BaseClient.BaseOp.GetTableId(ResourceText.Lookup.GetString(52528)); 
                    newrow = Arg_Table.NewRow(); 
                    // The master id is stored as the string that was passed in; the row is only
                    // linked in memory until SaveData runs.
                    newrow[ResourceText.Lookup.GetString(52498)] = arg_WhsFreeze_Mid; 
                    newrow[ResourceText.Lookup.GetString(52554)] = tempTableid; 
                    SetItem(dr, newrow, arg_type); 
                    Arg_Table.Rows.Add(newrow); 
                } 
            } 
            return ir; 
        } 
        
        public DataTable SelectPdList(string arg_where) 
        { 
            // arg_where is placed unchanged between a fixed prefix and suffix.
            string tmpsql = ResourceText.Lookup.GetString(16456)+arg_where+ResourceText.Lookup.GetString(16558); 
            return BaseClient.BaseOp.ReturnDataTable(tmpsql); 
        } 

        public DataSet BillPrint(long arg_StoreID) 
        { 
            // The numeric id is appended directly after the query fragment.
            string strsql = ResourceText.Lookup.GetString(52644)+arg_StoreID.ToString(); 
            return BaseClient.BaseOp.ReturnDataSet(strsql); 
        }

        public double FreezeQty(long arg_storageid) 
        { 
            StringBuilder tmpstr = new StringBuilder(); 
            tmpstr.Append(ResourceText.Lookup.GetString(52752)); 
            tmpstr.Append(arg_storageid); 
            return Convert.ToDouble(BaseClient.BaseOp.ReturnValu(tmpstr.ToString())); 
        } 

        /// <summary>
        /// Same pattern as FreezeQty, with a different query prefix.
        /// </summary>
        public double StorageQty(long arg_storageid) 
        { 
            StringBuilder tmpstr = new StringBuilder(); 
            tmpstr.Append(ResourceText.Lookup.GetString(52864)); 
            tmpstr.Append(arg_storageid); 
            return Convert.ToDouble(BaseClient.BaseOp.ReturnValu(tmpstr.ToString())); 
        } 

        public int IsThaw(string arg_Whsfreeze_Did) 
        { 
            StringBuilder sbSql = new StringBuilder(ResourceText.Lookup.GetString(53102)); 
            sbSql.Append(EscapeSql(arg_Whsfreeze_Did)); 
            // The escaped detail id is appended after the fragment, and int.Parse throws if the
            // scalar is empty or not numeric.
            return int.Parse(BaseClient.BaseOp.ReturnValu(sbSql.ToString())); 
        } 

        public int IsBillThaw(string arg_Whsfreeze_Mid) 
        { 
            StringBuilder sbSql = new StringBuilder(ResourceText.Lookup.GetString(53246)); 
            sbSql.Append(EscapeSql(arg_Whsfreeze_Mid)); 
            // Same check as IsThaw, but keyed by the master id.
            return int.Parse(BaseClient.BaseOp.ReturnValu(sbSql.ToString())); 
        } 
    } 
}
