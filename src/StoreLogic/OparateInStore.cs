using System;
using System.Text;
using System.Data;
using BaseClient;
using System.Windows.Forms;
using System.Diagnostics;

namespace StoreLogic
{
    public class OparateInStore
    {
        private static string EscapeSql(string arg_value)
        {
            return arg_value == null ? null : arg_value.Replace("'", "''");
        }

        public int IsExistbillno(string Arg_billno)
        {
            // The follow number is bound as @p0 and the session org id is appended as a number.
            // NOLOCK reads uncommitted rows, so a concurrent save may or may not be counted.
            StringBuilder _sqlbuilder = new StringBuilder("SELECT COUNT(1) CNT FROM  WMS_St_StoreDetail  (NOLOCK)  WHERE   F_FOLLOWNO =");
            _sqlbuilder.Append("@p0 ");
            _sqlbuilder.Append("AND F_ORGID=");
            _sqlbuilder.Append(BaseOp.Orgid);
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString(), Arg_billno));
        }

        public int IsExistsealno(string Arg_sealno)
        {
            StringBuilder _sqlbuilder = new StringBuilder("SELECT COUNT(1) CNT FROM  WMS_St_StoreDetail  (NOLOCK)  WHERE  F_F1=");
            _sqlbuilder.Append("@p0 ");
            _sqlbuilder.Append("AND F_ORGID=");
            _sqlbuilder.Append(BaseOp.Orgid);
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString(), Arg_sealno));
        }

        public int IsExistCarriageno(string Arg_orderno)
        {
            StringBuilder _sqlbuilder = new StringBuilder("SELECT COUNT(1) CNT FROM  WMS_St_StoreDetail  (NOLOCK)  WHERE  F_F2=");
            _sqlbuilder.Append("@p0 ");
            _sqlbuilder.Append("AND F_ORGID=");
            _sqlbuilder.Append(BaseOp.Orgid);
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString(), Arg_orderno));
        }

        public int IsExistinstoreno(string Arg_instoreno)
        {
            StringBuilder _sqlbuilder = new StringBuilder("SELECT COUNT(1) CNT FROM  WMS_St_StoreDetail  (NOLOCK)  WHERE  F_F3=");
            _sqlbuilder.Append("@p0 ");
            _sqlbuilder.Append("AND F_ORGID=");
            _sqlbuilder.Append(BaseOp.Orgid);
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString(), Arg_instoreno));
        }

        public int IsExistsBinno(int arg_whsid, string arg_binno)
        {
            StringBuilder _sbsql = new StringBuilder("SELECT COUNT(1) CNT FROM dbo.WM_Bin WITH (NOLOCK) WHERE F_WHSID=");
            _sbsql.Append(arg_whsid);
            _sbsql.Append("AND f_binno='");
            _sbsql.Append(EscapeSql(arg_binno));
            _sbsql.Append("'");
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sbsql.ToString()));
        }

        public int IsExistStoredetail(long arg_storeid)
        {
            StringBuilder _sbsql = new StringBuilder("SELECT COUNT(1) CNT FROM WMS_St_StoreDetail WITH (NOLOCK) WHERE F_StoreID = ");
            _sbsql.Append(arg_storeid);
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sbsql.ToString()));
        }

        public int IsExistLotno(string Arg_lotno)
        {
            // The IF EXISTS form always returns 0 or 1. The level must be at least 200 and below
            // 300.
            StringBuilder _sqlbuilder = new StringBuilder("IF EXISTS (SELECT F_level FROM dbo.Fee_Operation WITH (NOLOCK) WHERE F_OPID = "); 
            _sqlbuilder.Append(Arg_lotno);
            _sqlbuilder.Append(" AND f_level >= 200 AND f_level < 300 AND f_orgid  = ");
            _sqlbuilder.Append(BaseOp.Orgid);
            _sqlbuilder.Append(" ) select 1 else select 0");
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString()));
        }

        /// <summary>
        /// Returns "0" when the bill is missing or has no approve date.
        /// </summary>
        public string isApprove(long arg_ID)
        {
            StringBuilder _sqlbuilder = new StringBuilder("SELECT F_APPROVE_1 FROM WMS_St_StoreDetail WITH (NOLOCK) WHERE F_StoreID=");
            _sqlbuilder.Append(arg_ID);
            return BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString());
        }

        public string isSaccount(long arg_ID)
        {
            // A NULL F_saccount reads as 0, the same as a missing bill.
            StringBuilder _sqlbuilder = new StringBuilder("SELECT Isnull(F_saccount,0) FROM WMS_St_StoreDetail WITH (NOLOCK) WHERE F_StoreID=");
            _sqlbuilder.Append(arg_ID);
            return BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString());
        }

        public int Approve(long arg_ID, string arg_approve)
        {
            // arg_approve is the column number, so f_approve_N for N from 1 to 5. Approving "1"
            // clears the operator name. Style 120 cut to 10 characters stores only the date.
            string _name = BaseOp.Username;
            if (arg_approve == "1")
            {
                _name = "";
            }
            StringBuilder _sqlbuilder = new StringBuilder("update WMS_St_StoreDetail set f_approve_"); 
            _sqlbuilder.Append(arg_approve);
            _sqlbuilder.Append("=");
            _sqlbuilder.Append("convert(varchar(10),getdate(),120),f_Operator='"); 
            _sqlbuilder.Append(EscapeSql(_name));
            _sqlbuilder.Append("' where f_StoreID=");
            _sqlbuilder.Append(arg_ID);
            return BaseClient.BaseOp.ExcStr(_sqlbuilder.ToString());
        }

        public int isAffirm(long arg_ID)
        {
            // The value comes back only when it is 0 or 8, and ReturnValu gives "0" when no row
            // matches, so 0 covers both that case and an affirm value of 0.
            StringBuilder _sbsql = new StringBuilder("SELECT ISNULL(f_Affirm,-1) FROM WMS_St_StoreDetail WITH (NOLOCK) WHERE F_StoreID=");
            _sbsql.Append(arg_ID);
            _sbsql.Append(" AND F_Affirm IN(0,8)");
            return int.Parse(BaseClient.BaseOp.ReturnValu(_sbsql.ToString()));
        }

        public int IsOutWhs(string arg_trackid)
        {
            StringBuilder _sbsql = new StringBuilder("select count(*) from wm_intransit (nolock) where f_totalqty<0 and f_trackid=");
            _sbsql.Append(arg_trackid);
            return (int.Parse(BaseClient.BaseOp.ReturnValu(_sbsql.ToString())));
        }

        public int IsBillOutWhs(string arg_StoreID)
        {
            StringBuilder _sbsql = new StringBuilder("SELECT COUNT(*) FROM dbo.WM_InTransit WITH (NOLOCK) WHERE F_StoreID=");
            _sbsql.Append(arg_StoreID);
            return (int.Parse(BaseOp.ReturnValu(_sbsql.ToString())));
        }

        /// <summary>
        /// Column names must match the database columns (case-insensitively) to be saved;
        /// ReturnSaveSql ignores the rest. The column type decides how a value is written: f_whsid
        /// is String, so it is written quoted.
        /// </summary>
        public void IniStore(DataTable arg_table)
        {
            arg_table.Columns.Add("f_orgid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_StoreID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_csid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_shipperid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_consigneeid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_whsid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_forwarderid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_currency", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F1", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F2", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F3", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_F4", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F5", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_ToWhs", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F6", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F7", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F8", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F9", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F10", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_type", System.Type.GetType("System.String"));
            // This column is DateTime, and AddRow stores a "yyyy-MM-dd" string in it. The string
            // is converted to midnight of that day, so SqlValue later writes it with a 00:00:00
            // time.
            arg_table.Columns.Add("f_Approve_1", System.Type.GetType("System.DateTime"));
            arg_table.Columns.Add("f_Approve_2", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Approve_3", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Approve_4", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Approve_5", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Operator_1", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Operator_2", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Operator_3", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Operator_4", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Operator_5", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_retnoteid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F11", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F12", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F13", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F14", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F15", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F16", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F17", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F18", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F19", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F20", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Affirm", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_loaddate", System.Type.GetType("System.DateTime"));

            arg_table.Columns.Add("f_saccount", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_aaccount", System.Type.GetType("System.Int32"));

            #region 增加列
            arg_table.Columns.Add("F_No5068", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_N4008", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5080", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5090", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5100", System.Type.GetType("System.Int32"));
            #endregion
            arg_table.Columns.Add("F_No4902", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_userid", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_DeptID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_creator", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_dept", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No4992", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No4998", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No4954", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5040", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5048", System.Type.GetType("System.String"));
        }

        public int UpdateStoreToPd(string arg_orgid, DataRow arg_row)
        {
            // There is one WM_PD row per follow number and org: an existing row is updated in
            // place, otherwise a new row gets a counter id. A NULL follow number is looked up as
            // an empty string.
            string _followno = arg_row["F_FollowNo"] == DBNull.Value ? "" : arg_row["F_FollowNo"].ToString();
            StringBuilder _sbsql = new StringBuilder();
            _sbsql.Append("SELECT * FROM dbo.WM_PD  WHERE F_followno='");
            _sbsql.Append(EscapeSql(_followno));
            _sbsql.Append("' AND f_orgid=");
            _sbsql.Append(arg_orgid);
            DataTable _table = BaseClient.BaseOp.ReturnDataTable(_sbsql.ToString());
            DataRow _newrow = null;
            if (_table.Rows.Count > 0)
            {
                _newrow = _table.Rows[0];
            }
            else
            {
                _newrow = _table.NewRow();
                _newrow["F_PDID"] = BaseOp.GetTableId("dbo.WM_PD");
                _table.Rows.Add(_newrow);
            }
            if (_newrow != null)
            {
                _newrow["f_orgid"] = arg_orgid;
                _newrow["F_FollowNo"] = arg_row["F_FollowNo"];
                _newrow["f_customerid"] = arg_row["f_customerid"];
                _newrow["f_Whsid"] = arg_row["f_Whsid"];
                _newrow["f_creator"] = arg_row["f_operator_1"];
                _newrow["f_userid"] = arg_row["f_userid"];
                _newrow["f_qty"] = arg_row["f_qty"];
                _newrow["f_net"] = arg_row["f_net"];
                _newrow["f_weight"] = arg_row["f_weight"];
                _newrow["f_F2"] = arg_row["f_F2"];
                // Track number and track id are reset to 0 on every call, including on existing
                // rows.
                _newrow["F_TrackNO"] = 0;
                _newrow["F_TrackID"] = 0;
                _newrow["f_approve_1"] = arg_row["f_approve_1"];
                _newrow["f_F3"] = arg_row["f_F3"];
                _newrow["f_F4"] = arg_row["f_F4"];
                _newrow["F_No5068"] = arg_row["F_No5068"];
                _newrow["F_No5080"] = arg_row["F_No5080"];
                _newrow["f_Whsid"] = arg_row["f_Whsid"];
                _newrow["f_volume"] = arg_row["f_volume"];
                _newrow["f_tare"] = arg_row["f_tare"];
                // These fields move up by one: F_No5028 goes to F_No5029 and so on. SetItem maps
                // them back the other way.
                _newrow["F_No5029"] = arg_row["F_No5028"];
                _newrow["F_No5031"] = arg_row["F_No5030"];
                _newrow["F_No5033"] = arg_row["F_No5032"];
                _newrow["f_type"] = "0";
                // Loaded rows start Unchanged. Assigned fields whose value did not change produce
                // no SET entry, and when nothing differs no update is sent.
                return BaseClient.BaseOp.PublicSaveData(_table, "dbo.WM_PD", "F_PDID");
            }
            return 0;
        }

        public void IniStoredetail(DataTable arg_table)
        {
            arg_table.Columns.Add("F_DetailID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_StoreID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_lotid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_goodsid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_manuid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Pallettype", System.Type.GetType("System.String"));

            arg_table.Columns.Add("f_Calculateqty", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_Price7", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_Price7U", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Pallettypeqty", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_Price7id", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_F7", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F10", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_ptqty", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_qty", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_qtyU", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_net", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_netU", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_gross", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_tare", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_tareU", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_weightU", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_volume", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_F1", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F2", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_weight", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("f_volumeU", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Discrepancy", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_F3", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_itemold", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_toareaid", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_ct", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_F6", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F9", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F11", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_VastID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("f_F13", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F14", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_remark", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_F15", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_itmp", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_OPID", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_OPID2", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_OPID3", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_csid", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_saccount", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_aaccount", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No4992", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5046", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5060", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_FeeCalc", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_No5028", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5030", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5032", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_N4005", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_N4006", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5064", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5066", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("f_type", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_OrderID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_PDID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_TrackNO", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_TrackID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_TrackN0", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_ChargeAbleWeight", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_Feeqty", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_FollowNo", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_customerid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_operator_1", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_creator", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_userid", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_approve_1", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_F4", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5068", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_No5080", System.Type.GetType("System.String"));
            arg_table.Columns.Add("f_Whsid", System.Type.GetType("System.String"));
        }

        public void IniFee_D(DataTable arg_table)
        {
            arg_table.Columns.Add("F_ClientID", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_LOTID1", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_OPID", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_StoreID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_Csid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Whsid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_TrackN0", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_ExecDate", System.Type.GetType("System.DateTime"));
            arg_table.Columns.Add("F_Creator", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_DeptName", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_Deptid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Userid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_orgid", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_CreateTime", System.Type.GetType("System.DateTime"));
            arg_table.Columns.Add("F_Amount", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_BillType", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_PackType", System.Type.GetType("System.String"));
            arg_table.Columns.Add("F_DetailID", System.Type.GetType("System.Int64"));
            arg_table.Columns.Add("F_Palletqty", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Grossweight", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_ChargeAbleWeight", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_Volume", System.Type.GetType("System.Decimal"));
            arg_table.Columns.Add("F_Qty", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Changeqty", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Pcounter", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Bcounter", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Creater", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_MCConfirmer", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_MEConfirmer", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_Feeqty", System.Type.GetType("System.Decimal"));
            #region 增加列
            arg_table.Columns.Add("F_No5029", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5031", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5033", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_N4004", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_N4000", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5045", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5047", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_N4010", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No4992", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5046", System.Type.GetType("System.Int32"));
            arg_table.Columns.Add("F_No5060", System.Type.GetType("System.Int32"));
            #endregion
        }

        /// <summary>
        /// The four tables must stay in this order, because SaveData reads them by position. The
        /// head id is taken from the counter now and is used up even if the bill is never saved.
        /// </summary>
        public DataSet AddRow(string arg_intype)
        {
            long _tableid = 0;
            DateTime _datetime;
            DataSet _set = new DataSet();
            DataTable _Tablestore = new DataTable();
            DataTable _Tablestoredetail = new DataTable();
            DataTable _tableAfee = new DataTable();
            DataTable _tableBfee = new DataTable();
            IniStore(_Tablestore);
            IniStoredetail(_Tablestoredetail);
            IniFee_D(_tableAfee);
            IniFee_D(_tableBfee);
            _set.Tables.Add(_Tablestore);
            _set.Tables.Add(_Tablestoredetail);
            _set.Tables.Add(_tableAfee);
            _set.Tables.Add(_tableBfee);
            DataRow _rowAhead = _Tablestore.NewRow();
            _tableid = BaseOp.GetTableId("dbo.WMS_St_StoreDetail");
            // Load and approve dates come from the server clock, not the client's. The approve
            // date keeps only the date part.
            _datetime = BaseOp.GetServerDateTime();
            _rowAhead["F_StoreID"] = _tableid;
            _rowAhead["f_type"] = "0";
            _rowAhead["f_loaddate"] = _datetime;
            _rowAhead["f_creator"] = BaseOp.Username;
            _rowAhead["f_dept"] = BaseOp.Dept;
            _rowAhead["f_DeptID"] = BaseOp.Deptid;
            _rowAhead["f_userid"] = BaseOp.Userid;
            _rowAhead["f_orgid"] = BaseOp.Orgid;
            _rowAhead["f_Approve_1"] = _datetime.ToString("yyyy-MM-dd");
            _rowAhead["F_retnoteid"] = "1";
            _rowAhead["F_No4992"] = "0";
            _rowAhead["F_No4998"] = "0";
            _rowAhead["F_No4954"] = arg_intype;
            _rowAhead["F_F4"] = "在建";
            _rowAhead["F_No5040"] = "0";
            _rowAhead["F_No5048"] = "入库";
            _rowAhead["F_No4902"] = 0;
            // The warehouse is preset only when the user has exactly one warehouse.
            if (BaseOp.whs.Rows.Count == 1)
            {
                _rowAhead["f_whsid"] = BaseOp.whs.Rows[0]["f_whsid"];
            }
            _Tablestore.Rows.Add(_rowAhead);
            return _set;
        }

        /// <summary>
        /// These defaults follow AddRow except that F_No4954 is always "0" and F_No5040 is left
        /// unset; keep the two in step.
        /// </summary>
        public DataRow AddHead(DataTable arg_table)
        {
            long _tableid = 0;
            DateTime _datetime;
            DataRow _rowAhead = arg_table.NewRow();
            _tableid = BaseOp.GetTableId("dbo.WMS_St_StoreDetail");
            _datetime = BaseOp.GetServerDateTime();
            _rowAhead["F_StoreID"] = _tableid;
            _rowAhead["f_type"] = "0";
            _rowAhead["f_loaddate"] = _datetime;
            _rowAhead["f_creator"] = BaseOp.Username;
            _rowAhead["f_dept"] = BaseOp.Dept;
            _rowAhead["f_DeptID"] = BaseOp.Deptid;
            _rowAhead["f_userid"] = BaseOp.Userid;
            _rowAhead["f_orgid"] = BaseOp.Orgid;
            _rowAhead["f_Approve_1"] = _datetime.ToString("yyyy-MM-dd");
            _rowAhead["F_No4992"] = "0";
            _rowAhead["F_retnoteid"] = "1";
            _rowAhead["F_No4998"] = "0";
            _rowAhead["F_No4954"] = "0";
            _rowAhead["F_F4"] = "在建";
            _rowAhead["F_No5048"] = "入库";
            _rowAhead["F_No4902"] = 0;
            if (BaseOp.whs.Rows.Count == 1)
            {
                _rowAhead["f_whsid"] = BaseOp.whs.Rows[0]["f_whsid"];
            }
            arg_table.Rows.Add(_rowAhead);
            return _rowAhead;
        }

        /// <summary>
        /// Datarang "0" limits to the user's own bills, "1" and "2" to the org, "3" to the
        /// department; any other value adds no limit. Each rights filter applies only when the user
        /// has entries in that list, so an empty list means no limit. The caller's clause goes
        /// first and the " and ..." parts follow it, so it must open the WHERE: "where 1=1" gives
        /// "where 1=1 and a.f_orgid=7". All list queries must alias the bill table as "a".
        /// </summary>
        private string CreateWhere(string arg_where)
        {
            StringBuilder _sbwhere = new StringBuilder("");
            switch (BaseOp.Datarang)
            {
                case "0":
                    _sbwhere.Append(" and a.f_userid=" + BaseOp.Userid);
                    break;
                case "1":
                    _sbwhere.Append(" and a.f_orgid=" + BaseOp.Orgid);
                    break;
                case "2":
                    _sbwhere.Append(" and a.f_orgid=" + BaseOp.Orgid);
                    break;
                case "3":
                    _sbwhere.Append(" and a.f_deptid=" + BaseOp.Deptid);
                    break;
            }
            if (BaseClient.GetBaseData.UserCs.Rows.Count > 0)
            {
                _sbwhere.Append(" and a.f_csid in (select  f_nodeid from BS_UserComRight where f_userid=");
                _sbwhere.Append(BaseOp.Userid);
                _sbwhere.Append(")");
            }
            if (BaseClient.GetBaseData.UserWhs.Rows.Count > 0)
            {
                _sbwhere.Append(" and a.f_whsid in (select f_nodeid from  BS_UserWarehouseRight where  f_userid=");
                _sbwhere.Append(BaseOp.Userid);
                _sbwhere.Append(")");
            }
            if (BaseClient.GetBaseData.UserStoretype.Rows.Count > 0)
            {
                _sbwhere.Append(" and a.F_No5048 in( select F_StoreType from  BS_UserStoreType where  f_userid=" + BaseOp.Userid.ToString() + ")");
            }
            return _sbwhere.Insert(0, arg_where).ToString();
        }

        public DataTable InformList(string Arg_where)
        {
            // The row number uses the same order as the final sort. f_defineid1 takes any one
            // outbound bill with the same follow number. F_Z1 joins F_F1/F_F2/F_F3 with '/'.
            StringBuilder _sqlbuilder = new StringBuilder("SELECT  a.f_loaddate,a.f_orgid,f_Affirm,F_No4954,Row_number() OVER (order by a.f_loaddate desc) F_Index,");
            _sqlbuilder.Append(" a.*,c.f_csname,e.f_whsname,p.f_brandname,f_define10 f_operator1,f_defineid10,f_defineid1=(select top 1 f_storeid from WMS_St_StoreDetail(nolock) where F_No5048='出库' and f_followno=a.f_followno),a.f_F1+'/'+f_F2+'/'+f_F3 F_Z1 ");
            _sqlbuilder.Append(" ,z.F_ZDYNAME,z.F_ZDYDEF10,F_lock");
            // Inner joins leave out bills with no matching company or warehouse.
            _sqlbuilder.Append(" FROM WMS_St_StoreDetail a WITH (NOLOCK) JOIN BS_Company c WITH (NOLOCK) ON a.f_csid=c.f_csid");
            _sqlbuilder.Append(" JOIN WM_Whs e WITH (NOLOCK) ON a.f_whsid=e.f_whsid LEFT JOIN [WMS_St_StoreDetailV2] Z WITH (NOLOCK) ON a.F_StoreID=z.F_StoreID");
            _sqlbuilder.Append(" LEFT JOIN WMS_CardexST im ON a.F_StoreID=im.f_billid LEFT JOIN  WMS_Card_Type p WITH (NOLOCK) ON p.F_TypeID=im.F_TypeID "); 
            _sqlbuilder.Append(CreateWhere(Arg_where));
            _sqlbuilder.Append(" order by F_loaddate desc");
            return BaseClient.BaseOp.ReturnDataTable(_sqlbuilder.ToString());
        }

        public DataTable AffirmList(string Arg_where)
        {
            StringBuilder _sqlbuilder = new StringBuilder("SELECT  a.f_loaddate,a.f_orgid,f_Affirm,F_No4954,Row_number() OVER (order by a.f_loaddate desc) F_Index,");
            _sqlbuilder.Append(" a.*,c.f_csname,e.f_whsname,F_lock ");
            _sqlbuilder.Append(" FROM WMS_St_StoreDetail a WITH (NOLOCK)  JOIN BS_Company c WITH (NOLOCK) ON a.f_csid=c.f_csid");
            _sqlbuilder.Append(" JOIN WM_Whs e WITH (NOLOCK) ON a.f_whsid=e.f_whsid  ");
            _sqlbuilder.Append(CreateWhere(Arg_where));
            _sqlbuilder.Append(" order by F_loaddate desc");
            return BaseClient.BaseOp.ReturnDataTable(_sqlbuilder.ToString());
        }

        public DataTable ReturnList(string Arg_where)
        {
            StringBuilder _sqlbuilder = new StringBuilder("SELECT  a.f_loaddate,a.f_orgid,f_Affirm,F_No4954,Row_number() OVER (order by a.f_loaddate desc) F_Index,  ");
            _sqlbuilder.Append(" a.*,p.f_customid,c.f_csname,e.f_whsname,op1.f_operatorname,op2.f_operatorname as f_operatorname2,q1.f_deptname");
            _sqlbuilder.Append(" FROM WMS_St_StoreDetail a WITH (NOLOCK) JOIN BS_Company c WITH (NOLOCK) ON a.f_csid=c.f_csid");
            _sqlbuilder.Append(" JOIN WM_Whs e WITH (NOLOCK) ON a.f_whsid=e.f_whsid ");
            _sqlbuilder.Append(" left join CO_Operator   op1  with(nolock) on a.f_userid=op1.f_userid and a.f_Operator_1=op1.f_operatorid ");
            _sqlbuilder.Append(" left join CO_Operator   op2  with(nolock) on a.f_userid=op2.f_userid and a.f_Operator_2=op2.f_operatorid ");
            _sqlbuilder.Append(" left join CO_Customer   p  with(nolock) on a.f_userid=p.f_userid and a.F_No4954=p.F_ID ");
            _sqlbuilder.Append(" left join CO_Dept   q1  with(nolock) on a.f_userid=q1.f_userid and op1.f_deptid=q1.f_deptid ");
            _sqlbuilder.Append(CreateWhere(Arg_where));
            _sqlbuilder.Append(" order by F_loaddate desc");
            return BaseClient.BaseOp.ReturnDataTable(_sqlbuilder.ToString());
        }

        public DataTable IniWhsList(string Arg_where)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            // Company is a left join here, so bills without a company are still listed.
            _sqlbuilder.Append("SELECT distinct a.f_loaddate,a.f_orgid,f_Affirm,F_No4954,Row_number() OVER (order by a.f_loaddate desc) F_Index,"
                + "a.*,c.f_csname,e.F_whsname1,y.f_brandname,F_lock"
                + " FROM WMS_St_StoreDetail a WITH (NOLOCK) LEFT JOIN BS_Company c WITH (NOLOCK) ON a.f_csid=c.f_csid"
                + " JOIN WM_Whs e WITH (NOLOCK) ON a.f_whsid=e.f_whsid "
                + " LEFT JOIN WMS_CardexST im ON a.F_StoreID=im.f_billid LEFT JOIN  WMS_Card_Type y WITH (NOLOCK) ON y.F_TypeID=im.F_TypeID ");
            _sqlbuilder.Append(CreateWhere(Arg_where));
            _sqlbuilder.Append(" order by F_loaddate desc");
            return BaseClient.BaseOp.ReturnDataTable(_sqlbuilder.ToString());
        }

        /// <summary>
        /// Four result sets come back in the same order AddRow builds them: head, lines, fee A, fee
        /// B.
        /// </summary>
        public DataSet RetrieveRow(long Arg_StoreID)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            _sqlbuilder.Append("SELECT  A.F_STOREID,A.F_RETNOTEID,A.F_ORGID,A.F_CSID, A.F_WHSID,A.F_STYPE,A.F_TYPE, DECINNO=(SELECT F_ID FROM dbo.CO_Customer WITH (NOLOCK) WHERE F_USERID=A.F_USERID AND F_ID=A.F_No4954),A.F_NO4998 ,LOADDATE=CONVERT(VARCHAR(10),A.f_loaddate,120),A.f_loaddate,A.F_REMARK,A.F_F4,"
                + "DECNAME=(SELECT F_NAME FROM dbo.CO_Customer WITH (NOLOCK) WHERE F_USERID=A.F_USERID AND F_ID=A.F_No4954),"
                + "A.F_NO4954,CHANGETOWHSNAME=(SELECT F_WHSName FROM dbo.WM_WHS WITH (NOLOCK) WHERE F_WHSID=A.F_ToWhs),"
                + "A.F_No5034 ,C.F_CSGUID ,B.F_WhsGuid,A.F_NO2436,A.F_NO3164,a.F_No5068,F_F3,F_F1 FROM WMS_St_StoreDetail A WITH (NOLOCK)"
                + " LEFT JOIN DEF_Warehouse B WITH (NOLOCK) ON(B.F_WhsID = A.F_WhsID)"
                + " LEFT JOIN DEF_Company C WITH (NOLOCK) ON (C.F_CsID = A.F_CsID)"
                + " WHERE F_StoreID = ");
            _sqlbuilder.Append(Arg_StoreID);
            // PStatus counts distinct F_VastID values on bills with the same follow number that
            // are not '已打包'; 0 means all are packed.
            _sqlbuilder.Append(" SELECT D.F_GOODSID,D.F_PALLETTYPE,D.F_LOTNO ,D.F_MANUID,D.F_PCOUNTER,D.F_PALLETTYPEQTY,D.F_QTY,D.F_NET,D.F_TARE,D.F_GROSS,"
                + "D.F_WEIGHT,D.F_VOLUME,D.F_TMP,DRR.F_CSNO,DRR.F_CSTYPE,DRR.F_PRICE,DRR.F_PRICEU, "
                + "DRR.F_PRICE2,DRR.F_PRICEU2,DRR.F_PRICE3,DRR.F_PRICEU3,DRR.F_PRICE4,DRR.F_PRICEU4,DRR.F_PRICE5,DRR.F_PRICEU5,"
                + "DRR.F_PRICE6,DRR.F_PRICEU6,DRR.F_PRICE7,DRR.F_PRICEU7,DRR.F_PRICE8,DRR.F_PRICEU8,DRR.F_PRICE9,"
                + "DRR.F_PRICEU9,DRR.F_PRICE10,DRR.F_PRICEU10,DRR.F_PRICE11,DRR.F_PRICEU11,DRR.F_PRICE12,DRR.F_PRICEU12,"
                + "DRR.F_PRICE13,DRR.F_PRICEU13,DRR.F_PRICE14,DRR.F_PRICEU14,DRR.F_PRICE15,DRR.F_PRICEU15,DRR.F_PRICE16,"
                + "DRR.F_PRICEU16,DRR.F_PRICE17,DRR.F_PRICEU17,DRR.F_PRICE18,DRR.F_PRICEU18,DRR.F_PRICE19,DRR.F_PRICEU19,DRR.F_PRICE20,DRR.F_PRICEU20,"
                + "D.F_Remark, D.F_StoreID, D.F_DetailID,C.F_CSGUID,D.F_CT,d.F_No5066,p.f_OrderID, "
                + "DGI.F_GOODSNO,DGI.F_F2,T.F_TYPENAME,DUI.F_UNITNO,DUI.F_UNITNAME,MD.F_MANUNO,MD.F_MANUNAME,"
                + "DT.F_PALLETNAME,DT.F_PALLETNAME2,DBA.F_CSNO,DBA.F_CSTYPE,DRR2.F_REFERENCENO,DRR3.F_REFERENCENO as F_instoreRef, DGI.F_UNITID,DGI.F_UNITPRICE,"
                + "P.F_VastID,P.f_onlinefrom,P.f_onlineto,PStatus=(SELECT COUNT(Distinct F_VastID) FROM WMS_St_StoreDetail M WITH (NOLOCK) INNER JOIN dbo.WMS_St_StoreDetailV2 N WITH (NOLOCK) ON N.F_StoreID = M.F_StoreID WHERE F_Followno=A.F_FollowNo AND F_PDStatus<>'已打包'),D.F_No4998"
                + " FROM WMS_St_StoreDetailV2 P WITH (NOLOCK)"
                + " INNER JOIN WMS_St_StoreDetail A WITH (NOLOCK) ON A.F_StoreID = P.F_StoreID"
                + " INNER JOIN WMS_St_StoreDetailv2 D WITH (NOLOCK) ON D.F_DetailID = P.F_DetailID"
                + " LEFT JOIN DEF_Company C WITH (NOLOCK) ON C.F_CsID = A.F_CsID"
                + " LEFT JOIN DEF_Goods_Info DGI WITH (NOLOCK) ON DGI.F_GoodsID = D.F_GoodsID"
                + " LEFT JOIN GOODS_TYPE T WITH (NOLOCK) ON T.F_TYPEID = DGI.F_TYPEID"
                + " LEFT JOIN DEF_UNIT DUI WITH (NOLOCK) ON DUI.F_UNITID = DGI.F_UNITID"
                + " LEFT JOIN DEF_Manufacturer MD WITH (NOLOCK) ON(MD.F_MANUID = D.F_MANUID)"
                + " LEFT JOIN dbo.DEF_Pallet DT WITH (NOLOCK) ON DT.F_PALLETTYPE = D.F_PALLETTYPE"
                + " LEFT JOIN DEF_BilityCs DBA WITH (NOLOCK) ON DBA.F_CSID = D.F_CSID"
                + " LEFT JOIN DEF_ReferenceRela DRR WITH (NOLOCK) ON DRR.F_CSID=D.F_CSID"
                + " LEFT JOIN dbo.DEF_ReferenceRela_2 DRR2 WITH (NOLOCK) ON DRR2.F_CSID=D.F_CSID"
                + " LEFT JOIN dbo.DEF_ReferenceRela_3 DRR3 WITH (NOLOCK) ON DRR3.F_CSID=D.F_CSID"
                + "  WHERE P.F_StoreID = ");
            _sqlbuilder.Append(Arg_StoreID);
            _sqlbuilder.Append(" ORDER BY F_DETAILID");
            _sqlbuilder.Append(" SELECT * FROM Fee_Operation WITH (NOLOCK) WHERE F_StoreID = ");
            _sqlbuilder.Append(Arg_StoreID);
            _sqlbuilder.Append(" AND F_BillType='A'");
            _sqlbuilder.Append(" SELECT * FROM Fee_Operation WITH (NOLOCK) WHERE F_StoreID = ");
            _sqlbuilder.Append(Arg_StoreID);
            _sqlbuilder.Append(" AND F_BillType='B'");
            return BaseClient.BaseOp.ReturnDataSet(_sqlbuilder.ToString());
        }

        public DataSet RetrieveStillqty(long Arg_StoreID, string arg_stype)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            _sqlbuilder.Append("SELECT  A.F_STOREID,A.F_RETNOTEID,A.F_ORGID,A.F_CSID, A.F_WHSID,A.F_STYPE,A.F_TYPE, DECINNO=(SELECT F_ID FROM dbo.CO_Customer WITH (NOLOCK) WHERE F_USERID=A.F_USERID AND F_ID=A.F_No4954),A.F_NO4998 ,LOADDATE=CONVERT(VARCHAR(10),A.f_loaddate,120),A.f_loaddate,A.F_REMARK,A.F_F4,"
                + "DECNAME=(SELECT F_NAME FROM dbo.CO_Customer WITH (NOLOCK) WHERE F_USERID=A.F_USERID AND F_ID=A.F_No4954),"
                + "A.F_NO4954,CHANGETOWHSNAME=(SELECT F_WHSName FROM dbo.WM_WHS WITH (NOLOCK) WHERE F_WHSID=A.F_ToWhs),"
                + "A.F_No5034 ,C.F_CSGUID ,B.F_WhsGuid,A.F_NO2436,A.F_NO3164,a.F_No5068,F_F3,F_F1 FROM WMS_St_StoreDetail A WITH (NOLOCK)"
                + " LEFT JOIN DEF_Warehouse B WITH (NOLOCK) ON(B.F_WhsID = A.F_WhsID)"
                + " LEFT JOIN DEF_Company C WITH (NOLOCK) ON (C.F_CsID = A.F_CsID)"
                + " WHERE F_StoreID = ");
            _sqlbuilder.Append(Arg_StoreID);
            // "在建" reads the remark from the origin note; any other value reads it from the
            // destination note.
            if (arg_stype == "在建")
            {
                _sqlbuilder.Append(" SELECT f_remark = (select f_remark from BS_OriginInstockNt(NOLOCK) where F_DNID=A.F_NO4998) FROM WMS_St_StoreDetail A WITH (NOLOCK) WHERE A.F_StoreID = ");
            }
            else
            {
                _sqlbuilder.Append(" SELECT f_remark = (select f_remark from BS_DestinationNt(NOLOCK) where F_DNID=A.F_NO4998) FROM WMS_St_StoreDetail A WITH (NOLOCK) WHERE A.F_StoreID = ");
            }
            _sqlbuilder.Append(Arg_StoreID);
            return BaseClient.BaseOp.ReturnDataSet(_sqlbuilder.ToString());
        }

        /// <summary>
        /// Any in-transit row blocks deletion and the message text is returned; an empty return
        /// means the bill can be deleted.
        /// </summary>
        public string IsCanDele(long arg_StoreID)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            _sqlbuilder.Append("SELECT COUNT(1) FROM  WM_InTransit WITH (NOLOCK) WHERE F_StoreID=");
            _sqlbuilder.Append(arg_StoreID);
            string _ReturnValu = BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString());
            if (int.Parse(_ReturnValu) > 0)
            {
                return "货物已上架或已转入库存，不能删除！";
            }
            return "";
        }

        public int DelBill(long arg_StoreID)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            // Both deletes run in one transaction, and the count covers rows from both. Storage is
            // refreshed only when something was deleted.
            _sqlbuilder.Append("DELETE dbo.WMS_St_StoreDetail WHERE f_storeid=");
            _sqlbuilder.Append(arg_StoreID);
            _sqlbuilder.Append(" Delete dbo.WMS_St_StoreDetailv2  where  f_storeid=");
            _sqlbuilder.Append(arg_StoreID);

            int _result = BaseClient.BaseOp.ExcSql(_sqlbuilder.ToString());
            if (_result > 0)
            {
                BaseClient.CallCommonService _callservice = new CallCommonService();
                _callservice.UpdateStorage(arg_StoreID);
            }
            return _result;
        }

        public DataTable SelectPd(string Arg_pdno)
        {
            StringBuilder _sbsql = new StringBuilder();
            _sbsql.Append("SELECT * FROM dbo.WM_PD WITH(NOLOCK)  WHERE F_followno='");
            _sbsql.Append(EscapeSql(Arg_pdno));
            _sbsql.Append("' AND f_orgid=");
            _sbsql.Append(BaseOp.Orgid);
            return BaseClient.BaseOp.ReturnDataTable(_sbsql.ToString());
        }

        public int SaveData(DataSet Arg_Set)
        {
            int _count = 0;
            StringBuilder _sqlbuilder = new StringBuilder();
            // All four scripts run as one batch in one transaction, so head, lines and both fee
            // tables are committed together or not at all. Tables are read by position: head,
            // lines, fee A, fee B.
            _sqlbuilder.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "dbo.WMS_St_StoreDetail", "F_StoreID"));
            string _detailsql = BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "WMS_St_StoreDetailv2", "F_DetailID");
            _sqlbuilder.Append(_detailsql);
            _sqlbuilder.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[2], "Fee_Operation", "F_LotID"));
            _sqlbuilder.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[3], "Fee_Operation", "F_LotID"));
            if (_sqlbuilder.Length > 0)
            {
                _count = BaseClient.BaseOp.ExcSql(_sqlbuilder.ToString());
                // Only a non-zero affected count accepts changes. A zero count leaves the row
                // states pending, so the next save sends the same statements again.
                if (_count > 0)
                {
                    Arg_Set.AcceptChanges();
                    // Storage is refreshed only when lines changed, using the first head row's id.
                    // The refresh runs after commit, so if it fails the saved data stays saved.
                    if (_detailsql.Length > 0)
                    {
                        BaseClient.CallCommonService _callservice = new CallCommonService();
                        long _storeid = System.Convert.ToInt64(Arg_Set.Tables[0].Rows[0]["F_StoreID"]);
                        _callservice.UpdateStorage(_storeid);
                    }
                    BaseOp.OpenSaved();
                }
            }
            return _count;
        }

        public int SaveSendData(DataSet Arg_Set)
        {
            int _count = 0;
            StringBuilder _sqlbuilder = new StringBuilder();
            _sqlbuilder.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[0], "dbo.WMS_St_StoreDetail", "F_StoreID"));
            _sqlbuilder.Append(BaseClient.BaseOp.ReturnSaveSql(Arg_Set.Tables[1], "WMS_St_StoreDetailv2", "F_DetailID"));
            if (_sqlbuilder.Length > 0)
            {
                _count = BaseClient.BaseOp.ExcSql(_sqlbuilder.ToString());
                if (_count > 0)
                {
                    // Unlike SaveData, storage is refreshed after every successful save, whether
                    // or not lines changed.
                    Arg_Set.AcceptChanges();
                    BaseClient.CallCommonService _callservice = new CallCommonService();
                    long _storeid = System.Convert.ToInt64(Arg_Set.Tables[0].Rows[0]["F_StoreID"]);
                    _callservice.UpdateStorage(_storeid);
                }
            }
            return _count;
        }

        /// <summary>
        /// Some source values fill two targets: quantity goes to f_qty and f_Calculateqty, net to
        /// net and gross, weight to weight and chargeable weight, volume to volume and F_FeeCalc,
        /// tare to tare and F_Feeqty. The area, csid and itmp fields are reset to 0.
        /// </summary>
        public void SetItem(DataRow Arg_FromRow, DataRow Arg_ToRow)
        {
            Arg_ToRow["F_PDID"] = Arg_FromRow["F_PDID"];
            Arg_ToRow["F_FollowNo"] = Arg_FromRow["F_FollowNo"];
            Arg_ToRow["f_customerid"] = Arg_FromRow["f_customerid"];
            Arg_ToRow["f_operator_1"] = Arg_FromRow["f_creator"];
            Arg_ToRow["f_userid"] = Arg_FromRow["f_userid"];
            Arg_ToRow["f_qty"] = Arg_FromRow["f_qty"];
            Arg_ToRow["f_Calculateqty"] = Arg_FromRow["f_qty"];
            Arg_ToRow["f_net"] = Arg_FromRow["f_net"];
            Arg_ToRow["f_gross"] = Arg_FromRow["f_net"];
            Arg_ToRow["f_weight"] = Arg_FromRow["f_weight"];
            Arg_ToRow["F_ChargeAbleWeight"] = Arg_FromRow["f_weight"];
            Arg_ToRow["f_F2"] = Arg_FromRow["f_F2"];
            Arg_ToRow["F_TrackNO"] = Arg_FromRow["F_TrackNO"];
            Arg_ToRow["F_TrackID"] = Arg_FromRow["F_TrackID"];
            Arg_ToRow["f_approve_1"] = Arg_FromRow["f_approve_1"];
            Arg_ToRow["f_F3"] = Arg_FromRow["f_F3"];
            Arg_ToRow["f_F4"] = Arg_FromRow["f_F4"];
            Arg_ToRow["F_No5068"] = Arg_FromRow["F_No5068"];
            Arg_ToRow["F_No5080"] = Arg_FromRow["F_No5080"];
            Arg_ToRow["f_Whsid"] = Arg_FromRow["f_Whsid"];
            Arg_ToRow["f_volume"] = Arg_FromRow["f_volume"];
            Arg_ToRow["F_FeeCalc"] = Arg_FromRow["f_volume"];
            Arg_ToRow["f_tare"] = Arg_FromRow["f_tare"];
            Arg_ToRow["F_Feeqty"] = Arg_FromRow["f_tare"];
            Arg_ToRow["F_No5028"] = Arg_FromRow["F_No5029"];
            Arg_ToRow["F_No5030"] = Arg_FromRow["F_No5031"];
            Arg_ToRow["F_No5032"] = Arg_FromRow["F_No5033"];
            Arg_ToRow["f_toareaid"] = 0;
            Arg_ToRow["f_csid"] = 0;
            Arg_ToRow["f_type"] = "0";
            Arg_ToRow["F_itmp"] = 0;
            Arg_ToRow["F_TrackN0"] = Arg_ToRow["F_TrackN0"];
        }

        /// <summary>
        /// The first selected row fills the current row. Each further row becomes a new line
        /// inserted right after it: with Arg_index 4 and three selected rows, new lines go to 5 and
        /// 6. An empty selection changes nothing and returns 0.
        /// </summary>
        public int AddInPd(DataTable Arg_Table, DataRow Arg_Currentrow, int Arg_index, DataRow[] Arg_SelectRow)
        {
            int _count = 0;
            DataRow _Row = null;
            long _tableid = 0;
            foreach (DataRow _row in Arg_SelectRow)
            {
                if (_count == 0)
                {
                    SetItem(_row, Arg_Currentrow);
                }
                else
                {
                    // The prefix does not matter here, because GetTableId strips "dbo." and both
                    // spellings share one counter. Detail id and order id are the same number, and
                    // the id is used up even if the line is never saved.
                    _tableid = BaseClient.BaseOp.GetTableId("WMS_St_StoreDetailv2");
                    _Row = Arg_Table.NewRow();
                    _Row["F_StoreID"] = Arg_Currentrow["F_StoreID"];
                    _Row["F_DetailID"] = _tableid;
                    _Row["F_OrderID"] = _tableid;
                    // New lines start with F_TrackN0 = 1. SetItem does not change that value.
                    _Row["F_TrackN0"] = 1;
                    _Row["f_toareaid"] = 0;
                    _Row["f_csid"] = 0;
                    SetItem(_row, _Row);
                    Arg_Table.Rows.InsertAt(_Row, Arg_index + _count);
                }
                _count++;
            }
            return _count;
        }

        public DataTable SelectPdList(string arg_where)
        {
            // arg_where follows the org filter directly, so it must start with " and ...".
            string _strsql = " SELECT * FROM WM_PD a(nolock) Where a.F_orgid =" + BaseOp.Orgid.ToString() + arg_where + " order by  a.f_VASTID";
            return BaseClient.BaseOp.ReturnDataTable(_strsql);
        }

        public DataTable SelectCsPdList(string arg_where)
        {
            // arg_where is the PD id value itself, not a clause. The left join returns a PD with
            // no lines as one row with NULL line columns.
            string _strsql = " SELECT d.*,a.f_PDID FROM dbo.WM_PD A WITH (NOLOCK) left join WM_PD_D d WITH (NOLOCK) ON a.F_PDID=d.F_PDID Where a.F_PDID=" + arg_where + " Order by d.KeyID";
            return BaseClient.BaseOp.ReturnDataTable(_strsql);
        }

        public string GetInstatus(long arg_storID)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            _sqlbuilder.Append(" SELECT F_StatusID FROM  WMS_St_StoreDetail WITH (NOLOCK) WHERE F_StoreID=");
            _sqlbuilder.Append(arg_storID);
            return BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString());
        }

        public void BillPrint(string _storeid, string arg_reportname)
        {
            StringBuilder _sqlbuilder = new StringBuilder("select * from f_wmstock WITH (NOLOCK) where f_storeid=");
            _sqlbuilder.Append(_storeid);
            DataSet _set = BaseClient.BaseOp.ReturnDataSet(_sqlbuilder.ToString());
            BaseClient.BaseOp.Print(_set, arg_reportname, "", "");
        }

        public DataSet BillPrint(long arg_StoreID, int arg_billreportid)
        {
            DataSet _outdataset = null;
            // This is a DataTable filter, not SQL. The first default row for the report id is
            // used, and null is returned when there is none. Every "#F_StoreID#" in the stored SQL
            // is replaced by the id.
            DataRow[] _rowreport = BaseClient.BaseOp.BillReport.Select("F_BillReportID=" + arg_billreportid.ToString() + " and F_Defeault=1", "");
            if (_rowreport.Length > 0)
            {
                string _sql = _rowreport[0]["F_SQL"] == DBNull.Value ? "" : _rowreport[0]["F_SQL"].ToString();
                _sql = _sql.Replace("#F_StoreID#", arg_StoreID.ToString());
                _outdataset = BaseClient.BaseOp.ReturnDataSet(_sql);
            }
            return _outdataset;
        }

        public DataSet WorksheetPrint(long arg_StoreID)
        {
            // The procedure's first argument is always 1.
            return BaseClient.BaseOp.ReturnDataSet("exec [WS_InStoreWorksheet]1," + arg_StoreID.ToString());
        }

        public DataSet WhsWorkPrint(long arg_StoreID)
        {
            return BaseClient.BaseOp.ReturnDataSet("exec WS_OutWMStockWorksheet " + arg_StoreID.ToString());
        }

        public DataTable CsChanged(string Arg_Csno)
        {
            return BaseClient.BaseOp.ReturnDataTable("select * from DEF_Company WITH (NOLOCK) where  F_csstatus<>1 and F_csno='" + EscapeSql(Arg_Csno) + "'");
        }

        public double StorageQty(long arg_Trackid)
        {
            StringBuilder _sqlbuilder = new StringBuilder();
            _sqlbuilder.Append("select isnull(qty,0) qty from WM_Stock WITH (NOLOCK) where f_trackid=");
            _sqlbuilder.Append(arg_Trackid);
            // Returns 0 when there is no stock row for the track id.
            return System.Convert.ToDouble(BaseClient.BaseOp.ReturnValu(_sqlbuilder.ToString()));
        }

        public void Export(long arg_storeid, int arg_exportid, string arg_type, string arg_filename)
        {
            // arg_type is "main;detail", e.g. "0;1" selects the head table and the line view. Text
            // without ';' throws on [1].
            string _maintype = arg_type.Split(';')[0];
            string _detailtype = arg_type.Split(';')[1];
            string _dir = BaseClient.PublicClass.GetDefaultDir();
            // With no default directory the export stops without a message.
            if (string.IsNullOrEmpty(_dir))
            {
                return;
            }
            string _file = _dir + @"\" + arg_filename + ".xls";
            CallFileManageService _service = new CallFileManageService();
            byte[] _repbuff = _service.Compress("dd;" + BaseOp.Orgid.ToString(), arg_exportid.ToString() + ".xls");
            // Null bytes are reported as a missing file. The file is unpacked first, and data is
            // written into it only when that succeeds.
            if (_repbuff != null)
            {
                int _result = _service.Decompress(_repbuff, _file);
                if (_result > 0)
                {
                    DataSet _dataset = ReturnDataSet(arg_storeid, _maintype, _detailtype);
                    int _code = BaseClient.DataExPort.ExportExcel(arg_exportid, _dataset.Tables[0], _dataset.Tables[1], _file);
                    if (_code > 0)
                    {
                        if (BaseOp.Msg("是否肟开文件", 2) == DialogResult.Yes)
                        {
                            Process.Start(_file);
                        }
                    }
                }
            }
            else
            {
                BaseOp.Msg("文件不存在");
            }
        }

        /// <summary>
        /// For head and lines separately, "0" reads the base table and any other value reads the
        /// view. The two selects form one batch with two result sets; the second starts with a
        /// space, so they stay apart.
        /// </summary>
        public DataSet ReturnDataSet(long Arg_StoreID, string arg_mtype, string arg_dtype)
        {
            string _mmsql = "";
            string _strsql = "";
            if (arg_mtype == "0")
            {
                _mmsql = "SELECT  * FROM dbo.WMS_St_StoreDetail WITH (NOLOCK) WHERE F_STOREID =" + Arg_StoreID.ToString();
            }
            else
            {
                _mmsql = "SELECT  * FROM dbo.WMS_St_StoreDetail_View WITH (NOLOCK) WHERE F_STOREID =" + Arg_StoreID.ToString();
            }
            if (arg_dtype == "0")
            {
                _strsql = " SELECT * FROM dbo.WMS_St_StoreDetailv2 WITH (NOLOCK) WHERE F_STOREID = " + Arg_StoreID.ToString() + " ORDER BY F_DETAILID";
            }
            else
            {
                _strsql = " SELECT * FROM VM_WMS_St_StoreDetail_View WITH (NOLOCK) WHERE F_STOREID = " + Arg_StoreID.ToString() + " ORDER BY F_DETAILID";
            }
            return BaseClient.BaseOp.ReturnDataSet(_mmsql + _strsql);
        }

        /// <summary>
        /// 更新已出盘点单
        /// </summary>
        /// <param name="arg_trackid"></param>
        public void UpdateAlOutPd(string arg_trackid)
        {
            // Every WM_Pd row whose F_Orderid matches a bill and whose track number equals
            // arg_trackid is marked '是'.
            string _sql = @"Update dbo.Wm_Pd set f_outstore='是' 
                             FROM WMS_St_StoreDetail a 
                            inner join dbo.WM_Pd b on a.F_StoreID=b.F_Orderid 
                            and b.F_TrackN0 ={0}";
            _sql = string.Format(_sql, arg_trackid);
            BaseClient.BaseOp.ExcSql(_sql);
        }

        /// <summary>
        /// 更新入库日期
        /// </summary>
        /// <param name="arg_storeid"></param>
        /// <param name="arg_indate"></param>
        public void UpdateIndate(string arg_storeid, string arg_indate)
        {
            // The in-date is written only when F_NO3050 is NULL or empty; an existing date is
            // kept.
            string _sql = @"UPDATE WMS_St_StoreDetail SET F_NO3050='{0}' WHERE F_STOREID={1} AND ISNULL(F_NO3050,'')=''";
            _sql = string.Format(_sql, EscapeSql(arg_indate), arg_storeid);
            BaseClient.BaseOp.ExcSql(_sql);
        }

        /// <summary>
        /// 得到最大盘点单日期
        /// </summary>
        /// <param name="arg_csid"></param>
        /// <returns>盘点日期</returns>
        public DateTime GetLastCcountday(string arg_csid)
        {
            // With no count sheet ("0" from ReturnValu) the date is 730 days after today on the
            // client clock.
            string _lastday = System.DateTime.Now.AddDays(730).ToString("yyyy-MM-dd");
            // ROW_NUMBER ranks the customer's count sheets by confirm date, newest first, and
            // F_CCOUNTDAY<2 keeps rank 1. The result is the latest confirm date.
            string _sqlcc = @"SELECT B.F_CONFIRMDATE FROM WM_PD A JOIN 
                            (SELECT F_OPERATORID,F_CONFIRMDATE,[F_CCOUNTDAY]=ROW_NUMBER() over(order by F_CONFIRMDATE desc) 
                            FROM WM_PD WHERE F_CSID ={0}) B ON B.F_OPERATORID=A.F_OPERATORID AND B.F_CCOUNTDAY<2 WHERE F_CSID={0} ORDER BY B.F_CONFIRMDATE DESC";
            _sqlcc = string.Format(_sqlcc, arg_csid);
            string _confirmdate = BaseClient.BaseOp.ReturnValu(_sqlcc);
            if (_confirmdate != "0")
            {
                _lastday = System.DateTime.Parse(_confirmdate).ToString("yyyy-MM-dd");
            }
            return System.DateTime.Parse(_lastday);
        }

        public double GetCsStorage(string csid, double outqty)
        {
            // readpast skips locked rows. With no row the stock reads as 0, so the result is
            // -outqty: a stock of 100 with 30 going out gives 70, and no row gives -30.
            string qty = BaseClient.BaseOp.ReturnValu("select F_Storage from DEF_ReferenceRela_4(readpast) where F_csid=" + csid + " and F_OrgID=" + BaseOp.Orgid.ToString());
            double result = double.Parse(qty);
            return result - outqty;
        }
    }
}
