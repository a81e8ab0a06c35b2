/*
 * Handles stock-move bills made of a header in Tb_Whs_StoMove_M and detail rows in
 * Tb_Whs_StoMove_D. InsertRow and RetrieveRow return a DataSet whose table 0 is the header and
 * table 1 the details, which is the shape SaveData writes back in one batch. AddOutPd fills the
 * detail table from selected rows, copying fields through SetOutPdItem. The approve column carries
 * the bill state: "N" on creation, changed by Approve, and 'I' after DelBill. UpDataWhs adjusts
 * lockreason on storage rows linked to a bill's details by trackid.
 */
using BaseClient;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Text;

namespace StoreLogic
{

    public class OparateStorageMove
    {
         /// <summary>
        /// 判断单据号是否已经存在
        /// </summary>
        public int IfExist(string Arg_billno)
        {
            // Counts header rows with this bill number, doubling quotes and treating null as
            // empty. int.Parse throws if the returned text is not an integer.
            System.Text.StringBuilder Bill = new System.Text.StringBuilder();
            Bill.Append(@"SELECT COUNT(*) FROM Tb_Whs_StoMove_M tw Where  tw.billno='");
            Bill.Append((Arg_billno ?? "").Replace("'", "''"));
            Bill.Append(@"'");
            return int.Parse(BaseOp.ReturnValu(Bill.ToString()));
        }

        /// <summary>
        /// 判断单据是否已经完成
        /// </summary>
        public string isApprove( long arg_ID)
        {
            // Returns the header's approve value as text via ReturnValu.
            System.Text.StringBuilder Bill = new System.Text.StringBuilder(@"Select [approve] from Tb_Whs_StoMove_M where whsmove_M_ID=");
            Bill.Append(arg_ID);
            return  BaseOp.ReturnValu(Bill.ToString());
           
        }

        /// <summary>
        /// 简单审核订单
        /// </summary>
        public int Approve(long arg_ID, string arg_approve)
        {
            // arg_approve is written into the SQL unquoted, so the caller must pass a complete SQL
            // literal such as "'Y'". DelBill uses 'I' and new bills start as "N".
            System.Text.StringBuilder Bill = new System.Text.StringBuilder(@"update Tb_Whs_StoMove_M set [approve]=");
            Bill.Append(arg_approve);
            Bill.Append(" where [whsmove_M_ID]=");
            Bill.Append(arg_ID);
            return BaseOp.ExcStr(Bill.ToString());

        }




        #region 单据操作（菜单右键操作）
        public System.Data.DataSet InsertRow()
        {
            long ID = 0;

            System.Text.StringBuilder Bill = new System.Text.StringBuilder();
            // The 1>1 conditions return no rows but give both tables their column schemas. Running
            // the two statements in one batch produces two tables.
            Bill.Append(@"SELECT * FROM Tb_Whs_StoMove_M tw Where 1>1 ");
            Bill.Append(" SELECT * FROM Tb_Whs_StoMove_D tw Where 1>1  ");

            System.Data.DataSet Query = BaseOp.ReturnDataSet(Bill.ToString());
            DataRow newRow = Query.Tables[0].NewRow();
            // The header key is taken from BaseOp.GetTableId before saving, so the id already
            // exists on the client for detail rows to reference.
            ID = BaseOp.GetTableId("Tb_Whs_StoMove_M");

            newRow["whsmove_M_ID"] = ID;
            newRow["approve"] = "N";
            newRow["orgid"] = BaseOp.Orgid;
            newRow["dept"] = BaseOp.Dept;
            newRow["deptid"] = BaseOp.Deptid;
            newRow["creater"] = BaseOp.Username;
            newRow["receiver"] = BaseOp.Username;
            newRow["createid"] = BaseOp.Userid;
            newRow["credate"] = BaseOp.GetServerDate();
            newRow["c15"] = "转出库存直接转换，不需要发货";
            // 缺省仓库
            if (BaseOp.whs.Rows.Count == 1)
            {
                // A default warehouse code is filled in only when the session has exactly one
                // warehouse; otherwise wh_Code stays empty.
                newRow["wh_Code"] = BaseOp.whs.Rows[0]["wh_Code"];
            }

            // Only the header row is added. The detail table is returned empty and is filled by
            // AddOutPd.
            Query.Tables[0].Rows.Add(newRow);
            return Query;
        }

        private string CreateWhere(string arg_where)
        {
            // Uses the same data-range mapping as the storage CreateWhere, but qualified with the
            // zy alias. It therefore only fits queries that alias Tb_Whs_StoMove_M as zy, as
            // RetrieveList does. No warehouse or stock-type filters are added here.
            System.Text.StringBuilder arg_Bill = new System.Text.StringBuilder();
            switch (BaseOp.Datarang)
            {
                case "自己":
                    arg_Bill.Append(" and zy.createid=" + BaseOp.Userid.ToString());
                    break;
                case "本部门":
                    arg_Bill.Append(" and zy.orgid=" + BaseOp.Orgid.ToString());
                    break;
                case "下属部门":
                    arg_Bill.Append(" and zy.orgid=" + BaseOp.Orgid.ToString());
                    break;
                case "整个企业":
                    arg_Bill.Append(" and zy.deptid=" + BaseOp.Deptid);
                    break;
                default:
                    break;
            }
            return arg_Bill.Insert(0, arg_where).ToString();
        }

        /// <summary>
        ///构造单据浏览List
        /// </summary>
        /// <param name="Arg_where">查询条件</param>
        /// <returns>DataTable 排序后的数据集</returns>
        public System.Data.DataTable RetrieveList( string Arg_where)
        {
            System.Text.StringBuilder Bill = new System.Text.StringBuilder();
            // Inner joins on department, creator and organization hide bills whose codes are
            // missing there. The receiver's department and user are left joins, so those columns
            // can be NULL.
            Bill.Append( @"SELECT zy.whsmove_M_ID, zy.billno, zy.credate, zy.Remark, zy.c9, zy.c10, zy.c1, zy.c2, zy.c3, zy.c4, zy.c5, zy.c6,  zy.c7, zy.c8, 
                zy.approve, org.comp_name orgname, zy.orgid, dept.dept_name,  
                dept.dept_id, zy.createid, zy.creater, zy.createtime, zy.modifyid, zy.modifier, 
                zy.modifytime, userinfo.u_name,  dept2.dept_name as dept_name2, dept2.dept_id as dept_id2,userinfo2.u_name as u_name2, zy.modifyid as modifyid2,
                receiver,zy.deadline ,zy.dept ,zy.deptid ,zy.wh_code  FROM  dbo.Tb_Whs_StoMove_M as zy
LEFT OUTER JOIN tb_dept AS dept2 ON zy.dept = dept2.dept_id 
LEFT OUTER JOIN Tb_Muserinfo AS userinfo2 ON zy.receiver = userinfo2.u_code 
INNER JOIN tb_dept AS dept ON zy.dept = dept.dept_id 
INNER JOIN Tb_Muserinfo AS userinfo ON zy.creater = userinfo.u_code INNER JOIN tb_Comp AS org ON zy.orgid = org.comp_id where 1=1 "
                );

             Bill.Append(CreateWhere(Arg_where));
             // Lists the newest bills first, by header id.
             Bill.Append(" order by zy.whsmove_M_ID desc");
            return BaseOp.ReturnDataTable(Bill.ToString());
        }

        public System.Data.DataSet RetrieveRow(long Arg_whsmove_MID)
        {

            System.Text.StringBuilder Bill = new System.Text.StringBuilder();

            // The header statement and the detail statement below run as one batch, giving table 0
            // and table 1 in the returned DataSet. The receiver column here is the user name from
            // the left join, so it is NULL when no user has that code.
            Bill.Append(@"SELECT mo.whsmove_M_ID, mo.billno, mo.credate, mo.Remark, mo.c9, 
                        mo.c10, mo.c1, mo.c2, mo.c3, mo.c4, mo.c5, mo.c6, mo.c7, mo.c8, mo.approve, 
                      comp.comp_name orgname, mo.orgid, dept.dept_name, dept.dept_id, mo.createid, mo.creater, 
                      mo.createtime, mo.modifyid, mo.modifier, mo.modifytime ,dept2.dept_name as dept_name2,dept2.dept_id as dept_id2,userinfo2.u_name as receiver ,
                          mo.c11, mo.c12, mo.c13, mo.c14, mo.c15, mo.c16, mo.c17, mo.c18, mo.c19, mo.c20,mo.dept ,mo.deptid ,mo.wh_code 
                      FROM  Tb_Whs_StoMove_M as mo
LEFT OUTER JOIN tb_dept AS dept2 ON mo.dept = dept2.dept_id 
LEFT OUTER JOIN Tb_Muserinfo AS userinfo2 ON mo.receiver = userinfo2.u_code  
INNER JOIN tb_dept AS dept ON mo.dept = dept.dept_id 
INNER JOIN Tb_Muserinfo AS userinfo ON mo.creater = userinfo.u_code 
INNER JOIN tb_Comp AS comp ON mo.orgid = comp.comp_id "
       + @" where whsmove_M_ID=" + Arg_whsmove_MID);

            Bill.Append(@"SELECT  trackid,d.whsmove_D_ID, d.whsmove_M_ID, d.tid, d.mattype, d.channel, d.ctype, d.cid, d.stockid, d.barcodeid, 
                    d.workno, d.guigecode, d.batchid, d.bakbatchid, d.batchdate, d.matstatus, d.locationid, d.stootype, 
                    d.unitid, d.wunitid, d.salevol, d.netweight, d.grossweight, d.volume, d.allnum,d.trialnum, d.usnum, d.unusenum, 
                    d.shelflife, d.expireday,d.readyenddate,d.billqty,d.txnummin,d.txnummax,
                    d.owner, d.dept, d.createid, d.createtime, d.modifyid, 
                    d.modifytime, d.currencyid, d.contractid, d.scompid, d.tdept, d.dstoid,d.dest_pcid, 
                    d.tcompid, d.createdate,d.stockvol , d.usestockvol, d.stocknetweight, d.packid, d.pcount, d.usestocknetweight, 
                    d.realqty, d.stockandtray, d.usestockandtray, d.wh_code,d.client,d.fromSite,d.gesture
                    FROM dbo.Tb_Whs_StoMove_D AS d 
                    INNER JOIN  Tb_Whs_StoMove_M as m ON d.whsmove_M_ID = m.whsmove_M_ID
WHERE        (d.whsmove_M_ID = ");
            Bill.Append(Arg_whsmove_MID);
            Bill.Append(")");
            return BaseOp.ReturnDataSet(Bill.ToString());
        }



        /// <summary>
        /// 作废订单
        /// </summary>
        public int DelBill( long arg_whsmove_Mid)
        {
            int rValue=0;
            System.Text.StringBuilder Bill = new System.Text.StringBuilder();
            // In one batch the header is marked 'I' and its details are detached by setting their
            // header id to 0. The detail rows stay in the table but no longer load with the bill.
            Bill.Append(@"update  Tb_Whs_StoMove_M set approve='I' WHERE whsmove_M_ID =");
            Bill.Append(arg_whsmove_Mid);
            Bill.Append("  update Tb_Whs_StoMove_D set whsmove_M_ID=0 where whsmove_M_ID =");
            Bill.Append(arg_whsmove_Mid);
            rValue = BaseOp.ExcSql(Bill.ToString());
            return rValue;
        }
        #endregion

        #region   保存单据
        /// <summary>
        /// 保存添加订单
        /// </summary>
        /// <param name="Arg_Set">数据集</param>
        public int SaveData(System.Data.DataSet Arg_Set)
        {
            System.Text.StringBuilder arg_Bill = new System.Text.StringBuilder();

            int arg_return = 0;
            //保存表头数据
            arg_Bill.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "Tb_Whs_StoMove_M", "whsmove_M_ID"));
            // Header statements come first, followed by detail statements keyed by whsmove_D_ID.
            // All of them are sent in a single ExcSql call.
            arg_Bill.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "Tb_Whs_StoMove_D", "whsmove_D_ID"));
            if (arg_Bill.Length > 0)
            {
                try
                {
                    arg_return = BaseOp.ExcSql(arg_Bill.ToString());
                    // Changes are accepted only when rows were affected, so a save that affects
                    // nothing keeps the rows marked as pending. An exception returns -1. A result
                    // of 0 means no SQL was generated or no rows were affected.
                    if (arg_return > 0)
                    {
                        Arg_Set.AcceptChanges();
                        BaseOp.OpenSaved();
                    }
                }
                catch (Exception)
                {
                    arg_return = -1;
                }
            }
            return arg_return;
        }
        #endregion

        #region   下架


        public void SetOutPdItem(System.Data.DataRow Arg_FromRow, System.Data.DataRow Arg_ToRow)
        {
            // Copies item fields from a source row into a detail row; the source must contain
            // every named column, including storagetime and client, or the indexer throws.
            // stootype is always set to "A", and createdate takes the source's storagetime.
            Arg_ToRow["tid"] = Arg_FromRow["tid"];
            Arg_ToRow["mattype"] = Arg_FromRow["mattype"];
            Arg_ToRow["channel"] = Arg_FromRow["channel"];
            Arg_ToRow["ctype"] = Arg_FromRow["ctype"];
            Arg_ToRow["cid"] = Arg_FromRow["cid"];
            Arg_ToRow["stootype"] = "A";
            Arg_ToRow["unitid"] = Arg_FromRow["unitid"];
            Arg_ToRow["createdate"] = Arg_FromRow["storagetime"];
            Arg_ToRow["wunitid"] = Arg_FromRow["wunitid"];
            Arg_ToRow["salevol"] = Arg_FromRow["salevol"];
            Arg_ToRow["netweight"] = Arg_FromRow["netweight"];
            Arg_ToRow["client"] = Arg_FromRow["client"];
        }

        /// <summary>
        /// 生成预约单
        /// </summary>
        public int AddOutPd(string  arg_whsmove_Mid,System.Data.DataTable  Arg_Table,System.Data.DataRow[] Arg_SelectRow)
        {
            int BReturn = 0;

            System.Data.DataRow newRow = null;
            System.Data.DataRow[] PlanRows = null;
            long DetailID = 0;

            foreach (System.Data.DataRow item in Arg_SelectRow)
            {
                // A selected row whose tid already appears in the detail table is skipped, so
                // selecting the same item twice adds only one row. The filter writes the tid value
                // unquoted, so tid is expected to be numeric.
                PlanRows = Arg_Table.Select("tid=" + item["tid"].ToString());

                if (PlanRows.Length == 0)
                {
                    // Each added row gets a new detail id from GetTableId and is linked to the
                    // given header id.
                    DetailID = BaseOp.GetTableId("Tb_Whs_StoMove_D");
                    newRow = Arg_Table.NewRow();
                    newRow["whsmove_M_ID"] = arg_whsmove_Mid;
                    newRow["whsmove_D_ID"] = DetailID;

                    SetOutPdItem(item, newRow);

                    Arg_Table.Rows.Add(newRow);
                }

            }
            // Returns 0. The rows are added to Arg_Table in memory and reach the database only
            // through SaveData.
            return BReturn;
        }
        /// <summary>
        /// 查询任务单
        /// </summary>
        /// <param name="arg_where">查询的条件</param>
        /// <returns>表数据集</returns>
        public System.Data.DataTable SelectPdList(string arg_where)
        {

           // View_OutPlan columns are aliased to the names used by detail rows (batch as batchid,
           // produced_date as batchdate, plan_totalpack as packqty), with constants trantype 0 and
           // isflage 'N'. arg_where follows WHERE directly, so it must be a complete, non-empty
           // condition.
           string SWhere= @"select tid, entyid, billno, comp, billstate, rectype, creater, createdate, workno, warename, orderno, stockcode, stockname,  
                        barcode, speccode, pack_tid, packcode, packname, batch as batchid, batbak,   
                           produced_date as batchdate, matstatus, unitid, unitname, plan_totalpack as packqty, WHID, Wh_Code, Whs_Name, Whs_Type, owner, owncode, ownname, dept, dept_name, 
                         0 as trantype,bagep5 as bagep7,'N' as isflage,peiba as itemcode from View_OutPlan where " + arg_where + " ";

            return BaseOp.ReturnDataTable(SWhere);

        }

        #endregion

        #region    出库相关
        /// <summary>
        /// 查询转储信息
        /// </summary>
        /// <param name="arg_StoreID"></param>
        /// <returns></returns>
        public System.Data.DataSet BillPrint(long arg_StoreID)
        {
            // Returns only the bill's header row, as a DataSet.
            return BaseOp.ReturnDataSet("select * from tb_Whs_StoMove_M where whsmove_M_ID=" + arg_StoreID.ToString());
        }


        /// <summary>
        /// 更新库位
        /// </summary>
        public int UpDataWhs(long arg_whsmove_Mid)
        {
            // For each storage row whose trackid appears in this bill's details, lockreason
            // becomes 1 when it is NULL or empty and otherwise doubles, for example 1 to 2 and 2
            // to 4. The bill id fills both {0} placeholders.
            string a = @"update Storagedata set lockreason=case when(isnull(Storagedata.LockReasoN,'')='') then 1 when  tb.whsmove_M_ID={0} then Storagedata.LockReasoN*2 else   Storagedata.LockReasoN  end  from   Storagedata
INNER JOIN Tb_Whs_StoMove_D S ON  Storagedata.trackid=S.trackid AND S.whsmove_M_ID= {0}
INNER JOIN tb_Whs_StoMove_M tb ON S.whsmove_M_ID=tb.whsmove_M_ID    ";

            a = string.Format(a, arg_whsmove_Mid);
            return BaseOp.ExcSql(a);
        }

        #endregion
    }
}
