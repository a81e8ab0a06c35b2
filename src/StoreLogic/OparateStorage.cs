/*
 * Builds and runs SQL against the storage tables for stock lists, history lists and summed totals,
 * and issues small updates to weight, volume and owner. Each list method starts from a fixed
 * SELECT and adds the GoodsMoreStorageSw restriction when the BUSINESS/StockAmt INI value is "1".
 * It then appends the caller's condition plus the user's data-range and permission filters from
 * CreateWhere, and hands the text to BaseOp to execute. CreateWhere reads the logged-in user's
 * session values on BaseOp and GetBaseData, so the same call returns different rows for different
 * users.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseClient;
using System.Text;

namespace StoreLogic
{
    public class OparateStorage
    {
        /// <summary>
        /// 创建查询权限sql
        /// </summary>
        private string CreateWhere(string arg_where)
        {
            // Returns arg_where followed by permission filters that each start with " and", so the
            // result is meant to follow an existing WHERE clause, and arg_where itself must be
            // empty or likewise start with a connective. The column names are unqualified, so they
            // bind to whichever table in the calling query exposes CreateID, Dept, Deptid, whsid
            // and Stock_type_tid.
            System.Text.StringBuilder arg_Bill = new System.Text.StringBuilder("");
            // The session's data range picks one ownership filter. "自己" limits rows to those
            // created by the user, "本部门" and "下属部门" both limit Dept to the user's Orgid, and
            // "整个企业" limits Deptid. Any other value adds no ownership filter.
            switch (BaseOp.Datarang)
            {
                case "自己":
                    arg_Bill.Append(" and CreateID=" + BaseOp.Userid.ToString());
                    break;
                case "本部门":
                    arg_Bill.Append(" and Dept=" + BaseOp.Orgid.ToString());
                    break;
                case "下属部门":
                    arg_Bill.Append(" and Dept=" + BaseOp.Orgid.ToString());
                    break;
                case "整个企业":
                    arg_Bill.Append(" and Deptid=" + BaseOp.Deptid);
                    break;
                default:
                    break;
            }
            // When GetBaseData.UserCs has rows, whsid must be among the warehouses granted to this
            // user id in Tb_Whs_CS with type 'C'. The user id is written as a quoted string
            // literal.
            if (GetBaseData.UserCs.Rows.Count > 0)
            {
                arg_Bill.Append(" and (whsid in(");
                arg_Bill.Append("Select CS.WHS_Tid");
                arg_Bill.Append(" From dbo.Tb_Whs_CS CS ");
                arg_Bill.Append(" Where CS.whs_csType='C'");
                arg_Bill.Append(" And CS.whs_csUserOrRole ='Y'");
                arg_Bill.Append(" And CS.whs_csUserOrRoleID ='");
                arg_Bill.Append(BaseOp.Userid);
                arg_Bill.Append("'  ))");
            }

            // This is a second, independent warehouse filter for type 'R' grants. When both UserCs
            // and UserWhs have rows, both subqueries apply, so a warehouse must be granted under
            // both types to pass.
            if (GetBaseData.UserWhs.Rows.Count > 0)
            {
                arg_Bill.Append(" and (whsid in(");
                arg_Bill.Append("Select CS.WHS_Tid");
                arg_Bill.Append(" From dbo.Tb_Whs_CS CS ");
                arg_Bill.Append(" Where CS.whs_csType='R'");
                arg_Bill.Append(" And CS.whs_csUserOrRole ='Y'");
                arg_Bill.Append(" And CS.whs_csUserOrRoleID ='");
                arg_Bill.Append(BaseOp.Userid);
                arg_Bill.Append("'  ))");
            }

            // Stock types are restricted the same way through Tb_stocktype_CS when UserStoretype
            // has rows. The derived table needs the alias ps because SQL Server requires a name
            // for a subquery in FROM.
            if (GetBaseData.UserStoretype.Rows.Count > 0)
            {
                arg_Bill.Append(" and Stock_type_tid in(");
                arg_Bill.Append("select Stock_type_tid from ( ");
                arg_Bill.Append(" Select CS.Stock_type_tid");
                arg_Bill.Append(" From Tb_stocktype_CS CS ");
                arg_Bill.Append(" Where CS.Stock_type_csUserOrRole='Y'");
                arg_Bill.Append(" And CS.Stock_type_csUserOrRoleID='");
                arg_Bill.Append(BaseOp.Userid);
                arg_Bill.Append("' ) as ps)");
            }
            // Inserting at position 0 puts the caller's condition before the permission filters.
            // For example, " and whsid=3" with range "自己" and user 7 gives " and whsid=3 and
            // CreateID=7".
            return arg_Bill.Insert(0, arg_where).ToString();
        }

        /// <summary>
        ///构造库存列表DataTable
        /// </summary>
        /// <param name="Arg_where">查询条件</param>
        /// <returns>DataTable 符合条件的表</returns>
        public System.Data.DataTable StorageList(string Arg_where)
        {
            //公式判断系统是否启用库存使用可用存量
            string StorageAmt = BaseOp.ReadIniData("BUSINESS", "StockAmt", "");
            // Inner joins drop storage rows that lack a matching material, status, warehouse,
            // channel, location, owner, currency, department, company, contract or type row. Only
            // the source-warehouse and target-company lookups are left joins, so those name
            // columns can be NULL. Rows carrying the tbilltable marker shown, and rows without a
            // storagetime, are excluded.
            System.Text.StringBuilder b = new System.Text.StringBuilder(
                @"SELECT sto.stotid, stockcode.code AS stockcodecode, stockcode.name AS stockcodename
          , stockcode.code AS stockbarcodecode, stockcode.name AS stockbarcodename, sto.gwbatcode
          , sto.stockvol, sto.stocknetweight, sto.matid,sto.lockcause,sto.lockreason
          , sto2.Code AS matidcode, sto2.Name AS matidname, sto.batch, sto.batbak, sto.bdate
          , sto3.Name AS matStatus, sto.whsid, wms.whs_Code AS whsidcode, wms.whs_Name AS whsidname
          , sto.size, sto.realqty
          , sto.channelid, sto4.both_Code_Name AS channelidcode, sto4.both_Text_Name AS channelidname
          , case when sto.swhsid=0 then 0 else sto.swhsid end as swhsid
          , sto5.both_Code_Name AS swhsidcode, sto5.both_Text_Name AS swhsidname
          , sto.locationid, wmc.whs_caname AS locationidcode, wmc.whs_caname AS locationidname
          , sto.shelflife, sto.expireday, sto.trackid, sto.ownid, sto6.cust_code AS owncode
          , sto6.cust_name AS ownname, sto.currencyid, sto7.Code AS currencyidcode, sto7.Name AS  currencyidname, sto.dept, sto8.dept_code AS deptcode
          , sto8.dept_name AS deptname, sto.scompid, sto9.comp_code AS scompcode, sto9.comp_name AS scompname
          , case when sto.tcompid=0 then 0 else sto.tcompid end as tcompid
          , sto10.comp_code AS tcompcode, sto10.comp_name AS tcompname, sto.stockdate, sto11.Code AS contractidcode
          , sto11.Name AS contractidname, sto.ttype, case when sto.tid=0 then 0 else sto.tid end as tid, sto13.TypeCode AS ttypecode
          , sto13.TypeName AS ttypename, sto.tbillid, sto.tbillno, sto.worknotn, sto.storagetime
          , sto.commt, sto.createid, sto.moditime, sto.userid, sto.ts, sto.ss
FROM    dbo.StorageData AS sto 
INNER JOIN dbo.Tb_CodeSinge AS sto2 ON sto.matid = sto2.tid AND sto2.whs_class ='M0101{Code}' 
INNER JOIN dbo.Tb_CodeSinge AS stockcode ON sto2.assemblycode = stockcode.tid 
INNER JOIN dbo.Tb_SysDict AS sto3 ON sto.MatStatus = sto3.TypeCode AND sto3.MnemonCode ='MATSTATUS' 
INNER JOIN dbo.Tb_Whs_Info AS wms ON sto.whsid = wms.tid 
INNER JOIN dbo.Tb_CodeBoth AS sto4 ON sto.channelid = sto4.tid AND sto.TType = sto4.bothtable
INNER JOIN dbo.Tb_Whs_Cargo_Allo AS wmc ON sto.locationid = wmc.tid 
INNER JOIN dbo.Tb_CodeSinge AS sto6 ON sto.ownid = sto6.tid AND sto6.whs_class ='B01{Code}' 
INNER JOIN dbo.Tb_SysDict AS sto7 ON sto.currencyid = sto7.TypeCode AND sto7.MnemonCode ='CURRENCY' 
INNER JOIN dbo.Tb_dept AS sto8 ON sto.dept = sto8.dept_id
INNER JOIN dbo.Tb_Comp AS sto9 ON sto.scompid = sto9.comp_id
INNER JOIN dbo.Tb_CodeBoth AS sto11 ON sto.contractid = sto11.tid 
INNER JOIN dbo.Tb_Ddl_Type AS sto13 ON sto.ttype = sto13.Tid
LEFT OUTER JOIN dbo.Tb_CodeBoth AS sto5 ON sto.swhsid = sto5.tid AND sto.TType = sto5.bothtable
LEFT OUTER JOIN dbo.Tb_Comp AS sto10 ON sto.tcompid = sto10.comp_id 
WHERE (sto.tbilltable <> '（年初库存）') AND 1=1  AND sto.storagetime IS NOT NULL
");
            // A StockAmt of "1" limits the list to rows with GoodsMoreStorageSw=1. Any other
            // value, including the empty default passed to ReadIniData, leaves this restriction
            // off.
            if (StorageAmt == "1")
            {
                b.Append(" AND sto.GoodsMoreStorageSw=1  ");
            }
            // The caller's and permission conditions are appended after the WHERE clause and
            // before ORDER BY, so they join the AND chain.
            b.Append(CreateWhere(Arg_where));
            b.Append(" order by stockcode.tid desc,stockcode.tid desc,sto2.tid desc,sto.batch desc,sto.bdate desc,sto.codeid,sto.stotid ");
            return BaseOp.ReturnDataTable(b.ToString());
        }

        /// <summary>
        ///构造历史库存列表DataTable
        /// </summary>
        /// <param name="Arg_where">查询条件</param>
        /// <returns>DataTable 符合条件的表</returns>
        public System.Data.DataTable HisStorageList(string arg_bgdate, string arg_eddate, string Arg_where)
        {
            //公式判断系统是否启用库存使用可用存量
            string StorageAmt = BaseOp.ReadIniData("BUSINESS", "StockAmt", "");
            // Callers reuse conditions written for the current-stock list. Renaming storagetime to
            // storetime moves any such date condition onto the history table's storetime column.
            // The replacement is plain text, so every occurrence in the condition changes.
            Arg_where = Arg_where.Replace("storagetime", "storetime");
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            // This query has the same shape as StorageList but reads History_Storage and also
            // returns exporttime. Its WHERE clause ends in the marker "AND (1=1)", which the date
            // bounds below rewrite.
            b.Append(
                @"SELECT sto.stotid, stockcode.code AS stockcodecode, stockcode.name AS stockcodename
          , stockcode.code AS stockbarcodecode, stockcode.name AS stockbarcodename, sto.gwbatcode
          , sto.stockvol, sto.stocknetweight, sto.matid,sto.lockcause,sto.lockreason
          , sto2.Code AS matidcode, sto2.Name AS matidname, sto.batch, sto.batbak, sto.bdate
          , sto3.Name AS matStatus, sto.whsid, wms.whs_Code AS whsidcode, wms.whs_Name AS whsidname
          , sto.size, sto.realqty
          , sto.channelid, sto4.both_Code_Name AS channelidcode, sto4.both_Text_Name AS channelidname
          , case when sto.swhsid=0 then 0 else sto.swhsid end as swhsid
          , sto5.both_Code_Name AS swhsidcode, sto5.both_Text_Name AS swhsidname
          , sto.locationid, wmc.whs_caname AS locationidcode, wmc.whs_caname AS locationidname
          , sto.shelflife, sto.expireday, sto.trackid, sto.ownid, sto6.cust_code AS owncode
          , sto6.cust_name AS ownname, sto.currencyid, sto7.Code AS currencyidcode, sto7.Name AS  currencyidname, sto.dept, sto8.dept_code AS deptcode
          , sto8.dept_name AS deptname, sto.scompid, sto9.comp_code AS scompcode, sto9.comp_name AS scompname
          , case when sto.tcompid=0 then 0 else sto.tcompid end as tcompid
          , sto10.comp_code AS tcompcode, sto10.comp_name AS tcompname, sto.storetime, sto11.Code AS contractidcode
          , sto11.Name AS contractidname, sto.ttype, case when sto.tid=0 then 0 else sto.tid end as tid, sto13.TypeCode AS ttypecode
          , sto13.TypeName AS ttypename, sto.tbillid, sto.tbillno, sto.worknotn, sto.storagetime
          , sto.commt, sto.createid, sto.moditime, sto.userid, sto.ts, sto.ss, sto.exporttime
FROM    dbo.History_Storage AS sto 
INNER JOIN dbo.Tb_CodeSinge AS sto2 ON sto.matid = sto2.tid AND sto2.whs_class ='M0101{Code}' 
INNER JOIN dbo.Tb_CodeSinge AS stockcode ON sto2.assemblycode = stockcode.tid 
INNER JOIN dbo.Tb_SysDict AS sto3 ON sto.MatStatus = sto3.TypeCode AND sto3.MnemonCode ='MATSTATUS' 
INNER JOIN dbo.Tb_Whs_Info AS wms ON sto.whsid = wms.tid 
INNER JOIN dbo.Tb_CodeBoth AS sto4 ON sto.channelid = sto4.tid AND sto.TType = sto4.bothtable
INNER JOIN dbo.Tb_Whs_Cargo_Allo AS wmc ON sto.locationid = wmc.tid 
INNER JOIN dbo.Tb_CodeSinge AS sto6 ON sto.ownid = sto6.tid AND sto6.whs_class ='B01{Code}' 
INNER JOIN dbo.Tb_SysDict AS sto7 ON sto.currencyid = sto7.TypeCode AND sto7.MnemonCode ='CURRENCY' 
INNER JOIN dbo.Tb_dept AS sto8 ON sto.dept = sto8.dept_id 
INNER JOIN dbo.Tb_Comp AS sto9 ON sto.scompid = sto9.comp_id 
INNER JOIN dbo.Tb_CodeBoth AS sto11 ON sto.contractid = sto11.tid 
INNER JOIN dbo.Tb_Ddl_Type AS sto13 ON sto.ttype = sto13.Tid 
LEFT OUTER JOIN dbo.Tb_CodeBoth AS sto5 ON sto.swhsid = sto5.tid AND sto.TType = sto5.bothtable
LEFT OUTER JOIN dbo.Tb_Comp AS sto10 ON sto.tcompid = sto10.comp_id   
WHERE (sto.tbilltable <> '（年初库存）') AND (1=1)  ");

            b.Append(CreateWhere(Arg_where));

            if (StorageAmt == "1")
            {
                b.Append(" AND sto.GoodsMoreStorageSw=1  ");
            }

            // Only history rows that carry an export timestamp are returned.
            b.Append(" AND sto.Exporttime IS NOT NULL ");

            // Each bound compares the first ten characters of exporttime in style 20 (yyyy-mm-dd)
            // as text, so dates must be given in that form to order correctly. The start bound is
            // inserted in front of the marker and keeps it, so the end bound can still find it;
            // the end bound then replaces the marker outright. Blank values skip a bound, and null
            // values throw on Trim.
            if (arg_bgdate.Trim() != "")
            {
                b = b.Replace("AND (1=1)", "AND (convert(varchar(10),sto.exporttime,20) >= '" + arg_bgdate.Replace("'", "''") + "') AND (1=1)");
            }
            if (arg_eddate.Trim() != "")
            {
                b = b.Replace("AND (1=1)", "AND (convert(varchar(10),sto.exporttime,20) <= '" + arg_eddate.Replace("'", "''") + "')");
            }
            return BaseOp.ReturnDataTable(b.ToString());
        }

        /// <summary>
        ///构造库存显示合计DataTable
        /// </summary>
        /// <param name="Arg_where">查询条件</param>
        /// <returns>库存列表合计</returns>
        public System.Data.DataTable StorageAmtList(string Arg_where)
        {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            // Reads this organization's summary-column settings (HZ_Type1=50, HZ_Type2 = Orgid) in
            // Sortid order. Each HZ_ColCode is a select expression that is added after the three
            // fixed sums.
            System.Data.DataTable Query = BaseOp.ReturnDataTable("select * from _tb_HZ where HZ_Type1=50 and HZ_Type2=" + BaseOp.Orgid.ToString() + " order by Sortid");
            if (Query.Rows.Count > 0)
            {
                foreach (DataRow item in Query.Rows)
                {
                    b.Append(item["HZ_ColCode"].ToString());
                    b.Append(",");
                }
            }
            string arg_a = b.ToString();
            string arg_b = "";
            // For column codes X and Y, arg_a is "X,Y," and arg_b is ",X,Y". The leading comma
            // lets arg_b follow RealQty directly. With no settings rows, arg_b stays empty and
            // only the three sums are selected.
            if (arg_a != "")
            {
                arg_b = "," + arg_a.Substring(0, arg_a.Length - 1);
            }
            string StorageAmt = BaseOp.ReadIniData("BUSINESS", "StockAmt", "");

            // Selecting from the one-row derived table a and left joining the filtered rows ON 1=1
            // means the query still returns a row when nothing matches, with NULL sums. Only
            // MatStatus 'A' rows of Tb_Whs_Storage are summed.
            System.Text.StringBuilder Bill = new System.Text.StringBuilder(
              @"SELECT SUM(b.StockVol) AS StockVol,SUM(b.StockNetWeight) AS StockNetWeight,SUM(b.RealQty) AS RealQty{1} FROM (SELECT 1 AS a) a LEFT JOIN (SELECT StockVol,StockNetWeight,RealQty
        FROM Tb_Whs_Storage StoBill
INNER JOIN Tb_CodeSinge matStatus ON StoBill.MatStatus=matStatus.Tid 
INNER JOIN Tb_Whs_Info whs ON StoBill.Whsid=whs.Tid
INNER JOIN Tb_CodeBoth channel ON StoBill.Channelid=channel.Tid
INNER JOIN Tb_Whs_Cargo_Allo waitzone ON StoBill.locationid=waitzone.Tid
INNER JOIN Tb_CodeSinge owner ON StoBill.ownid=owner.Tid
INNER JOIN Tb_SysDict currency ON StoBill.currencyid=currency.TypeCode
INNER JOIN Tb_Dept dept ON StoBill.Dept=dept.Dept_id
INNER JOIN Tb_Comp scomp ON StoBill.scompid=scomp.Comp_id
INNER JOIN Tb_CodeBoth contract ON StoBill.contractid=contract.Tid
INNER JOIN Tb_MUserInfo creger ON StoBill.CreateID=creger.tid

INNER JOIN Tb_Ddl_Type TType ON StoBill.TType=TType.Tid where StoBill.TBillTable<>'（年初库存）' 
and MatStatus='A'  ");

            if (StorageAmt == "1")
            {
                Bill.Append(" AND StoBill.GoodsMoreStorageSw=1  ");
            }
            Bill.Append(CreateWhere(Arg_where));
            Bill.Append(") b on 1=1");
            string B = Bill.ToString();
            // The {1} in the template receives arg_b. Format runs over the whole text, including
            // the appended filters.
            B = string.Format(B, arg_a, arg_b);
            return BaseOp.ReturnDataTable(B);
        }

        /// <summary>
        ///　更新库存数量和重量　
        /// </summary>
        public int UpdateStageWeight(string trackid, string netweight)
        {
            // Sets stocknetweight on every storagedata row with the given trackid. Both values are
            // quoted with single quotes doubled, and a null becomes an empty string. The weight is
            // sent as a string literal for SQL Server to convert to the column type, and the
            // method returns ExcSql's result.
            System.Text.StringBuilder Bill = new System.Text.StringBuilder();
            Bill.Append("update storagedata set");
            Bill.Append(" stocknetweight='{1}'");
            Bill.Append(" where trackid='{0}'");

            return BaseOp.ExcSql(string.Format(Bill.ToString(), (trackid ?? "").Replace("'", "''"), (netweight ?? "").Replace("'", "''")));
        }

        /// <summary>
        ///　更新库存体积　
        /// </summary>
        public int UpdateStageVol(string trackid, string vol)
        {
            // Follows the same pattern as UpdateStageWeight but writes stockvol.
            System.Text.StringBuilder Bill = new System.Text.StringBuilder();
            Bill.Append("update storagedata set");
            Bill.Append(" stockvol='{1}'");
            Bill.Append(" where trackid='{0}'");

            return BaseOp.ExcSql(string.Format(Bill.ToString(), (trackid ?? "").Replace("'", "''"), (vol ?? "").Replace("'", "''")));
        }
        /// <summary>
        ///　更新库存货主　
        /// </summary>
        public int ChangeOwname(long arg_ID, string arg_Owname)
        {
            // Changes OwnID on the History_Storage row with this stotid, not on storagedata. The
            // owner value is handed to ExcStr separately for the @p0 placeholder, while the
            // numeric id is written into the text.
            System.Text.StringBuilder Bill = new System.Text.StringBuilder("");
            Bill.Append("update History_Storage set OwnID=");
            Bill.Append("@p0");
            Bill.Append(" where stotid=");
            Bill.Append(arg_ID);
            return BaseOp.ExcStr(Bill.ToString(), arg_Owname);
        }
    }
}
