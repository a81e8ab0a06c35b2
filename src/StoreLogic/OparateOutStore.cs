/*
 * Serves as the data layer for store documents: a header row in STORE, detail lines in STOREDETAIL
 * and fee rows in FEE_D, plus pallet and stockage tables for the split and deposit variants. Most
 * methods build SQL text and pass it to BaseOp, whose static session values (org, user,
 * department, data range, warehouse list) shape nearly every query and every new row. A document
 * moves as a DataSet with a fixed table order: AddRow, AddSplitRow or AddWhsDayhFee create it,
 * RetrieveRow or RetrieveSplitRow load it, and SaveData, SaveSplitData or SaveWhsDayhFee write it
 * back by table index. List methods share CreateWhere for permission filters, and successful saves
 * of detail lines refresh stock through CallCommonService.UpdateStorage.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using BaseClient;

namespace StoreLogic
{
    /// <summary>
    /// Holds no fields of its own; all state comes from the static BaseOp, GetBaseData and
    /// GlobalSet members and from the DataSets passed in, so any instance behaves like any other.
    /// </summary>
    public class OparateOutStore
    {
        #region 新建单据
        /// <summary>
        /// 是否存在提单号
        /// </summary>
        /// <param name="Arg_billno"></param>
        /// <returns></returns>
        public int IsExistbillno(string Arg_billno)
        {
            // Counts non-null STORE_B values plus non-null STORE_ID values in the current org
            // whose REMARK equals the number, so one matching row with both columns set yields 2;
            // callers should test the result for greater than zero rather than for 1. Single
            // quotes are doubled so a value like O'B stays inside the SQL literal, and a null
            // argument is searched as an empty string.
            StringBuilder mysql = new StringBuilder(@"select COUNT(STORE_B) + COUNT(STORE_ID) from store where REMARK='" + (Arg_billno ?? "").Replace("'", "''") + "' AND ORG_ID=" + BaseOp.Orgid);
            // A COUNT query returns a row even when nothing matches, so the text parses to 0 in
            // that case; Int32.Parse throws if ReturnValu hands back anything that is not an
            // integer.
            return (Int32.Parse(BaseOp.ReturnValu(mysql.ToString())));
        }

        /// <summary>
        /// 是否存在封条编号
        /// </summary>
        /// <param name="Arg_sealno"></param>
        /// <returns></returns>
        public int IsExistsealno(string Arg_sealno)
        {
            // Same counting rule as IsExistbillno, applied to IN_SEALNO within the current org; a
            // result above zero means the seal number is already used.
            StringBuilder mysql = new StringBuilder(@"select COUNT(STORE_B) + COUNT(STORE_ID) from store where IN_SEALNO='" + (Arg_sealno ?? "").Replace("'", "''") + "' AND ORG_ID=" + BaseOp.Orgid);
            return (Int32.Parse(BaseOp.ReturnValu(mysql.ToString())));
        }

        /// <summary>
        /// 是否存在运单号。
        /// </summary>
        /// <param name="Arg_orderno"></param>
        /// <returns></returns>
        public int IsExistCarriageno(string Arg_orderno)
        {
            // Same counting rule, applied to ORDER_NO within the current org.
            StringBuilder mysql = new StringBuilder(@"select COUNT(STORE_B) + COUNT(STORE_ID) from store where ORDER_NO='" + (Arg_orderno ?? "").Replace("'", "''") + "' AND ORG_ID=" + BaseOp.Orgid);
            return (Int32.Parse(BaseOp.ReturnValu(mysql.ToString())));
        }

        /// <summary>
        /// 是否存在入仓编号
        /// </summary>
        /// <param name="Arg_instoreno"></param>
        /// <returns></returns>
        public int IsExistinstoreno(string Arg_instoreno)
        {
            // Same counting rule, applied to IN_STORE_NO within the current org.
            StringBuilder mysql = new StringBuilder(@"select COUNT(STORE_B) + COUNT(STORE_ID) from store where IN_STORE_NO='" + (Arg_instoreno ?? "").Replace("'", "''") + "' AND ORG_ID=" + BaseOp.Orgid);
            return (Int32.Parse(BaseOp.ReturnValu(mysql.ToString())));
        }
        /// <summary>
        ///判断明细是否存在
        /// </summary>
        /// <param name="arg_storeid"></param>
        /// <returns></returns>
        public int IsExistStoredetail(Int64 arg_storeid)
        {
            // Counts detail lines by store_id with no org filter, since the id alone identifies
            // the header; 0 means the document has no lines yet.
            StringBuilder mysql = new StringBuilder("select count(*) from storedetail  where store_id=" + arg_storeid.ToString());
            return (Int32.Parse(BaseOp.ReturnValu(mysql.ToString())));
        }
        /// <summary>
        /// 判断单据是否已审核
        /// </summary>
        /// <param name="arg_ID"></param>
        /// <returns></returns>
        public string isApprove(Int64 arg_ID)
        {
            String mysql = "";
            // Returns the APPROVE column as text. AddRow seeds it with "1", AffirmList lists rows
            // whose approve is 0 (NVL treats null as 0) and InformList lists rows whose approve is
            // not 0, so this value decides which list a document appears in.
            mysql = "select approve from store where store_id=" + arg_ID;
            return BaseOp.ReturnValu(mysql);
        }
        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="arg_ID"></param>
        /// <returns></returns>
        public int Approve(Int64 arg_ID, string arg_approve)
        {
            // The approver defaults to the logged-in user; passing an empty approve value also
            // blanks PRV_ID, while PRV_TIME is still stamped with the database time.
            String v_prv_name = BaseOp.Username;
            if (arg_approve == "")
            {
                v_prv_name = "";
            }
            String mysql = "";
            // The approve value has its quotes doubled before being embedded; the return value is
            // whatever BaseOp.ExcStr reports for the update.
            mysql = "update store set approve='" + (arg_approve ?? "").Replace("'", "''") + "',prv_time=sysdate,prv_id='" + v_prv_name + "' where store_id=" + arg_ID;
            return BaseOp.ExcStr(mysql);
        }

        /// <summary>
        /// Counts detail lines of the store whose PRE_TYPE is '1'; a result above zero means at
        /// least one such line exists.
        /// </summary>
        public int isAffirm(Int64 arg_ID)
        {
            String mysql = "";
            mysql = "select count(*) from storedetail where pre_type='1' and store_id=" + arg_ID;
            return (Int32.Parse(BaseOp.ReturnValu(mysql)));
        }
        /// <summary>
        /// Defines the in-memory header schema on the caller's table; AddRow, AddHead and SaveData
        /// address columns by these names. Calling it twice on the same table throws, because
        /// DataColumnCollection.Add rejects a duplicate column name.
        /// </summary>
        public void IniStore(DataTable arg_table)
        {
            arg_table.Columns.Add("ORG_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_CODE", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_NAME", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_DEPT", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_DEPTID", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_USERID", Type.GetType("System.String"));
            // DateTime columns reject text that cannot be parsed as a date, which matters where
            // string values such as BEG_STORE_DATE are assigned later.
            arg_table.Columns.Add("CREATE_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("APPROVE", Type.GetType("System.String"));
            arg_table.Columns.Add("PRV_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("PRV_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("DEL_FLAG", Type.GetType("System.String"));
            arg_table.Columns.Add("DEL_TIME", Type.GetType("System.DateTime"));
            // STORE_ID is Int64 and is the key that SaveData passes to ReturnSaveSql for the store
            // table.
            arg_table.Columns.Add("STORE_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("STORE_B", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_ADDRESS", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_NAME", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("YS_ORDER_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("IN_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("LINK_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("CS", Type.GetType("System.String"));
            arg_table.Columns.Add("CS_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("CS_CONTACT", Type.GetType("System.String"));
            arg_table.Columns.Add("CS_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("CS_TEL", Type.GetType("System.String"));
            arg_table.Columns.Add("CS_ADDRESS", Type.GetType("System.String"));
            arg_table.Columns.Add("SHIP", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_DESTINATION", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_WAY", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_WAYNO", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_FLY_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_VESSEL", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_VOYAGE", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_TRAIN_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_TRAIN_CARRIAGE", Type.GetType("System.String"));
            arg_table.Columns.Add("LIGHTER_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("ARRIVAL_SHIPNO", Type.GetType("System.String"));
            arg_table.Columns.Add("LIGHTER_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ORDER_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("IN_STORE_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("HS_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("HS_DANJIA", Type.GetType("System.String"));
            arg_table.Columns.Add("FLY_WAY", Type.GetType("System.String"));
            arg_table.Columns.Add("CARRIAGE_MODE", Type.GetType("System.String"));
            arg_table.Columns.Add("SHIP_AGENT", Type.GetType("System.String"));
            arg_table.Columns.Add("IN_SEALNO", Type.GetType("System.String"));
            arg_table.Columns.Add("IN_PLACE", Type.GetType("System.String"));
            arg_table.Columns.Add("EI_PLACE", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CS", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CS_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CS_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CS_CONTACT", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CS_ADDRESS", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CS_TEL", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_CLASS", Type.GetType("System.String"));
            arg_table.Columns.Add("TRANS_ATTRIBUTE", Type.GetType("System.String"));
            arg_table.Columns.Add("BONDED", Type.GetType("System.String"));
            arg_table.Columns.Add("INCOME", Type.GetType("System.String"));
            arg_table.Columns.Add("IS_PRODUCE", Type.GetType("System.String"));
            // Quantity, weight, volume and dimension columns are Decimal, so assigned strings like
            // "1.5000" are converted on assignment and non-numeric text throws.
            arg_table.Columns.Add("SH_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("SH_NET_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("SH_GROSS_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("SH_VOLUME", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("SH_LONG", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("SH_WIDTH", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("SH_HIGH", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("BEG_STORE_DATE", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("TRUCK_NUMBER", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_TRAIN_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_TRAIN_CARRIAGE", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_INVOICE", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_INVOICE_EXPLAIN", Type.GetType("System.String"));
            arg_table.Columns.Add("SH_INVOICE_DESCP", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOM", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOM_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOM_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOM_ADDRESS", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOM_CONTACT", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOM_TEL", Type.GetType("System.String"));
            arg_table.Columns.Add("VERIFY_STORE_DATE", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("VERIFY_ORDER_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("VERIFY_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("ACTUAL_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("ABNORMAL_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("END_STORE_DATE", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("VERIFY_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("VERIFY_REQUEST", Type.GetType("System.String"));
            arg_table.Columns.Add("VERIFY_USER", Type.GetType("System.String"));
            arg_table.Columns.Add("VERIFY_USER_TEL", Type.GetType("System.String"));
            arg_table.Columns.Add("VERIFY_DATE", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("REMARK", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK1", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK2", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK3", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK4", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK5", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK6", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK7", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK8", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK9", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK10", Type.GetType("System.String"));
            arg_table.Columns.Add("COMPLETE", Type.GetType("System.String"));
            arg_table.Columns.Add("IN_VOLUME", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_WEIGHTC", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("ORDER_TYPE", Type.GetType("System.String"));
            arg_table.Columns.Add("ORDER_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("CO_CUSTOMID", Type.GetType("System.String"));
            arg_table.Columns.Add("IS_CHARGE", Type.GetType("System.String"));
            arg_table.Columns.Add("MODIFY_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("ARRIVAL_PORT", Type.GetType("System.String"));
            arg_table.Columns.Add("ORIGIN_COUNTRY", Type.GetType("System.String"));
            arg_table.Columns.Add("WORK_REQ", Type.GetType("System.String"));
            arg_table.Columns.Add("PAY_BILL", Type.GetType("System.String"));
            arg_table.Columns.Add("BOX_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("SHARE", Type.GetType("System.String"));
            arg_table.Columns.Add("CONTRACT_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("GOVERN_PERMIT", Type.GetType("System.String"));
            arg_table.Columns.Add("VOYAGE_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("KP", Type.GetType("System.String"));
            arg_table.Columns.Add("FILE_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("REPORT_TYPE_HEADER", Type.GetType("System.String"));
            arg_table.Columns.Add("TASK_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("MODIFY_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("MODIFY_NAME", Type.GetType("System.String"));
            //导出报关
            arg_table.Columns.Add("CUST_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("CZ_ADDRESS", Type.GetType("System.String"));
            arg_table.Columns.Add("CZ_CONTACT", Type.GetType("System.String"));
            arg_table.Columns.Add("CZ_ISGZ", Type.GetType("System.String"));
            arg_table.Columns.Add("XSRBH", Type.GetType("System.String"));
            arg_table.Columns.Add("XSRSH", Type.GetType("System.String"));
            arg_table.Columns.Add("XSRMC", Type.GetType("System.String"));
            //车号
            arg_table.Columns.Add("TRAILER_NO", Type.GetType("System.String"));
            //提单号
            arg_table.Columns.Add("BL_GRP", Type.GetType("System.String"));
            //是否担保放行
            arg_table.Columns.Add("GUARANTEE", Type.GetType("System.String"));
        }

        /// <summary>
        /// Defines the detail-line schema; PRE_ID is the key SaveData uses for storedetail, and
        /// STORE_ID links each line to its header row.
        /// </summary>
        public void IniStoredetail(DataTable arg_table)
        {
            arg_table.Columns.Add("STORE_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ORDER_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("ORDERS_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("PRE_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("PAY_RULE_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("YS_GOODSNO", Type.GetType("System.String"));
            arg_table.Columns.Add("GOODSNO", Type.GetType("System.String"));
            arg_table.Columns.Add("CARGO_DESCRIPTION", Type.GetType("System.String"));
            arg_table.Columns.Add("CUR_CODE", Type.GetType("System.String"));
            arg_table.Columns.Add("PACK_KIND", Type.GetType("System.String"));
            arg_table.Columns.Add("IN_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_NET_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_GROSS_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_VOLUME", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_LONG", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_WIDTH", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_HIGH", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_UNIT_RATE", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_VOLUME_RATE", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("IN_UNIT_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("VERIFY_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("ACTUAL_QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("VERIFY_NET_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("VERIFY_GROSS_WEIGHT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("VERIFY_VOLUME", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("WHS_PLACE", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_PLACE_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("WHS_LAYER", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_LAYER_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("WHS_ROOM", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_ROOM_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("WHS_CELL", Type.GetType("System.String"));
            arg_table.Columns.Add("WHS_CELL_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("ITEM_SEQNO", Type.GetType("System.Int64"));
            arg_table.Columns.Add("GOODS_CATEGORY", Type.GetType("System.Int64"));
            arg_table.Columns.Add("COM_REMARK", Type.GetType("System.String"));
            arg_table.Columns.Add("MARK_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("LOT_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("WORK_REQ", Type.GetType("System.String"));
            arg_table.Columns.Add("P_BOX", Type.GetType("System.String"));
            arg_table.Columns.Add("UNIT", Type.GetType("System.String"));
            arg_table.Columns.Add("PRODUCT_RECORD", Type.GetType("System.String"));
            // Unlike the header schema, MODIFY_TIME is a String here, so SetItem can copy the
            // source value across without date conversion.
            arg_table.Columns.Add("MODIFY_TIME", Type.GetType("System.String"));
            arg_table.Columns.Add("ISCREATEQR", Type.GetType("System.String"));
            arg_table.Columns.Add("ISPRINTLABLE", Type.GetType("System.String"));
            arg_table.Columns.Add("CM_CODE", Type.GetType("System.String"));
            arg_table.Columns.Add("INVOICENOS", Type.GetType("System.String"));
            arg_table.Columns.Add("JY_REQ", Type.GetType("System.String"));
            arg_table.Columns.Add("TRACK_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("GOODSNO_DESCP", Type.GetType("System.String"));
            arg_table.Columns.Add("JY_REQ_DESCP", Type.GetType("System.String"));
            // UNBINDQTY and the other columns from TRACK_ID onward are filled by SetItem when a
            // stock row is copied into a line.
            arg_table.Columns.Add("UNBINDQTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("PRO_CODE", Type.GetType("System.String"));
            arg_table.Columns.Add("SUP_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("STORAGE_CONTRACT_DETAIL_ID", Type.GetType("System.Int64"));
        }

        /// <summary>
        /// Defines the fee-row schema used for both fee tables of AddRow; PAY_RULE_ID is the key
        /// SaveData uses when writing either table to fee_d.
        /// </summary>
        public void IniFee_D(DataTable arg_table)
        {
            arg_table.Columns.Add("FeeDSheetID", Type.GetType("System.String"));
            arg_table.Columns.Add("FeeCode", Type.GetType("System.String"));
            arg_table.Columns.Add("STORE_ID", Type.GetType("System.Int64"));
            arg_table.Columns.Add("CURR", Type.GetType("System.String"));
            arg_table.Columns.Add("RATE", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("AMT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("MOU", Type.GetType("System.String"));
            arg_table.Columns.Add("OT", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("QTY", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("PAY_RULE_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("ACC_NO", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK", Type.GetType("System.String"));
            arg_table.Columns.Add("REMARK1", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_NAME", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_DEPT", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_DEPTID", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_USERID", Type.GetType("System.String"));
            arg_table.Columns.Add("CREATE_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("MODIFY_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("MODIFY_NAME", Type.GetType("System.String"));
            arg_table.Columns.Add("MODIFY_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("APPROVE", Type.GetType("System.String"));
            arg_table.Columns.Add("PRV_ID", Type.GetType("System.String"));
            arg_table.Columns.Add("PRV_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("DEL_FLAG", Type.GetType("System.String"));
            arg_table.Columns.Add("DEL_TIME", Type.GetType("System.DateTime"));
            arg_table.Columns.Add("INVOICENO", Type.GetType("System.String"));
            arg_table.Columns.Add("Class", Type.GetType("System.String"));
            arg_table.Columns.Add("ORG_ID", Type.GetType("System.String"));
        }

        /// <summary>
        /// Builds a brand-new document as a four-table DataSet in the order header, detail, fee,
        /// storage fee. SaveData reads the tables by index 0 to 3, so this order must stay in step
        /// with it and with RetrieveRow. Only the header gets a row; the other tables start empty.
        /// </summary>
        public DataSet AddRow(String arg_intype)
        {
            Int64 v_id = 0;
            DateTime v_dt;

            DataSet v_set = new DataSet();
            DataTable v_table = new DataTable();
            DataTable v_tabled = new DataTable();
            DataTable v_tablefee = new DataTable();
            DataTable v_tablestoragefee = new DataTable();

            //添加新表架构
            IniStore(v_table);
            IniStoredetail(v_tabled);
            IniFee_D(v_tablefee);
            // The storage-fee table shares the FEE_D schema because SaveData writes it to the same
            // fee_d table.
            IniFee_D(v_tablestoragefee);
            v_set.Tables.Add(v_table);
            v_set.Tables.Add(v_tabled);
            v_set.Tables.Add(v_tablefee);
            v_set.Tables.Add(v_tablestoragefee);

            //数据初始化
            DataRow v_row = v_table.NewRow();
            // The header id is reserved before saving so that detail rows created later, for
            // example by AddOutPd, can copy STORE_ID from this row.
            v_id = BaseOp.GetTableId("store");
            v_dt = BaseOp.GetServerDateTime();
            v_row["STORE_ID"] = v_id;
            v_row["WHS_TYPE"] = "Z";
            v_row["CREATE_TIME"] = v_dt;
            v_row["CREATE_ID"] = BaseOp.Username;
            v_row["CREATE_DEPT"] = BaseOp.Dept;
            v_row["CREATE_DEPTID"] = BaseOp.Deptid;
            v_row["CREATE_USERID"] = BaseOp.Userid;
            v_row["ORG_ID"] = BaseOp.Orgid;
            // A string is stored in a DateTime column and converted on assignment, so the time
            // part is dropped; a server time of 14:30 on a given day becomes midnight of that day.
            v_row["BEG_STORE_DATE"] = v_dt.ToString("yyyy-MM-dd");
            v_row["YS_ORDER_NO"] = "";
            // New documents start with APPROVE "1"; AffirmList excludes them (it wants 0) and
            // InformList includes them.
            v_row["APPROVE"] = "1";
            v_row["IN_TYPE"] = arg_intype;
            v_row["WHS_NAME"] = "LT点库";
            v_row["CS"] = "";
            v_row["DEL_FLAG"] = "0";
            v_row["ORDER_NO"] = "";
            v_row["HS_NO"] = "";
            // HS_DANJIA is a String column, so the text "0" is kept as is.
            v_row["HS_DANJIA"] = "0";
            // The warehouse code is only defaulted when the user has exactly one warehouse in
            // BaseOp.whs; with none or several it stays DBNull for the user to choose.
            if (BaseOp.whs.Rows.Count == 1)
            {
                v_row["WHS_CODE"] = BaseOp.whs.Rows[0]["WHS_CODE"];
            }
            v_table.Rows.Add(v_row);

            return v_set;
        }

        /// <summary>
        /// 新建单据表头
        /// </summary>
        /// <param name="arg_table"></param>
        /// <returns></returns>
        public DataRow AddHead(DataTable arg_table)
        {
            Int64 v_id = 0;
            DateTime v_dt;

            DataRow v_row = arg_table.NewRow();
            v_id = BaseOp.GetTableId("store");
            v_dt = BaseOp.GetServerDateTime();
            v_row["STORE_ID"] = v_id;
            v_row["WHS_TYPE"] = "Z";
            v_row["CREATE_TIME"] = v_dt;
            v_row["CREATE_ID"] = BaseOp.Username;
            v_row["CREATE_DEPT"] = BaseOp.Dept;
            v_row["CREATE_DEPTID"] = BaseOp.Deptid;
            v_row["CREATE_USERID"] = BaseOp.Userid;
            v_row["ORG_ID"] = BaseOp.Orgid;
            v_row["BEG_STORE_DATE"] = v_dt.ToString("yyyy-MM-dd");
            v_row["YS_ORDER_NO"] = "";
            v_row["APPROVE"] = "1";
            v_row["IN_TYPE"] = "6";
            v_row["WHS_NAME"] = "LT点库";
            v_row["CS"] = "";
            v_row["DEL_FLAG"] = "0";
            v_row["ORDER_NO"] = "";
            v_row["HS_NO"] = "";
            if (BaseOp.whs.Rows.Count == 1)
            {
                v_row["WHS_CODE"] = BaseOp.whs.Rows[0]["WHS_CODE"];
            }

            // The row is added before returning, so the caller receives a row already in Added
            // state inside arg_table.
            arg_table.Rows.Add(v_row);

            return v_row;
        }

        #endregion

        #region 检索

        /// <summary>
        /// 创建权限
        /// </summary>
        /// <param name="arg_where"></param>
        /// <returns></returns>
        private string CreateWhere(string arg_where)
        {
            // Appends row-level permission filters to the caller's conditions. BaseOp.Datarang "0"
            // limits to the user's own documents, "1" and "2" to the org, "3" to the department;
            // any other value adds no creator filter. Example: arg_where " AND STORE.CS='A'",
            // Datarang "3", Deptid 5 and no assignment tables gives " AND STORE.CS='A' AND
            // STORE.CREATE_DEPTID=5". Every appended piece starts with AND, so the result must
            // follow an existing WHERE clause.
            StringBuilder v_where = new StringBuilder("");
            switch (BaseOp.Datarang)
            {
                case "0":
                    v_where.Append(" AND STORE.CREATE_USERID=" + BaseOp.Userid.ToString());
                    break;
                case "1":
                    v_where.Append(" AND STORE.ORG_ID=" + BaseOp.Orgid.ToString());
                    break;
                case "2":
                    v_where.Append(" AND STORE.ORG_ID=" + BaseOp.Orgid.ToString());
                    break;
                case "3":
                    v_where.Append(" AND STORE.CREATE_DEPTID=" + BaseOp.Deptid.ToString());
                    break;
            }

            // An empty assignment table means no customer restriction; once the user has at least
            // one assigned customer, only documents for an assigned CS_ID pass.
            if (GetBaseData.UserCs.Rows.Count > 0)
            {
                v_where.Append(" AND exists (SELECT * FROM SYS_USER_CS WHERE DEL_FLAG = '0' AND SYS_USER_CS.ORG_ID = STORE.ORG_ID AND SYS_USER_CS.CS_ID = STORE.CS_ID AND SYS_USER_CS.USER_ID = " + BaseOp.Userid + ")");
            }
            // Same rule for warehouses: assignments present restrict documents to the user's
            // assigned WHS_CODE values.
            if(GetBaseData.UserWhs.Rows.Count > 0)
            {
                v_where.Append(" AND exists (SELECT * FROM SYS_USER_WHS WHERE DEL_FLAG = '0' AND SYS_USER_WHS.ORG_ID = STORE.ORG_ID AND SYS_USER_WHS.WHS_CODE = STORE.WHS_CODE AND SYS_USER_WHS.USER_ID = " + BaseOp.Userid + ")");
            }
            if (GetBaseData.UserStoretype.Rows.Count > 0)
            {
                // Store-type assignments are matched on the document's WHS_TYPE, with null treated
                // as 'Z' to agree with the default that AddRow writes.
                v_where.Append(" AND EXISTS (SELECT * FROM SYS_USER_STORETYPE WHERE" +
                    " DEL_FLAG = '0' AND USER_ID =" + BaseOp.Userid.ToString() +
                    " AND SYS_USER_STORETYPE.ORG_ID = STORE.ORG_ID" +
                    " AND SYS_USER_STORETYPE.WHS_TYPE = NVL(STORE.WHS_TYPE,'Z')" +
                    " AND SYS_USER_STORETYPE.STORE_TYPE = NVL(STORE.WHS_CODE,''))");
            }
            // The caller's conditions are inserted in front of the permission ones; since every
            // piece is joined by AND, the order does not change which rows match.
            return v_where.Insert(0, arg_where).ToString();
        }

        /// <summary>
        /// 待通知
        /// </summary>
        /// <param name="Arg_where"></param>
        /// <returns></returns>
        public DataTable InformList(string Arg_where)
        {
            // Lists documents waiting for notification: not soft-deleted (DEL_FLAG '1'), COMPLETE
            // not '3', type Z and approve not 0. The STORE_B test uses NVL(store_b, 'LT' ||
            // WHS_CODE), so a null STORE_B is compared as 'LT' plus the warehouse code and
            // excluded only when that code is also null. The two LEFT JOINs attach commodity names
            // and categories from DELIVERYSHEET; each distinct name or category joins as its own
            // row, so a document with two names and two categories appears up to four times.
            StringBuilder v_sql = new StringBuilder(@"
                                       select STORE.STORE_ID, STORE.WHS_CODE as 仓库代码, STORE.STORE_B as 仓库单号, STORE.IN_TYPE, STORE.LINK_NO as 客户单号, STORE.CS as 货主,
                                              STORE.WHS_ADDRESS as 预计进仓库房, STORE.ORDER_NO as 运单号, STORE.BEG_STORE_DATE as 开始进仓日期,
                                              GetCheckSum('CS_HEAD','950D64B55CFC421B8D3D3B0184A704EEAACF6B537FE64051B1FCB4041565C6CB69A873520E484284B105F6269E9DC45D',STORE.CS_NO) as 货主编码,
                                              STORE.IN_STORE_NO as 入仓通知号,STORE.q, STORE.p_box,STORE.complete ,store.cz_contact ,store.cz_isgz ,store.sh_cs_no ,store.burden_plase ,g_name as 商品名称
                                              ,class_name as 商品分类,store.cust_no,store.task_no,STORE.cs_type,store.sh_cs_name,store.tran_indirect,store.CS_CONTACT,STORE.CS_ADDRESS,CO_CUSTOM as CHECK_NAME,STORE.CO_CUSTOMID as CHECK_NO,
	                        store.bl_grp,store.xsrmc,STORE.xsrbh,STORE.xsrsh,STORE.mark_no,STORE.trailer_no,store.guarantee
                                         from STORE
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as g_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CM.C_NAME as C_NAME1 FROM DELIVERYSHEET STD , R_COMMODITY_CM CM WHERE STD.ORG_ID = CM.ORG_ID AND STD.CM_CODE = CM.CM_CODE AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CM.DEL_FLAG,'0') = '0' AND CM.CM_CODE IS NOT NULL AND STD.MASTER_ID IS NULL GROUP BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME,STORE_DETAIL_ID,CM.C_NAME) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIST ON FIST.ORG_ID = STORE.ORG_ID AND FIST.STORE_ID = STORE.STORE_ID
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as class_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CG.NAME as C_NAME1 FROM DELIVERYSHEET STD , r_commodity_info CI LEFT JOIN P_COMMODITY_CATEGORY CG ON CG.PC_ID = CI.PC_ID AND CG.ORG_ID = CI.ORG_ID WHERE STD.ORG_ID = CI.ORG_ID AND STD.GOODSNO = CI.COMMODITY_NO AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CI.DEL_FLAG,'0') = '0' AND CG.PC_ID IS NOT NULL  AND STD.MASTER_ID IS NULL) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIRST ON FIRST.ORG_ID = STORE.ORG_ID AND FIRST.STORE_ID = STORE.STORE_ID

                                        where nvl(STORE.DEL_FLAG,'0')<>'1' and nvl(STORE.COMPLETE,'2')<>'3'
                                           and nvl(STORE.WHS_TYPE,'Z')='Z'
                                           and nvl(store.approve,0)<>0 and nvl(STORE.store_b,'LT' || STORE.WHS_CODE)<>'LT'
                    ");

            // Permission filters are appended after the fixed WHERE conditions, so Arg_where must
            // start with AND or be empty.
            v_sql.Append(CreateWhere(Arg_where));
            v_sql.Append(" order by STORE.BEG_STORE_DATE desc");
            return BaseOp.ReturnDataTable(v_sql.ToString());
        }

        /// <summary>
        /// 待确认 
        /// </summary>
        /// <param name="Arg_where"></param>
        /// <returns></returns>
        public DataTable AffirmList(string Arg_where)
        {
            // Lists documents waiting for confirmation: the same filters as InformList but with
            // approve equal to 0 (null counts as 0), so a document moves from here to InformList
            // once APPROVE becomes non-zero.
            StringBuilder v_sql = new StringBuilder(@"
                                       select STORE.STORE_ID, STORE.WHS_CODE as 仓库代码, STORE.STORE_B as 仓库单号, STORE.IN_TYPE, STORE.LINK_NO as 客户单号, STORE.CS as 货主,
                                              STORE.WHS_ADDRESS as 预计进仓库房, STORE.ORDER_NO as 运单号, STORE.BEG_STORE_DATE as 开始进仓日期,
                                              GetCheckSum('CS_HEAD','950D64B55CFC421B8D3D3B0184A704EEAACF6B537FE64051B1FCB4041565C6CB69A873520E484284B105F6269E9DC45D',STORE.CS_NO) as 货主编码,
                                              STORE.IN_STORE_NO as 入仓通知号,STORE.p_box,store.cz_contact ,store.cz_isgz ,store.sh_cs_no ,store.factory_no ,g_name as 商品名称,class_name as 商品分类
                                              ,store.burden_plase ,store.cust_no,store.task_no,STORE.cs_type,store.sh_cs_name,store.tran_indirect,store.CS_CONTACT,STORE.CS_ADDRESS,
	                            store.bl_grp,store.xsrmc,STORE.xsrbh,STORE.xsrsh,STORE.mark_no,store.guarantee
                                         from STORE
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as g_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CM.C_NAME as C_NAME1 FROM DELIVERYSHEET STD , R_COMMODITY_CM CM WHERE STD.ORG_ID = CM.ORG_ID AND STD.CM_CODE = CM.CM_CODE AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CM.DEL_FLAG,'0') = '0' AND CM.CM_CODE IS NOT NULL AND STD.MASTER_ID IS NULL GROUP BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME,STORE_DETAIL_ID,CM.C_NAME) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIST ON FIST.ORG_ID = STORE.ORG_ID AND FIST.STORE_ID = STORE.STORE_ID
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as class_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CG.NAME as C_NAME1 FROM DELIVERYSHEET STD , r_commodity_info CI LEFT JOIN P_COMMODITY_CATEGORY CG ON CG.PC_ID = CI.PC_ID AND CG.ORG_ID = CI.ORG_ID WHERE STD.ORG_ID = CI.ORG_ID AND STD.GOODSNO = CI.COMMODITY_NO AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CI.DEL_FLAG,'0') = '0' AND CG.PC_ID IS NOT NULL  AND STD.MASTER_ID IS NULL) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIRST ON FIRST.ORG_ID = STORE.ORG_ID AND FIRST.STORE_ID = STORE.STORE_ID

                                        where nvl(STORE.DEL_FLAG,'0')<>'1' and nvl(STORE.COMPLETE,'2')<>'3'
                                           and nvl(STORE.WHS_TYPE,'Z')='Z'
                                           and nvl(store.approve,0) = 0 and nvl(STORE.store_b,'LT' || STORE.WHS_CODE)<>'LT'
                    ");

            v_sql.Append(CreateWhere(Arg_where));
            v_sql.Append(" order by STORE.BEG_STORE_DATE desc");
            return BaseOp.ReturnDataTable(v_sql.ToString());
        }

        /// <summary>
        /// 已返单 、全部
        /// </summary>
        /// <param name="Arg_where"></param>
        /// <returns></returns>
        public DataTable ReturnList(string Arg_where)
        {
            // Lists returned documents and all others: the same base filters with no approve
            // condition, so both confirmed and unconfirmed documents appear, with IS_CHARGE added
            // as the billing status column.
            StringBuilder v_sql = new StringBuilder(@"
                                       select STORE.STORE_ID, STORE.WHS_CODE as 仓库代码, STORE.STORE_B as 仓库单号, STORE.IN_TYPE, STORE.LINK_NO as 客户单号, STORE.CS as 货主,
                                              STORE.WHS_ADDRESS as 预计进仓库房, STORE.ORDER_NO as 运单号, STORE.BEG_STORE_DATE as 开始进仓日期,STORE.IS_CHARGE as 计费状态,
                                              GetCheckSum('CS_HEAD','950D64B55CFC421B8D3D3B0184A704EEAACF6B537FE64051B1FCB4041565C6CB69A873520E484284B105F6269E9DC45D',STORE.CS_NO) as 货主编码,
                                              STORE.IN_STORE_NO as 入仓通知号,STORE.q, STORE.p_box,STORE.complete ,store.sh_cs_no ,store.factory_no ,g_name as 商品名称,class_name as 商品分类
                                              ,store.burden_plase ,store.cz_contact ,store.cz_isgz,store.cust_no,store.task_no,STORE.cs_type,store.sh_cs_name,store.tran_indirect,store.CS_CONTACT,STORE.CS_ADDRESS,
	                            store.bl_grp,STORE.xsrmc,store.xsrbh,STORE.xsrsh,STORE.mark_no,store.guarantee
                                         from STORE
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as g_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CM.C_NAME as C_NAME1 FROM DELIVERYSHEET STD , R_COMMODITY_CM CM WHERE STD.ORG_ID = CM.ORG_ID AND STD.CM_CODE = CM.CM_CODE AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CM.DEL_FLAG,'0') = '0' AND CM.CM_CODE IS NOT NULL AND STD.MASTER_ID IS NULL GROUP BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME,STORE_DETAIL_ID,CM.C_NAME) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIST ON FIST.ORG_ID = STORE.ORG_ID AND FIST.STORE_ID = STORE.STORE_ID
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as class_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CG.NAME as C_NAME1 FROM DELIVERYSHEET STD , r_commodity_info CI LEFT JOIN P_COMMODITY_CATEGORY CG ON CG.PC_ID = CI.PC_ID AND CG.ORG_ID = CI.ORG_ID WHERE STD.ORG_ID = CI.ORG_ID AND STD.GOODSNO = CI.COMMODITY_NO AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CI.DEL_FLAG,'0') = '0' AND CG.PC_ID IS NOT NULL  AND STD.MASTER_ID IS NULL) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIRST ON FIRST.ORG_ID = STORE.ORG_ID AND FIRST.STORE_ID = STORE.STORE_ID

                                        where nvl(STORE.DEL_FLAG,'0')<>'1' and nvl(STORE.COMPLETE,'2')<>'3'
                                           and nvl(STORE.WHS_TYPE,'Z')='Z'
                                           and nvl(STORE.store_b,'LT' || STORE.WHS_CODE)<>'LT'
                    ");

            v_sql.Append(CreateWhere(Arg_where));
            v_sql.Append(" order by STORE.BEG_STORE_DATE desc");
            return BaseOp.ReturnDataTable(v_sql.ToString());
        }

        /// <summary>
        /// 费用检索
        /// </summary>
        /// <param name="Arg_where"></param>
        /// <returns></returns>
        public DataTable StoreFeeList(string Arg_where)
        {
            // Lists approved documents that have non-deleted fee_d rows modified today; TRUNC
            // compares dates without time, and the grouped subquery yields one row per store, so
            // several fee rows today do not duplicate the document. The begging=1 condition is
            // taken from the joined tables, and the permission clause is concatenated straight
            // into the string rather than appended afterwards.
            string v_sql = @"select storefee.statdate as 日期, STORE.STORE_ID, STORE.WHS_CODE as 仓库代码, STORE.STORE_B as 仓库单号, STORE.IN_TYPE, STORE.LINK_NO as 客户单号, STORE.CS as 货主,
                                              STORE.WHS_ADDRESS as 预计进仓库房, STORE.ORDER_NO as 运单号, STORE.BEG_STORE_DATE as 开始进仓日期,
                                              GetCheckSum('CS_HEAD','950D64B55CFC421B8D3D3B0184A704EEAACF6B537FE64051B1FCB4041565C6CB69A873520E484284B105F6269E9DC45D',STORE.CS_NO) as 货主编码,
                                              STORE.IN_STORE_NO as 入仓通知号 
                                         from (SELECT STORE_ID, TRUNC(MODIFY_TIME) as statdate
                                         from FEE_d where (DEL_FLAG IS NULL OR DEL_FLAG = '0') AND TRUNC(MODIFY_TIME) = TRUNC(sysdate) GROUP BY STORE_ID, TRUNC(MODIFY_TIME) HAVING COUNT(*) > 0) storefee 
                                         join store on store.store_id=storefee.store_id
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as g_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CM.C_NAME as C_NAME1 FROM DELIVERYSHEET STD , R_COMMODITY_CM CM WHERE STD.ORG_ID = CM.ORG_ID AND STD.CM_CODE = CM.CM_CODE AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CM.DEL_FLAG,'0') = '0' AND CM.CM_CODE IS NOT NULL AND STD.MASTER_ID IS NULL GROUP BY STD.ORG_ID, STD.STORE_ID, CM.C_NAME,STORE_DETAIL_ID,CM.C_NAME) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIST ON FIST.ORG_ID = STORE.ORG_ID AND FIST.STORE_ID = STORE.STORE_ID
                                        LEFT JOIN (SELECT DISTINCT P.ORG_ID, P.STORE_ID, P.c_name1 as class_name FROM (SELECT ROW_NUMBER() OVER(PARTITION BY STD.ORG_ID, STD.STORE_ID ORDER BY STD.STORE_DETAIL_ID) AS ROW_ID, STD.ORG_ID, STD.STORE_ID, CG.NAME as C_NAME1 FROM DELIVERYSHEET STD , r_commodity_info CI LEFT JOIN P_COMMODITY_CATEGORY CG ON CG.PC_ID = CI.PC_ID AND CG.ORG_ID = CI.ORG_ID WHERE STD.ORG_ID = CI.ORG_ID AND STD.GOODSNO = CI.COMMODITY_NO AND NVL(STD.DEL_FLAG,'0') = '0' AND NVL(CI.DEL_FLAG,'0') = '0' AND CG.PC_ID IS NOT NULL  AND STD.MASTER_ID IS NULL) P WHERE ROW_ID <= 4 AND P.ORG_ID = P.ORG_ID AND P.STORE_ID = P.STORE_ID) FIRST ON FIRST.ORG_ID = STORE.ORG_ID AND FIRST.STORE_ID = STORE.STORE_ID
                                        where nvl(STORE.DEL_FLAG,'0')<>'1' and nvl(STORE.COMPLETE,'2')<>'3'
                                           and nvl(STORE.WHS_TYPE,'Z')='Z'
                                           and nvl(store.approve,0)<>0
                                           and begging=1

                    " + CreateWhere(Arg_where) + " order by STORE.BEG_STORE_DATE desc";
            return BaseOp.ReturnDataTable(v_sql);
        }

        /// <summary>
        /// 计算库存费用检索。
        /// </summary>
        /// <param name="Arg_where"></param>
        /// <returns></returns>
        public DataTable StorageFeeList(string Arg_where)
        {
            StringBuilder v_sql = new StringBuilder();
            // The base select has no WHERE clause, while CreateWhere appends AND conditions after
            // the caller's text, so Arg_where has to start with its own WHERE condition for the
            // resulting SQL to parse.
            v_sql.Append(@" select store.STORE_ID, STORE.WHS_CODE as 仓库代码, STORE.STORE_B as 仓库单号, STORE.IN_TYPE, STORE.LINK_NO as 客户单号, STORE.CS as 货主,
                                              STORE.WHS_ADDRESS as 预计进仓库房, STORE.ORDER_NO as 运单号, STORE.BEG_STORE_DATE as 开始进仓日期,
                                              GetCheckSum('CS_HEAD','950D64B55CFC421B8D3D3B0184A704EEAACF6B537FE64051B1FCB4041565C6CB69A873520E484284B105F6269E9DC45D',STORE.CS_NO) as 货主编码,
                                              STORE.IN_STORE_NO as 入仓通知号 
                                              from store
                ");
            v_sql.Append(CreateWhere(Arg_where));
            v_sql.Append(" order by STORE.BEG_STORE_DATE desc");
            return BaseOp.ReturnDataTable(v_sql.ToString());
        }

        /// <summary>
        /// 查询单票计算库存费用
        /// </summary>
        /// <param name="Arg_where"></param>
        /// <returns></returns>
        public DataTable HisStorageFeeList(string Arg_where)
        {
            StringBuilder v_sql = new StringBuilder();
            // Joins each store to its non-deleted fee_d rows with fee code 'CN017', so a store
            // with several such rows is listed once per row. No permission filter is added here;
            // Arg_where is appended as given and must supply its own WHERE clause.
            v_sql.Append(@" select  STORE.WHS_CODE as 仓库代码, '' as STORE_B,store.store_id,'' as in_type, STORE.LINK_NO as 客户单号, STORE.CS as 货主,
                                              STORE.WHS_ADDRESS as 预计进仓库房, STORE.ORDER_NO as 运单号, STORE.BEG_STORE_DATE as 开始进仓日期,
                                              GetCheckSum('CS_HEAD','950D64B55CFC421B8D3D3B0184A704EEAACF6B537FE64051B1FCB4041565C6CB69A873520E484284B105F6269E9DC45D',STORE.CS_NO) as 货主编码,
                                              STORE.IN_STORE_NO as 入仓通知号
                                         from store join fee_d on store.store_id=fee_d.store_id and fee_d.feecode='CN017' and fee_d.del_flag='0' 
                ");
            v_sql.Append(Arg_where);
            v_sql.Append(" order by STORE.BEG_STORE_DATE desc");
            return BaseOp.ReturnDataTable(v_sql.ToString());
        }

        /// <summary>
        /// 单财务计算历史日仓租
        /// </summary>
        /// <param name="arg_csid"></param>
        /// <param name="arg_bgdate"></param>
        /// <param name="arg_CountDay"></param>
        /// <returns></returns>
        public DataTable HisStorageFeeList(int arg_csid, string arg_bgdate, string arg_CountDay)
        {
            // Delegates the day-rent computation to CallCommonService and returns only the first
            // table of the DataSet it gets back.
            CallCommonService o_CommonService = new CallCommonService();
            return o_CommonService.CountHisDayWhsPd(arg_csid, arg_bgdate, arg_CountDay).Tables[0];
        }

        /// <summary>
        /// 查询单财务计算历史日仓租
        /// </summary>
        /// <param name="arg_csid"></param>
        /// <param name="arg_bgdate"></param>
        /// <param name="arg_CountDay"></param>
        /// <returns></returns>
        public DataTable HisStorageFeeShowList(int arg_csid, string arg_bgdate, string arg_CountDay)
        {
            // Same delegation as the overload above but calls the display variant of the service
            // and also returns its first table.
            CallCommonService o_CommonService = new CallCommonService();
            return o_CommonService.CountHisDayWhsPd_Show(arg_csid, arg_bgdate, arg_CountDay).Tables[0];
        }

        #endregion

        #region 明细数据
        /// <summary>
        /// 获取整票数据
        /// </summary>
        /// <param name="Arg_StoreID"></param>
        /// <returns></returns>
        public DataSet RetrieveRow(Int64 Arg_StoreID)
        {
            // Loads a saved document as a four-statement batch, giving tables in the same order
            // AddRow creates, so SaveData can save the result by the same indexes.
            StringBuilder mySql = new StringBuilder();

            //入仓信息
            mySql.Append("select * from store where store_id=" + Arg_StoreID + " order by store_id; ");
            //入仓明细
            mySql.Append("select * from storedetail where store_id=" + Arg_StoreID + " order by pre_type,store_detail_id; ");
            //费用信息
            mySql.Append("select * from fee_d where store_id=" + Arg_StoreID + " order by feedsheetid,feecode;");
            // The fourth table repeats the same fee_d rows as the third, only ordered by store_id,
            // so both fee tables start from identical data.
            mySql.Append("select * from fee_d where store_id=" + Arg_StoreID + " order by store_id");

            return BaseOp.ReturnDataSet(mySql.ToString());
        }

        /// <summary>
        /// 是否能够删除明细
        /// </summary>
        /// <param name="arg_StoreID"></param>
        /// <returns></returns>
        public string IsCanDele(Int64 arg_StoreID)
        {
            // Returns an empty string when deletion is allowed and the blocking message when
            // operateinstore holds any row for this store; callers decide by testing for an empty
            // result.
            StringBuilder v_Sql = new StringBuilder();
            v_Sql.Append("select count(*) from operateinstore where store_id=" + arg_StoreID); 
            String v_msg = BaseOp.ReturnValu(v_Sql.ToString());
            if (Int32.Parse(v_msg) > 0)
            {
                return "入仓单已通知出仓，不允许进行删除，若需要删除请先强制出仓完毕，出仓后将自动释放字段坏品和不可用门！";
            }
            return "";
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="arg_StoreID"></param>
        /// <returns></returns>
        public int DelBill(Int64 arg_StoreID)
        {
            StringBuilder mySql = new StringBuilder();
            // The store header is soft-deleted by setting DEL_FLAG '1', which the list queries
            // filter out, while the related tr_test_rule and destination_BL rows are physically
            // deleted; the three statements go to ExcSql as one batch.
            mySql.Append("update store set del_flag='1' where store_id=" + arg_StoreID + ";"); 
            mySql.Append("delete from tr_test_rule where store_id=" + arg_StoreID + ";");

            //删除目标地址
            mySql.Append("delete from destination_BL where storeb_id=" + arg_StoreID + ";");
            int v_flag = BaseOp.ExcSql(mySql.ToString());
            // Stock is only recalculated when ExcSql reports a positive result, so a failed delete
            // leaves storage untouched.
            if (v_flag > 0)
            {
                CallCommonService o_CommonService = new CallCommonService();
                o_CommonService.UpdateStorage(arg_StoreID);
            }
            return v_flag;
        }
        /// <summary>
        /// 查询库位
        /// </summary>
        /// <param name="arg_whsname"></param>
        /// <param name="arg_pdtype"></param>
        /// <param name="Arg_pdno"></param>
        /// <param name="arg_csid"></param>
        /// <returns></returns>
        public DataTable SelectPd(string arg_whsname, string arg_pdtype, string Arg_pdno,Int64 arg_csid)
        {
            // Returns unused locations (used_flag '0') of one warehouse code for a customer in the
            // current org. arg_pdtype "3" narrows by cell, "2" by room, "1" by layer; other values
            // return every free location in the warehouse. PLACES joins six parts with dashes:
            // cell A, room 2, layer 1, width 100, height 150, length 120 give "A-2-1-100-150-120".
            DataTable v_table = null;
            StringBuilder mysql = new StringBuilder();
            mysql.Append("select wd.*,w.whs_code,wd.cell_no ||'-'||wd.room_no||'-'||wd.layer_no||'-'||wd.p_width||'-'||wd.p_height||'-'||wd.p_long as places from bas_whs_cell_rl wd join bas_warehouse w on w.whs_id=wd.whs_id where wd.used_flag='0'  and w.cs_id=" + arg_csid + @" 
                            AND w.whs_code='" + (arg_whsname ?? "").Replace("'", "''") + @"' AND wd.org_id=" + BaseOp.Orgid +
                         @"");
            switch (arg_pdtype)
            {
                case "3":
                    mysql.Append(@" AND wd.cell_no='" + (Arg_pdno ?? "").Replace("'", "''") + @"' ");
                    break;
                case "2":
                    mysql.Append(@" AND wd.room_no='" + (Arg_pdno ?? "").Replace("'", "''") + @"'  ");
                    break;
                case "1":
                    mysql.Append(@" AND wd.layer_no='" + (Arg_pdno ?? "").Replace("'", "''") + @"' ");
                    break;
            }
            mysql.Append(@" order by w.whs_code,wd.layer_no,wd.room_no,wd.cell_no");
            v_table = BaseOp.ReturnDataTable(mysql.ToString());
            // The three extra columns are added after the query and start as DBNull, for the
            // caller to fill before using the rows elsewhere.
            v_table.Columns.Add("STORE_ID", Type.GetType("System.Int64"));
            v_table.Columns.Add("USER_ID", Type.GetType("System.Int64"));
            v_table.Columns.Add("ORG_ID", Type.GetType("System.Int64"));
            return v_table;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="Arg_Set"></param>
        /// <returns></returns>
        public int SaveData(DataSet Arg_Set)
        {
            // Saves the four tables of a document as one SQL batch built by ReturnSaveSql with the
            // key column per table. An empty batch means nothing changed and returns 0 without
            // touching the database. AcceptChanges runs only after a positive result, so a failed
            // save leaves the rows marked as changed and the same edits are sent again on the next
            // attempt.
            int v_flag = 0;
            StringBuilder mysql = new StringBuilder();
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "store", "STORE_ID"));//保存store
            // The detail SQL is kept separately because stock is only recalculated when detail
            // lines actually produced SQL.
            string v_sql = BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "storedetail", "PRE_ID");
            mysql.Append(v_sql);//保存storedetail
            // Both fee tables are written to fee_d keyed by PAY_RULE_ID, matching the schema that
            // IniFee_D gives both of them.
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[2], "fee_d", "PAY_RULE_ID"));//保存fee_d
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[3], "fee_d", "PAY_RULE_ID"));
            if (mysql.Length > 0)
            {
                v_flag = BaseOp.ExcSql(mysql.ToString());
                if (v_flag > 0)
                {
                    Arg_Set.AcceptChanges();
                    if (v_sql.Length > 0)
                    {
                        CallCommonService o_CommonService = new CallCommonService();
                        // The store id is read from the first header row, so Tables[0] must hold
                        // at least one row when detail lines are saved.
                        Int64 arg_store_id = Convert.ToInt64(Arg_Set.Tables[0].Rows[0]["STORE_ID"]);
                        o_CommonService.UpdateStorage(arg_store_id);
                    }
                    // OpenSaved is called after a successful save, once stock refresh (if any) has
                    // run.
                    BaseOp.OpenSaved();
                }
            }
            return v_flag;
        }

        /// <summary>
        /// 保存单据表头和明细
        /// </summary>
        /// <param name="Arg_Set"></param>
        /// <returns></returns>
        public int SaveSendData(DataSet Arg_Set)
        {
            // Saves only the header and detail tables; unlike SaveData, stock is recalculated
            // after any successful save whether or not detail rows changed, and OpenSaved is not
            // called.
            int v_flag = 0;
            StringBuilder mysql = new StringBuilder();
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "store", "STORE_ID"));//保存store
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "storedetail", "PRE_ID"));//保存storedetail
            if (mysql.Length > 0)
            {
                v_flag = BaseOp.ExcSql(mysql.ToString());
                if (v_flag > 0)
                {
                    Arg_Set.AcceptChanges();
                    CallCommonService o_CommonService = new CallCommonService();
                    Int64 arg_store_id = Convert.ToInt64(Arg_Set.Tables[0].Rows[0]["STORE_ID"]);
                    o_CommonService.UpdateStorage(arg_store_id);
                }
            }
            return v_flag;
        }

        /// <summary>
        /// 从寄存库存复制商品
        /// </summary>
        /// <param name="Arg_FromRow"></param>
        /// <param name="Arg_ToRow"></param>
        public void SetItem(DataRow Arg_FromRow, DataRow Arg_ToRow)
        {
            // Copies commodity data from a stock row into a detail line. The source row must
            // contain every column read here, or the DataRow indexer throws. The three rates fall
            // back to 0 when DBNull and are written as four-decimal strings, which Decimal columns
            // convert back: an IN_UNIT_RATE of 2.5 becomes "2.5000" and then 2.5.
            decimal v_num,v_num1,v_weight;
            v_num = Arg_FromRow["IN_UNIT_RATE"] == System.DBNull.Value ? 0 : Convert.ToDecimal(Arg_FromRow["IN_UNIT_RATE"]); 
            v_num1 = Arg_FromRow["IN_VOLUME_RATE"] == System.DBNull.Value ? 0 : Convert.ToDecimal(Arg_FromRow["IN_VOLUME_RATE"]);
            v_weight = Arg_FromRow["IN_UNIT_WEIGHT"] == System.DBNull.Value ? 0 : Convert.ToDecimal(Arg_FromRow["IN_UNIT_WEIGHT"]);
            Arg_ToRow["TRACK_ID"] = Arg_FromRow["TRACK_ID"];
            Arg_ToRow["MARK_NO"] = Arg_FromRow["MARK_NO"];
            Arg_ToRow["COM_REMARK"] = Arg_FromRow["COM_REMARK"];
            Arg_ToRow["LOT_NO"] = Arg_FromRow["LOT_NO"];
            Arg_ToRow["PAY_RULE_ID"] = Arg_FromRow["PAY_RULE_ID"];
            Arg_ToRow["JY_REQ"] = Arg_FromRow["JY_REQ"];
            Arg_ToRow["IN_UNIT_RATE"] = v_num.ToString("0.0000");
            // IN_UNIT_WEIGHT is copied raw, so DBNull stays DBNull here, while the zero-defaulted
            // four-decimal unit weight goes into PACK_KIND.
            Arg_ToRow["IN_UNIT_WEIGHT"] = Arg_FromRow["IN_UNIT_WEIGHT"];
            Arg_ToRow["IN_VOLUME_RATE"] = v_num1.ToString("0.0000"); 
            Arg_ToRow["SUP_NO"] = Arg_FromRow["SUP_NO"];
            Arg_ToRow["IN_LONG"] = Arg_FromRow["IN_LONG"];
            Arg_ToRow["IN_WIDTH"] = Arg_FromRow["IN_WIDTH"];
            Arg_ToRow["IN_HIGH"] = Arg_FromRow["IN_HIGH"];
            Arg_ToRow["PACK_KIND"] = v_weight.ToString("0.0000");
            Arg_ToRow["YS_GOODSNO"] = Arg_FromRow["YS_GOODSNO"];
            Arg_ToRow["GOODSNO"] = Arg_FromRow["GOODSNO"];
            Arg_ToRow["GOODSNO_DESCP"] = Arg_FromRow["GOODSNO_DESCP"];
            Arg_ToRow["WORK_REQ"] = Arg_FromRow["WORK_REQ"];
            Arg_ToRow["JY_REQ_DESCP"] = Arg_FromRow["JY_REQ_DESCP"];
            Arg_ToRow["CARGO_DESCRIPTION"] = Arg_FromRow["CARGO_DESCRIPTION"];
            Arg_ToRow["COM_REMARK"] = Arg_FromRow["COM_REMARK"];
            Arg_ToRow["P_BOX"] = Arg_FromRow["P_BOX"];
            Arg_ToRow["PRO_CODE"] = Arg_FromRow["PRO_CODE"];
            Arg_ToRow["CUR_CODE"] = Arg_FromRow["CUR_CODE"];
            Arg_ToRow["CM_CODE"] = Arg_FromRow["CM_CODE"];
            Arg_ToRow["order_no"] = Arg_FromRow["order_no"];
            Arg_ToRow["orders_no"] = Arg_FromRow["orders_no"];
            // UNIT is set to "1" regardless of the source row.
            Arg_ToRow["UNIT"] = "1";
            Arg_ToRow["MODIFY_TIME"] = Arg_FromRow["MODIFY_TIME"];
            Arg_ToRow["UNBINDQTY"] = Arg_FromRow["UNBINDQTY"];
            // IN_QTY is copied only when the Store section key IsImportStockQty in the local ini
            // data reads "1"; otherwise the target keeps whatever quantity it already had.
            string v_str = BaseOp.ReadIniData("Store", "IsImportStockQty", "");
            if(v_str =="1")
                Arg_ToRow["IN_QTY"] = Arg_FromRow["IN_QTY"];
        }

        /// <summary>
        /// 一票一柜
        /// </summary>
        /// <param name="Arg_Table"></param>
        /// <param name="Arg_Currentrow"></param>
        /// <param name="Arg_index"></param>
        /// <param name="Arg_SelectRow"></param>
        public int AddOutPd(DataTable Arg_Table, DataRow Arg_Currentrow, int Arg_index, DataRow[] Arg_SelectRow)
        {
            // Fills detail lines from the selected stock rows for a one-document-one-container
            // entry. The first new stock row is copied into the current row and each further one
            // goes into a new row inserted right after it; the return value counts the rows
            // filled. Example: Arg_index 5 and three new selections fill the current row, then
            // insert rows at 6 and 7, returning 3.
            int I_rowcount = 0;
            DataRow v_row = null;
            DataRow[] rows = null;
            Int64 v_id = 0;

            //实施选中的仓位，用于产生多少行
            foreach (DataRow v_sourcerow in Arg_SelectRow)
            {
                // A stock row whose TRACK_ID already appears in the table is skipped, so selecting
                // the same stock twice does not create a second line.
                rows = Arg_Table.Select("TRACK_ID='" + v_sourcerow["TRACK_ID"].ToString() + "'");
                if (rows.Length > 0)//库存已存在
                {
                    // On a skip the current row's TRACK_ID is blanked and the count is not
                    // increased, so the next non-duplicate selection is still copied into the
                    // current row.
                    Arg_Currentrow["TRACK_ID"] = "";
                    continue;
                }

                if (I_rowcount == 0)//一票一柜生成一行，复制商品信息到
                {
                    SetItem(v_sourcerow, Arg_Currentrow);
                }
                else//一票多柜，复制生成新行
                {
                    // Each extra line gets a fresh PRE_ID, the key SaveData uses for storedetail,
                    // and inherits STORE_ID from the current row.
                    v_id = BaseOp.GetTableId("storedetail");
                    v_row = Arg_Table.NewRow();
                    v_row["STORE_ID"] = Arg_Currentrow["STORE_ID"];
                    v_row["PRE_ID"] = v_id;
                    SetItem(v_sourcerow, v_row);
                    // Inserting at Arg_index plus the running count keeps the new lines in
                    // selection order directly below the current row.
                    Arg_Table.Rows.InsertAt(v_row, Arg_index + I_rowcount);
                }

                I_rowcount = I_rowcount + 1;
            }

            return I_rowcount;
        }

        /// <summary>
        /// 为选中的库存追加新行
        /// </summary>
        /// <param name="Arg_Table"></param>
        /// <param name="Arg_Storeid"></param>
        /// <param name="Arg_SelectRow"></param>
        public int AddOutPd(DataTable Arg_Table, int Arg_Storeid, DataRow[] Arg_SelectRow)
        {
            // Appends one new detail line per selected stock row whose TRACK_ID is not already in
            // the table, each with a fresh PRE_ID and the given store id; returns how many lines
            // were added, which is 0 when every selection was already present.
            int I_rowcount = 0;
            DataRow v_row = null;
            DataRow[] rows = null;
            Int64 v_id = 0;

            //实施选中的仓位，用于产生多少行
            foreach (DataRow v_sourcerow in Arg_SelectRow)
            {
                rows = Arg_Table.Select("TRACK_ID='" + v_sourcerow["TRACK_ID"].ToString() + "'");
                if (rows.Length > 0)//库存已存在
                {
                    continue;
                }

                v_id = BaseOp.GetTableId("storedetail");
                v_row = Arg_Table.NewRow();
                v_row["STORE_ID"] = Arg_Storeid;
                v_row["PRE_ID"] = v_id;
                SetItem(v_sourcerow, v_row);
                Arg_Table.Rows.Add(v_row);
                I_rowcount = I_rowcount + 1;
            }

            return I_rowcount;
        }

        /// <summary>
        /// 查询盘差商品    
        /// </summary>
        /// <param name="arg_where"></param>
        /// <param name="arg_type"></param>
        /// <returns></returns>
        public DataTable SelectPdList(string arg_where, string arg_type)
        {
            // Returns stock-count difference lines for the current org. arg_type must match one of
            // three literal labels exactly; with any other value the SQL text stays empty. The org
            // condition is added to arg_where before the subquery is built, so arg_where must
            // start with AND.
            StringBuilder v_sql = new StringBuilder();
            arg_where = arg_where + " and cc.org_id=" + BaseOp.Orgid.ToString();
            // Selects lines whose TRACK_ID is not -1 (null counts as 1) and whose PRE_ID has no
            // line with TRACK_ID -1, with the store number prefixed to the track type label.
            if (arg_type == "多1单库存")
            {
                v_sql.Append(@"select sd.*,cc.cs_no,cc.cs,cc.link_no as client_no,cc.order_no,
                (case when bp.pre_type = 1 then sd.store_b||'开单商品'
                                   when bp.pre_type = 2 then sd.store_b||'盘库实物'
                                   when bp.pre_type = 0 then  sd.store_b||'已转出'
                                   end) as track_name,
                                    pd_source(sd.pre_id) as snofrom,bp.whs_name ||'-'|| c_cell_no as places,c_lot_no as lot_no from(select cm.*  from s_storedetail cm,store cc where  cm.store_id=cc.store_id 
                                    and nvl(cm.track_id,1)!=-1 and cm.pre_id not in (select pre_id from s_storedetail cm,store cc where   cm.store_id=cc.store_id and cm.track_id=-1)");
                v_sql.Append(" and cc.org_id=");
                v_sql.Append(BaseOp.Orgid);
                v_sql.Append(arg_where);
                v_sql.Append(@"
                ) sd join store cc on sd.store_id=cc.store_id left join r_battrack_storage bp on bp.track_id=sd.track_id");
            }
            // Selects lines whose TRACK_ID is -1; NVL turns a null TRACK_ID into 1, so null lines
            // are not included.
            if (arg_type == "1单多库存")
            {
                v_sql.Append(@"select sd.*,cc.cs_no,cc.cs,cc.link_no as client_no,cc.order_no,
                (case when bp.pre_type = 1 then '开单商品'
                                   when bp.pre_type = 2 then '盘库实物'
                                   when bp.pre_type = 0 then  '已转出'
                                   end) as track_name,
                                    pd_source(sd.pre_id) as snofrom,bp.whs_name ||'-'|| c_cell_no as places,c_lot_no as lot_no from(select cm.*  from s_storedetail cm,store cc where   cm.store_id=cc.store_id 
                                    and nvl(cm.track_id,1)=-1");
                v_sql.Append(" and cc.org_id=");
                v_sql.Append(BaseOp.Orgid);
                v_sql.Append(arg_where);
                v_sql.Append(@"
                ) sd join store cc on sd.store_id=cc.store_id left join r_battrack_storage bp on bp.track_id=sd.track_id");
            }
            // Selects lines with TRACK_ID -1 together with lines sharing a PRE_ID that has a -1
            // line with a quantity above 0.
            if (arg_type == "盘点差异")
            {
                v_sql.Append(@"select sd.*,cc.cs_no,cc.cs,cc.link_no as client_no,cc.order_no,
                (case when bp.pre_type = 1 then '开单商品'
                                   when bp.pre_type = 2 then '盘库实物'
                                   when bp.pre_type = 0 then  '已转出'
                                   end) as track_name,
                                    pd_source(sd.pre_id) as snofrom,bp.whs_name ||'-'|| c_cell_no as places,c_lot_no as lot_no from(select cm.*  from s_storedetail cm,store cc where   cm.store_id=cc.store_id 
                                    and (nvl(cm.track_id,1)=-1  or cm.pre_id in (select pre_id from s_storedetail cm,store cc where   cm.store_id=cc.store_id and cm.track_id=-1 and qty>0))");
                v_sql.Append(" and cc.org_id=");
                v_sql.Append(BaseOp.Orgid);
                v_sql.Append(arg_where);
                v_sql.Append(@"
                ) sd join store cc on sd.store_id=cc.store_id left join r_battrack_storage bp on bp.track_id=sd.track_id");
            }
            return BaseOp.ReturnDataTable(v_sql.ToString());
        }

        ///<summary>
        ///获取出仓单状态
        ///</summary>
        ///<param name="arg_storID"></param>
        public string GetInstatus(Int64 arg_storID)
        {
            // Returns the highest status among operateoutstore rows of the store as text; MAX over
            // no rows gives NULL, so a store with no rows has no status value.
            StringBuilder v_sql = new StringBuilder();
            v_sql.Append("select max(status) from operateoutstore where store_ID=" + arg_storID);
            return (BaseOp.ReturnValu(v_sql.ToString()));
        }

        /// <summary>
        /// 批量进仓单据打印
        /// </summary>
        /// <param name="arg_StoreID"></param>
        public DataSet BillPrint(Int64 arg_StoreID)
        {
            // Runs the ShippingBillSql_Print procedure with the store id and returns its result
            // sets for printing.
            return (BaseOp.ReturnDataSet("ShippingBillSql_Print @sv_id=" + arg_StoreID.ToString()));
        }
        /// <summary>
        /// 批量进仓操作
        /// </summary>
        /// <param name="_storeid"></param>
        /// <param name="arg_reportname"></param>
        public void BillPrint(string _storeid, string arg_reportname)
        {
            // _storeid is appended as given, so it must be plain id text; the result sets are then
            // sent to BaseOp.Print with the named report.
            StringBuilder sql = new StringBuilder("ShippingBillSql_Print @sv_id=");
            sql.Append(_storeid);
            DataSet v_datas = BaseOp.ReturnDataSet(sql.ToString());
            BaseOp.Print(v_datas, arg_reportname, "", "");
        }

        /// <summary>
        /// 台账技术检索
        /// </summary>
        /// <param name="arg_StoreID"></param>
        /// <param name="arg_billreportid"></param>
        public DataSet BillPrint(Int64 arg_StoreID, int arg_billreportid)
        {
            DataSet v_set = null;
            // Looks up a report definition by id with type 'r_sto' and runs its stored SQL; with
            // no match the method returns null rather than an empty DataSet.
            DataRow[] v_row = BaseOp.BillReport.Select("BILLREPORT_ID=" + arg_billreportid.ToString() + " and BILLREPORT_TYPE='r_sto'", "");
            if (v_row.Length > 0)
            {
                string v_sql  = v_row[0]["BILLREPORT_SQL"] == System.DBNull.Value ? "" : v_row[0]["BILLREPORT_SQL"].ToString();
                // Every occurrence of the placeholder @sv_id is replaced textually, so "where
                // store_id=@sv_id" with id 42 becomes "where store_id=42".
                v_sql = v_sql.Replace("@sv_id", arg_StoreID.ToString()); 
                v_set = BaseOp.ReturnDataSet(v_sql);
            }
            return v_set;
        }
        /// <summary>
        /// 台账报表拆分
        /// </summary>
        public void SplitPrint(string _storeid, string arg_reportname)
        {
            // Same as the string overload of BillPrint but runs ShippingBillSqlSplit_Print.
            StringBuilder sql = new StringBuilder("ShippingBillSqlSplit_Print @sv_id=");
            sql.Append(_storeid);
            DataSet v_datas = BaseOp.ReturnDataSet(sql.ToString());
            BaseOp.Print(v_datas, arg_reportname, "", "");
        }

        /// <summary>
        /// 自动计算计费提示
        /// </summary>
        private void AutoComputeCsDaystorageFee(Int64 arg_csid)
        {
            // Runs ComputeCsDayStorageFee_csid for one customer id through BaseOp.ExcStr and
            // ignores its result.
            BaseOp.ExcStr("ComputeCsDayStorageFee_csid @arg_csid=" + arg_csid.ToString());
        }

        #endregion

        #region 操作

        /// <summary>
        /// 提交单据到后台服务
        /// </summary>
        /// <param name="arg_storeid"></param>
        public DataSet SendReport(Int64 arg_storeid)
        {
            BaseClient.CallReportService o_ReportService = new BaseClient.CallReportService();
            // Sends the store id to the report service together with the fixed value 22 and
            // returns the service's DataSet unchanged.
            return o_ReportService.SendReport(arg_storeid,22);
        }

        /// <summary>
        /// 统计费用
        /// </summary>
        /// <param name="arg_csno"></param>
        /// <param name="arg_cs_no"></param>
        /// <param name="arg_orderno"></param>
        /// <param name="arg_carryno"></param>
        /// <param name="arg_bgdate"></param>
        /// <param name="arg_eddate"></param>
        /// <param name="arg_stype"></param>
        /// <param name="arg_Feetype"></param>
        /// <param name="arg_storetype"></param>
        /// <returns></returns>
        public DataSet StatFee(string arg_csno, string arg_cs_no, string arg_orderno, string arg_carryno, string arg_bgdate, string arg_eddate, string arg_stype, string arg_Feetype, string arg_storetype)
        {
            BaseClient.CallReportService o_ReportService = new BaseClient.CallReportService();
            // Passes the nine filter strings straight to the report service in the same order and
            // returns its DataSet.
            return o_ReportService.StatFee(arg_csno, arg_cs_no, arg_orderno, arg_carryno, arg_bgdate, arg_eddate, arg_stype, arg_Feetype, arg_storetype);
        }

        /// <summary>
        /// 账单已收费
        /// </summary>
        /// <param name="arg_StoreID"></param>
        /// <param name="arg_stype"></param>
        /// <returns></returns>
        public int FeeRefered(Int64 arg_StoreID, string arg_stype)
        {
            int v_flag;
            string v_sql = "";

            // The two branches update different tables: "否" clears source_sn on storage rows of
            // the store, and any other value sets FEE_REFERED '1' on the store header.
            if (arg_stype == "否")
            {
                v_sql = "update storage set source_sn=''  where store_id=" + arg_StoreID.ToString();
            }
            else
            {
                v_sql = "update store set FEE_REFERED='1' where store_id=" + arg_StoreID.ToString();
            }

            v_flag = BaseOp.ExcSql(v_sql);
            return v_flag;
        }

        /// <summary>
        /// 计算实时库存数量
        /// </summary>
        /// <param name="arg_Trackid"></param>
        /// <returns></returns>
        public double StorageQty(Int64 arg_Trackid)
        {
            StringBuilder mySql = new StringBuilder();
            mySql.Append("Select battrack_whscell_rl.c_qty  from battrack_whscell_rl where track_id=" + arg_Trackid);
            return Convert.ToDouble(BaseOp.ReturnValu(mySql.ToString()));
        }

        /// <summary>
        /// 计算某预约单剩余数量
        /// </summary>
        /// <param name="pre_id"></param>
        /// <returns></returns>
        public double AffirmQty(string pre_id)
        {
            StringBuilder mySql = new StringBuilder();
            // NVL around SUM makes a pre_id with no rows return 0; pre_id is concatenated as raw
            // text, so it must be numeric text.
            mySql.Append("Select nvl(sum(s.qty),0) from store_App_d s where pre_id=" + pre_id);
            return Convert.ToDouble(BaseOp.ReturnValu(mySql.ToString()));
        }

        /// <summary>
        /// Fills quantity and rate fields of arg_row from the inbound history of its YS_GOODSNO.
        /// The (+) markers are outer joins, so detail lines without an account or store row still
        /// come back. arg_row must contain OUT_QTY and OUT_BRANCHING_QTY as well as the usual
        /// detail columns.
        /// </summary>
        public void StorageQty(DataRow arg_row)
        {
            DataTable v_table = null;
            string v_precode = arg_row["YS_GOODSNO"].ToString();
            string v_sql = @"SELECT store.cs as 货主主面 ,store.store_b as 出仓单号,COMMODITY_DESCP as 货名,store.link_no as 客户单号,b.ORDER_DATE as 出仓日期, 
                             a.PACK_KIND as 出仓数量,nvl(store.sh_qty,0) as 入仓数量,CONSIGNOR as 出仓客户,TRUCK_NO as 出仓车号,b.order_no as 出运单号,a.IN_UNIT_RATE,a.IN_VOLUME_RATE,a.MARK_NO
                             FROM s_storedetail a, STOREACCOUNTS b, store 
                             WHERE a.ACCOUNTS_ID = b.ACCOUNTS_ID(+) AND a.STORE_ID = store.STORE_ID(+) AND 
                             a.ORG_ID = store.ORG_ID(+) AND a.ORG_ID = b.ORG_ID(+) 
                             and STORE_DESCP!='预约单' and YS_GOODSNO='" + v_precode.Replace("'", "''") + "'";
            v_table = BaseOp.ReturnDataTable(v_sql);
            // The third argument makes these expression columns: IN_QTY mirrors 入仓数量 (the header
            // SH_QTY, null as 0), and both OUT_QTY and OUT_BRANCHING_QTY mirror 出仓数量, which is
            // a.PACK_KIND.
            v_table.Columns.Add("IN_QTY", Type.GetType("System.Decimal"), "入仓数量");
            v_table.Columns.Add("OUT_QTY", Type.GetType("System.Decimal"), "出仓数量");
            v_table.Columns.Add("OUT_BRANCHING_QTY", Type.GetType("System.Decimal"), "出仓数量");
            if (v_table.Rows.Count > 0)
            {
                // Only the first row is used; the query has no ORDER BY, so when several lines
                // match, which one is first depends on the database.
                decimal m_unit_rate = v_table.Rows[0]["IN_UNIT_RATE"] == System.DBNull.Value ? 0 : Convert.ToDecimal(v_table.Rows[0]["IN_UNIT_RATE"]);
                decimal m_volume_rate = v_table.Rows[0]["IN_VOLUME_RATE"] == System.DBNull.Value ? 0 : Convert.ToDecimal(v_table.Rows[0]["IN_VOLUME_RATE"]);
                decimal m_in_qty = v_table.Rows[0]["IN_QTY"] == System.DBNull.Value ? 0 : Convert.ToDecimal(v_table.Rows[0]["IN_QTY"]);
                decimal m_out_qty = v_table.Rows[0]["OUT_QTY"] == System.DBNull.Value ? 0 : Convert.ToDecimal(v_table.Rows[0]["OUT_QTY"]);
                decimal m_out_branching = v_table.Rows[0]["OUT_BRANCHING_QTY"] == System.DBNull.Value ? 0 : Convert.ToDecimal(v_table.Rows[0]["OUT_BRANCHING_QTY"]);
                arg_row["MARK_NO"] = v_table.Rows[0]["MARK_NO"];
                arg_row["IN_QTY"] = m_in_qty.ToString("0.0000");
                arg_row["IN_UNIT_RATE"] = m_unit_rate.ToString("0.0000");
                arg_row["IN_VOLUME_RATE"] = m_volume_rate.ToString("0.0000");
                // The outbound quantities use the format string in GlobalSet.g_v_str, while the
                // other values are fixed at four decimals.
                arg_row["OUT_QTY"] = m_out_qty.ToString(GlobalSet.g_v_str);
                arg_row["OUT_BRANCHING_QTY"] = m_out_branching.ToString(GlobalSet.g_v_str);
                return;
            }
            // With no matching history, MARK_NO and every quantity and rate field are set to 0.
            arg_row["MARK_NO"] = 0;
            arg_row["IN_QTY"] = 0;
            arg_row["IN_UNIT_RATE"] = 0;
            arg_row["IN_VOLUME_RATE"] = 0;
            arg_row["OUT_QTY"] = 0;
            arg_row["OUT_BRANCHING_QTY"] = 0;
        }

        /// <summary>
        /// 打印卸货单
        /// </summary>
        /// <param name="arg_StoreID"></param>
        public DataSet WorksheetPrint(Int64 arg_StoreID)
        {
            // Runs RKDSql_Print with the store id and returns its result sets.
            return BaseOp.ReturnDataSet("RKDSql_Print @sv_id=" + arg_StoreID.ToString());
        }
        
        /// <summary>
        /// 内部操作单打印
        /// </summary>
        /// <param name="arg_StoreID"></param>
        /// <returns></returns>
        public DataSet WhsWorkPrint(Int64 arg_StoreID)
        {
            // Runs InstorePrint_cmd with the store id as @arg_id and returns its result sets.
            return BaseOp.ReturnDataSet("InstorePrint_cmd @arg_id=" + arg_StoreID.ToString());
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="arg_storeid"></param>
        /// <param name="arg_exportid"></param>
        public void Export(Int64 arg_storeid, int arg_exportid, string arg_type, string arg_filename)
        {
            // arg_type holds the master and detail layout names separated by ';'; text without a
            // ';' makes the second index throw IndexOutOfRangeException.
            string v_export1 = arg_type.Split(';')[0];
            string v_export2 = arg_type.Split(';')[1];
            string v_path = PublicClass.GetDefaultDir();
            // With no default directory the method returns without a message.
            if (string.IsNullOrEmpty(v_path))
            {
                return;
            }
            string v_path1 = v_path + @"\Export\" + arg_filename + ".zip";
            BaseClient.CallFileManageService o_FileManageService = new BaseClient.CallFileManageService();
            // Fetches the template from the org's export folder; org 7 and export id 3 ask for
            // "3.xls" in "Export\7ExportTemplate". The bytes are unpacked to
            // Export\<arg_filename>.zip under the default directory, and ExportExcel then writes
            // to that same path.
            byte[] v_byte = o_FileManageService.Compress("Export\\" + BaseOp.Orgid.ToString() + "ExportTemplate", arg_exportid.ToString() + ".xls");
            if (v_byte != null)
            {
                int v_flag = o_FileManageService.Decompress(v_byte, v_path1);
                if (v_flag > 0)
                {
                    DataSet mv_set = ReturnDataSet(arg_storeid, v_export1, v_export2);
                    int m_flag = BaseClient.DataExPort.ExportExcel(arg_exportid, mv_set.Tables[0], mv_set.Tables[1], v_path1);
                    if (m_flag > 0)
                    {
                        // The file is opened only when the export reports success and the user
                        // answers Yes.
                        if (BaseOp.Msg("是否查看导出单据", 2) == DialogResult.Yes)
                        {
                            System.Diagnostics.Process.Start(v_path1);
                        }
                    }
                }
            }
            else
            {
                // A null byte array means the template could not be fetched, and the user is told
                // to check that it is on the server.
                BaseOp.Msg("请检查当前模板是否下载到服务器");
            }
        }

        /// <summary>
        /// 读取导出字段
        /// </summary>
        /// <param name="Arg_StoreID"></param>
        /// <param name="arg_mtype"></param>
        /// <param name="arg_dtype"></param>
        /// <returns></returns>
        public DataSet ReturnDataSet(Int64 Arg_StoreID, string arg_mtype, string arg_dtype)
        {
            // Builds a two-statement batch returning the master table first and the detail table
            // second, which Export reads as Tables[0] and Tables[1]. The literal "礼多" picks one
            // layout for master and detail independently; any other value picks the other layout.
            string m_mysql = "";
            string d_mysql = "";
            if (arg_mtype == "礼多")
            {
                m_mysql = "select store.store_id,sheet.sheet_content as 托数,store.cs_no as 货主代码,store.whs_code as 仓库代码,store.cs as 货主名称,store.fee_uname as 开单人,b.c_name as 方式,c.cs as 装卸组 from store LEFT JOIN WHBPRO.BASECOLLECT b ON b.c_no=store.beg_type LEFT JOIN (select store_id,sheet_content from ldep_sheetrl  where sheet_no='1040') sheet on sheet.store_id=store.store_id LEFT JOIN PARTNER c ON c.cs_no=store.ys_carryno where store.store_id=" + Arg_StoreID;
            }
            else
            {
                m_mysql = "select store.whs_code as 装柜地点,store.cs as 货主名称,store.ys_carryno as ISO,store.in_volume as 体积,store.ys_cs as 船公司,store.burden_plase as 工作品名,store.ship as 船名,store.in_traffic_no as 航次,store.shiptime as 船期,store.cust_no as Booking_no from store where store.store_id=" + Arg_StoreID;
            }
            if (arg_dtype == "礼多")
            {
                // The detail SQL starts with ';' so it can be appended directly to the master SQL.
                // Per-piece volume is length times width times height divided by 1,000,000, so
                // 100, 50 and 40 give 0.2; piece weight is PACK_KIND times P_BOX divided by 1000,
                // so 2500 and 4 give 10. DECODE maps REMARK2 '1' to 是 and '0' (or null) to 否, and
                // other values to null.
                d_mysql = @";select storedetail.commodity_descp as 货名,storedetail.spec as 规格,(storedetail.WHS_LONG * storedetail.WHS_WIDTH * storedetail.WHS_HIGH / 1000000) as 每件体积, 
                         storedetail.p_box as 件数,(storedetail.pack_kind * storedetail.p_box / 1000) as 件重,storedetail.mark_no as 右唛,store.cs_no as 货主代码,store.whs_code as 仓库代码,store.cs as 货主名称,storedetail.remark7 as 警惕性物品,
                         DECODE(nvl(storedetail.remark2, '0'),'1','是','0','否') as 危险品属性, storedetail.pallet_no as 提单号,cm.NAME as 商品类型,pallet.PALLET_SHOW_NO as 托号 from storedetail join store on store.store_id=storedetail.store_id LEFT JOIN P_PALLET pallet ON storedetail.PALLET_ID = pallet.PALLET_ID
                        left join (r_commodity_info ci join (select * from p_commodity_category start with pc_id=101 connect by prior pc_id =p_id) cm on cm.pc_id=ci.pc_id) on storedetail.goodsno=ci.commodity_no and store.org_id=ci.org_id where storedetail.store_id=" + Arg_StoreID;
            }
            else
            {
                d_mysql = ";select storedetail.commodity_descp as 货名,storedetail.pack_kind*storedetail.p_box as 货量,store.whs_code as 装柜地点,store.cs as 货主名称,store.ys_carryno as ISO,store.in_volume as 体积,store.ys_cs as 船公司,store.burden_plase as 工作品名,store.ship as 船名,store.in_traffic_no as 航次,store.shiptime as 船期,store.cust_no as Booking_no,left(ci.c_name,2) as PACN_CODE from storedetail join store on store.store_id=storedetail.store_id left join battrack_storage bs on bs.track_id=storedetail.track_id left join (r_commodity_info ci join (select * from p_commodity_category start with pc_id=101 connect by prior pc_id =p_id) cm on cm.pc_id=ci.pc_id) on storedetail.ys_goodsno=ci.commodity_no and store.org_id=ci.org_id where storedetail.store_id=" + Arg_StoreID;
            }
            return BaseOp.ReturnDataSet(m_mysql + d_mysql);
        }

        #endregion

        #region 新建拆单
        /// <summary>
        /// 获取整票数据(新建拆单专用)
        /// </summary>
        /// <param name="arg_intype"></param>
        /// <returns></returns>
        public DataSet AddSplitRow(String arg_intype)
        {
            // Creates a new split document as five tables in the order header, detail, two fee
            // tables and sd_pallet, matching SaveSplitData's indexes. Each query uses rownum<=0,
            // so it returns no rows but gives the table its columns; literal '' or 0 columns take
            // whatever type the database reports for them.
            Int64 v_id = 0;
            DateTime v_dt;

            //数据初始化
            StringBuilder v_sql = new StringBuilder();
            v_sql.Append("select a.ORG_ID,'' as YS_ORDER_NO,0 as STORE_ID,'' as STORE_B,'' as WHS_ADDRESS," +
                         " '' as WHS_NAME,'' as WHS_TYPE,'' as IN_TYPE,'' as LINK_NO,'' as CS,'' as YS_CS,'' as CS_TYPE,'' as CS_CONTACT,'' as CS_NO,'' as CS_TEL,'' as CS_ADDRESS,'' as SHIP," +
                         " '' as ARRIVAL_DESTINATION,'' as ARRIVAL_WAY,'' as ARRIVAL_WAYNO,'' as ARRIVAL_FLY_NO,'' as ARRIVAL_VESSEL,'' as ARRIVAL_VOYAGE,'' as ARRIVAL_TRAIN_NO,'' as ARRIVAL_TRAIN_CARRIAGE," +
                         " '' as LIGHTER_TYPE,'' as ARRIVAL_SHIPNO,0 as LIGHTER_ID,'' as ORDER_NO,'' as IN_STORE_NO,'' as HS_NO,'' as HS_DANJIA,'' as FLY_WAY,'' as CARRIAGE_MODE,'' as SHIP_AGENT," +
                         " '' as IN_SEALNO,'' as IN_PLACE,'' as EI_PLACE,'' as SH_CS,'' as SH_CS_NO,'' as SH_CS_TYPE,'' as SH_CS_CONTACT,'' as SH_CS_ADDRESS,'' as SH_CS_TEL,'' as HAVE_PALLET_QTY,'' as DISABLED_PALLET_QTY, " +
                         " '' as TRANS_ATTRIBUTE,'' as BONDED,'' as INCOME,'' as IS_PRODUCE,'' as SH_VOLUME,'' as SH_LONG,'' as SH_WIDTH,'' as SH_HIGH,'' as BEG_STORE_DATE," +
                         " '' as TRUCK_NUMBER,'' as SH_TRAIN_NO,'' as SH_TRAIN_CARRIAGE,'' as SH_INVOICE,'' as SH_INVOICE_EXPLAIN,'' as SH_INVOICE_DESCP,'' as CO_CUSTOM,'' as CO_CUSTOM_NO," +
                         " '' as CO_CUSTOM_TYPE,'' as CO_CUSTOM_ADDRESS,'' as CO_CUSTOM_CONTACT,'' as CO_CUSTOM_TEL,'' as VERIFY_STORE_DATE,'' as VERIFY_ORDER_NO,'' as VERIFY_QTY," +
                         " '' as ACTUAL_QTY,'' as ABNORMAL_QTY,'' as END_STORE_DATE,'' as VERIFY_NO,'' as VERIFY_REQUEST,'' as VERIFY_USER,'' as VERIFY_USER_TEL,'' as VERIFY_DATE,'' as REMARK," +
                         " '' as REMARK1,'' as REMARK2,'' as REMARK3,'' as REMARK4,'' as REMARK5,'' as REMARK6,'' as REMARK7,'' as REMARK8,'' as REMARK9,'' as REMARK10,'' as COMPLETE,'' as BURDEN_PLASE," +
                         " '' as IN_VOLUME,'' as IN_WEIGHT,'' as IN_WEIGHTC,'' as ORDER_TYPE,'' as ORDER_ID,'' as CO_CUSTOMID,1 as IS_CHARGE,'' as COORDER_NO,2 as COORDER_APR,'' as COORDER_USER,'' as COORDER_DATE,'' as COORDER_REMARK,''as COORDER_IS ,'' as CUST_NO ,'' as CZ_ADDRESS ,'' as CZ_CONTACT ,'' as CZ_ISGZ,a.CREATE_TIME,a.CREATE_ID,a.CREATE_DEPT,a.CREATE_DEPTID,a.CREATE_USERID,a.APPROVE,a.DEL_FLAG,a.WHS_CODE  from store a where rownum<=0");
            v_sql.Append(";select a.ORG_ID as ORG_ID,'' as STORE_ID,'' as PALLET_NO,a.YS_GOODSNO as SHEET_NO,a.YS_GOODSNO,a.CM_CODE,a.ALL_QTY,a.ALL_WEIGHT,a.ALL_VOLUME,a.MARK_NO,a.COM_REMARK,a.STORE_DETAIL_ID,a.UNIT as UNIT,a.IN_QTY,a.CHECK_QTY,a.PACK_KIND as P_WEIGHT,a.P_BOX " +
                         ",a.IN_UNIT_RATE as IN_NUM,a.REMARK as PRT_POS,a.S_NO,a.LOT_NO,a.YS_DECLARE_NO,a.PASS_NO,a.ENTRUST_CODE,'' as COMMODITY_DESCP,'' as GOODSNO,'' as PACK_CODE from storedetail a where rownum<=0");
            // Both fee tables here carry only three columns, with FeeDSheetID aliased as ORG_ID,
            // unlike the full schema AddRow builds.
            v_sql.Append(";select FeeDSheetID as ORG_ID,'' as STORE_ID,FeeCode from fee_d where rownum<=0");
            v_sql.Append(";select FeeDSheetID as ORG_ID,'' as STORE_ID,FeeCode from fee_d where rownum<=0");
            v_sql.Append(";select * from sd_pallet where rownum<=0");
            DataSet v_set = BaseOp.ReturnDataSet(v_sql.ToString());
            // The header row receives the same defaults as AddRow, and the detail, fee and pallet
            // tables start empty.
            DataRow v_row = v_set.Tables[0].NewRow();
            v_id = BaseOp.GetTableId("store"); 
            v_dt = BaseOp.GetServerDateTime();
            v_row["STORE_ID"] = v_id;
            v_row["WHS_TYPE"] = "Z"; 
            v_row["CREATE_TIME"] = v_dt;
            v_row["CREATE_ID"] = BaseOp.Username;
            v_row["CREATE_DEPT"] = BaseOp.Dept;
            v_row["CREATE_DEPTID"] = BaseOp.Deptid;
            v_row["CREATE_USERID"] = BaseOp.Userid;
            v_row["ORG_ID"] = BaseOp.Orgid;
            v_row["BEG_STORE_DATE"] = v_dt.ToString("yyyy-MM-dd");
            v_row["APPROVE"] = "1";
            v_row["IN_TYPE"] = arg_intype;
            v_row["WHS_NAME"] = "LT点库";
            v_row["CS"] = "";
            v_row["DEL_FLAG"] = "0";
            v_row["ORDER_NO"] = "";
            v_row["HS_NO"] = "";
            v_row["HS_DANJIA"] = "0";
            if (BaseOp.whs.Rows.Count == 1)
            {
                v_row["WHS_CODE"] = BaseOp.whs.Rows[0]["WHS_CODE"];
            }
            v_set.Tables[0].Rows.Add(v_row);

            return v_set;
        }

        /// <summary>
        /// 获取整票数据(检索拆单专用)
        /// </summary>
        /// <param name="Arg_StoreID"></param>
        /// <returns></returns>
        public DataSet RetrieveSplitRow(Int64 Arg_StoreID)
        {
           // Loads a saved split document in the same order as AddSplitRow: the four RetrieveRow
           // queries plus the sd_pallet rows. The fourth statement has no trailing ';' because the
           // fifth begins with one.
           StringBuilder mySql = new StringBuilder();
           //入仓信息
           mySql.Append("select * from store where store_id=" + Arg_StoreID + " order by store_id; ");
           //入仓明细
           mySql.Append("select * from storedetail where store_id=" + Arg_StoreID + " order by pre_type,store_detail_id; ");
           //费用信息
           mySql.Append("select * from fee_d where store_id=" + Arg_StoreID + " order by feedsheetid,feecode;");
           mySql.Append("select * from fee_d where store_id=" + Arg_StoreID + " order by store_id");
           //托盘信息
           mySql.Append(";select * from sd_pallet where store_id=" + Arg_StoreID);
           return BaseOp.ReturnDataSet(mySql.ToString());
        }

        /// <summary>
        /// 保存数据(新建拆单专用)
        /// </summary>
        /// <param name="Arg_Set"></param>
        /// <returns></returns>
        public int SaveSplitData(DataSet Arg_Set)
        {
            // Same save flow as SaveData, with a fifth table written to sd_pallet keyed by
            // pallet_id; stock refresh still depends only on whether detail lines produced SQL.
            int v_flag = 0;
            StringBuilder mysql = new StringBuilder();
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "store", "STORE_ID"));//保存store
            string v_sql=BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "storedetail", "PRE_ID");
            mysql.Append(v_sql);//保存storedetail
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[2], "fee_d", "PAY_RULE_ID"));//保存fee_d
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[3], "fee_d", "PAY_RULE_ID"));
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[4], "sd_pallet", "pallet_id")); //保存sd_pallet
            if (mysql.Length > 0)
            {
                v_flag = BaseOp.ExcSql(mysql.ToString());
                if (v_flag > 0)
                {
                    Arg_Set.AcceptChanges();
                    if (v_sql.Length > 0)
                    { 
                        CallCommonService o_CommonService = new CallCommonService();
                        Int64 arg_store_id = Convert.ToInt64(Arg_Set.Tables[0].Rows[0]["STORE_ID"]);
                        o_CommonService.UpdateStorage(arg_store_id);
                    }
                    BaseOp.OpenSaved();
                }
            } 
            return v_flag;
        }
        #endregion


        #region 寄存
        /// <summary>
        /// 新建寄存—计算仓租
        /// </summary>
        /// <returns></returns>
        public DataSet AddWhsDayhFee()
        {
           // Builds an empty three-table set in the order header, fee_d and fee_stockage, matching
           // SaveWhsDayhFee. Unlike AddSplitRow, no header row is added, so the caller must add
           // and fill one before saving.
           StringBuilder v_sql = new StringBuilder();
           v_sql.Append("select a.ORG_ID,'' as YS_ORDER_NO,0 as STORE_ID,'' as STORE_B,'' as WHS_ADDRESS," +
                        " '' as WHS_NAME,'' as WHS_TYPE,'' as IN_TYPE,'' as LINK_NO,'' as CS,'' as YS_CS,'' as CS_TYPE,'' as CS_CONTACT,'' as CS_NO,'' as CS_TEL,'' as CS_ADDRESS,'' as SHIP," +
                        " '' as ARRIVAL_DESTINATION,'' as ARRIVAL_WAY,'' as ARRIVAL_WAYNO,'' as ARRIVAL_FLY_NO,'' as ARRIVAL_VESSEL,'' as ARRIVAL_VOYAGE,'' as ARRIVAL_TRAIN_NO,'' as ARRIVAL_TRAIN_CARRIAGE," +
                        " '' as LIGHTER_TYPE,'' as ARRIVAL_SHIPNO,0 as LIGHTER_ID,'' as ORDER_NO,'' as IN_STORE_NO,'' as HS_NO,'' as HS_DANJIA,'' as FLY_WAY,'' as CARRIAGE_MODE,'' as SHIP_AGENT," +
                        " '' as IN_SEALNO,'' as IN_PLACE,'' as EI_PLACE,'' as SH_CS,'' as SH_CS_NO,'' as SH_CS_TYPE,'' as SH_CS_CONTACT,'' as SH_CS_ADDRESS,'' as SH_CS_TEL,'' as HAVE_PALLET_QTY,'' as DISABLED_PALLET_QTY, " +
                        " '' as TRANS_ATTRIBUTE,'' as BONDED,'' as INCOME,'' as IS_PRODUCE,'' as SH_VOLUME,'' as SH_LONG,'' as SH_WIDTH,'' as SH_HIGH,'' as BEG_STORE_DATE," +
                        " '' as TRUCK_NUMBER,'' as SH_TRAIN_NO,'' as SH_TRAIN_CARRIAGE,'' as SH_INVOICE,'' as SH_INVOICE_EXPLAIN,'' as SH_INVOICE_DESCP,'' as CO_CUSTOM,'' as CO_CUSTOM_NO," +
                        " '' as CO_CUSTOM_TYPE,'' as CO_CUSTOM_ADDRESS,'' as CO_CUSTOM_CONTACT,'' as CO_CUSTOM_TEL,'' as VERIFY_STORE_DATE,'' as VERIFY_ORDER_NO,'' as VERIFY_QTY," +
                        " '' as ACTUAL_QTY,'' as ABNORMAL_QTY,'' as END_STORE_DATE,'' as VERIFY_NO,'' as VERIFY_REQUEST,'' as VERIFY_USER,'' as VERIFY_USER_TEL,'' as VERIFY_DATE,'' as REMARK," +
                        " '' as REMARK1,'' as REMARK2,'' as REMARK3,'' as REMARK4,'' as REMARK5,'' as REMARK6,'' as REMARK7,'' as REMARK8,'' as REMARK9,'' as REMARK10,'' as COMPLETE,'' as BURDEN_PLASE," +
                        " '' as IN_VOLUME,'' as IN_WEIGHT,'' as IN_WEIGHTC,'' as ORDER_TYPE,'' as ORDER_ID,'' as CO_CUSTOMID,1 as IS_CHARGE,'' as COORDER_NO,2 as COORDER_APR,'' as COORDER_USER,'' as COORDER_DATE,'' as COORDER_REMARK,''as COORDER_IS ,'' as CUST_NO ,'' as CZ_ADDRESS ,'' as CZ_CONTACT ,'' as CZ_ISGZ  from store a where rownum<=0");
           v_sql.Append(";select * from fee_d where rownum<=0");
           // The stockage table has FeeDSheetID aliased as ORG_ID, STORE_ID and empty VOLUME and
           // WEIGHT columns.
           v_sql.Append(";select FeeDSheetID as ORG_ID,STORE_ID,'' as VOLUME,'' as WEIGHT from fee_stockage where rownum<=0");
           return BaseOp.ReturnDataSet(v_sql.ToString());
        }
        /// <summary>
        /// 检索寄存数据
        /// </summary>
        /// <param name="arg_where"></param>
        /// <returns></returns>
        public DataSet RetrieveWhsDayhFee(string arg_where)
        { 
           StringBuilder v_sql = new StringBuilder();
           // arg_where is placed after an AND in the first query and after a bare WHERE in the
           // second, so it must be a plain condition that resolves in both; the first query reads
           // fee_stockage unaliased, while the second has fd, fs, st, cs, oi and p in scope.
           // rownum<=1 limits the first table to a single row.
           v_sql.Append(@"select * from fee_stockage where rownum<=1 and " + arg_where);
           // The fee rows come from jiekou.fee_d and the partner names from carinfo.partner, and
           // are joined back to fee_stockage and store by org and store id.
           v_sql.Append(@";select fd.*,cs.cs_no,p.PARA_NAME1 as car_attribute_descp,st.beg_type,oi.cs_no as CO_CUSTOM_NO,oi.cs as CO_CUSTOM,fs.p_id as P_ID,fs.s_id as S_ID,fs.T_ID as T_ID 
                            from jiekou.fee_d fd left join fee_stockage fs on fs.org_id=fd.org_id and fs.store_id=fd.store_id
                            left join store st on st.org_id=fd.org_id and st.store_id=fd.store_id  left join carinfo.partner cs on st.cs_id=cs.cs_id
                             left join carinfo.partner oi on st.CO_CUSTOMID=oi.cs_id left join partnercescension p on p.dept_id=oi.cs_id
                            where "+ arg_where);
           
           DataSet v_set = BaseOp.ReturnDataSet(v_sql.ToString());
           return v_set;
        }

        /// <summary>
        /// 保存数据(保存寄存)
        /// </summary>
        /// <param name="Arg_Set"></param>
        /// <returns></returns>
        public int SaveWhsDayhFee(DataSet Arg_Set)
        {
            // Saves header, fee rows and the stockage row as one batch; unlike SaveData, no stock
            // refresh or OpenSaved follows a successful save.
            int v_flag = 0;
            StringBuilder mysql = new StringBuilder();
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "store", "STORE_ID"));//保存store
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "fee_d", "PAY_RULE_ID"));//保存fee_d

            // fee_stockage is keyed by STORE_ID, so one stockage row per store is assumed by the
            // save.
            mysql.Append(BaseOp.ReturnSaveSql(Arg_Set.Tables[2], "fee_stockage", "STORE_ID")); //保存fee_stockage
             
            if (mysql.Length > 0)
            {
                v_flag = BaseOp.ExcSql(mysql.ToString());
                if (v_flag > 0)
                {
                    Arg_Set.AcceptChanges(); 
                }
            } 
            return v_flag;
        }

        #region 计费方案变更
        /// <summary>
        /// 修改数量
        /// </summary>
        /// <param name="arg_trackidlist"></param>
        public void UpateChangeQty(string arg_trackidlist)
        {
            // Runs the GetChangeQty template once per id separated by ';', each as its own ExcSql
            // call whose result is ignored; earlier ids are already applied if a later statement
            // fails.
            string[] arg_trackids = arg_trackidlist.Split(';');
            string sql;
            foreach (string s in arg_trackids)
            {
                sql = string.Format(StoreSql.GetChangeQty, s);
                BaseOp.ExcSql(sql);
            }
        }

        /// <summary>
        /// 获取货主最早进仓的日期
        /// </summary>
        public DateTime GetMinIndate(string arg_csname)
        {
            // Falls back to the local current time when the query returns no row.
            DateTime ret = DateTime.Now;

            string sql = StoreSql.GetMinindate;
            // The template takes the customer name as {0}, with its quotes doubled, and the
            // current org as {1}.
            sql = string.Format(sql, arg_csname.Replace("'", "''"), BaseOp.Orgid);
            DataTable Dt = BaseOp.ReturnDataTable(sql);
            if (Dt.Rows.Count > 0)
            {
                // Only the first returned row is used.
                ret = Convert.ToDateTime(Dt.Rows[0]["BEG_STORE_DATE"]);
            }
            return ret;
        }
        #endregion
        #endregion

        #region 特殊需求定制
        /// <summary>
        /// 获取Tip提货建议
        /// </summary>
        /// <param name="csid"></param>
        /// <param name="arg_table"></param>
        /// <returns></returns>
        public DataTable OutTips(string csid,DataTable arg_table)
        {
            // Collects the non-empty PALLET_NO values into a quoted, comma-separated list; rows
            // "P1", "" and "P'2" give 'P1','P''2'.
            string v_sheetno = "";
            string str;
            foreach (DataRow dr in arg_table.Rows)
            {
                str = dr["PALLET_NO"].ToString();
                if (str != "")
                {
                    if (v_sheetno == "")
                        v_sheetno = "'" + str.Replace("'", "''") + "'";
                    else
                        v_sheetno = v_sheetno + "," + "'" + str.Replace("'", "''") + "'";
                }
            }
            // With no pallet numbers the list becomes a single empty literal, so the IN clause
            // stays syntactically valid.
            if (v_sheetno == "")
                v_sheetno = "''";
            // Returns non-deleted tips for the customer whose TIPS_NO is linked to one of the
            // pallets; csid is concatenated as raw text and must be numeric.
            string v_sql = @"select * from tc_drivertipsrl where DEL_FLAG=0 and cs_id=" + csid + @"
                and TIPS_NO in (select TIPS_NO from tc_trackdrivertipsrl where DEL_FLAG=0 and PALLET_NO in (" + v_sheetno + @"))";
            return BaseOp.ReturnDataTable(v_sql);
        }
        #endregion
    }
}
