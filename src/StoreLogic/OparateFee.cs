/*
 * Works out a store's fee items and writes them to the store_fee table. ComputeFee is the entry
 * point. It can first stop early based on the store's status, then loads the fee list for a cs id,
 * organisation and fee type through GetFeeName. Getfeeamt asks the common service for each fee's
 * amount. A fee with no matching store row is queued as a new row in a working table, while a
 * matching row is updated and saved at once. SaveFeeData finally writes the queued rows, and
 * SqlText and SqlNumber prepare values placed into SQL text.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace StoreLogic
{
    /// <summary>
    /// Has no fields. Each call takes the organisation from BaseClient.BaseOp and goes to the
    /// database or service directly, so instances carry nothing between calls.
    /// </summary>
    public class OparateFee
    {
        /// <summary>
        /// 返回科目性对应的stype选择必须的项目(租金等费用项目)
        /// </summary>
        public System.Data.DataTable GetFeeName(string stype, string csid, string feetype)
        {
            // Each fee item comes back with its name trimmed of trailing spaces by rtrim, plus
            // addrate_id, othshow and mdy_by, which Getfeeamt copies into store rows.
            string v_sql = @" select a.feeid,rtrim(a.feename)  as FeeName,a.orgid,a.csid,a.feetype,a.mdy_by,a.mdy_dt,a.[addrate_id],a.othshow   "
                                 + " from       cs_feelist         as a  "
                                 + " where     a.csid={0} and a.orgid ={1}  and a.feetype={2}  ";

            // csid must parse as a long, or SqlNumber throws. feetype is escaped and wrapped in
            // quotes, while Orgid is inserted as it stands.
            v_sql = string.Format(v_sql, SqlNumber(csid), BaseClient.BaseOp.Orgid, "'" + SqlText(feetype) + "'", stype);
            return BaseClient.BaseOp.ReturnDataTable(v_sql);
        }

        /// <summary>
        /// 科目计算
        /// </summary>
        public void Getfeeamt(System.Data.DataTable FeeNametable, System.Data.DataTable feetable, string csid, string storeid, string feetype)
        {
            BaseClient.CallCommonService moiCommonRemote = new BaseClient.CallCommonService();
            // Inserts are only queued in feetable for the caller to save, while updates are saved
            // one by one inside this loop.
            foreach (System.Data.DataRow dr in FeeNametable.Rows)
            {
                string FeeIdStr = dr["feeid"].ToString();
                string addRateId = dr["addrate_id"].ToString();
                string mdy_By = dr["mdy_by"].ToString();
                string addRateStr = dr["othshow"].ToString();
                // A fee item whose othshow contains "c" is skipped entirely: no amount is fetched
                // and no row is inserted or updated.
                if (!addRateStr.Contains("c"))
                {
                    // csid and storeid must parse as long. Only the first row of the first
                    // returned table is used.
                    System.Data.DataTable fee0 = moiCommonRemote.GetFeeAmt(long.Parse(csid), long.Parse(storeid), feetype, FeeIdStr).Tables[0];
                    if (fee0.Rows.Count > 0)
                    {
                        // A null fee_amt counts as 0, so the next check drops it like any other
                        // zero or negative amount.
                        decimal FeeAmt = fee0.Rows[0]["fee_amt"] == System.DBNull.Value ? 0 : decimal.Parse(fee0.Rows[0]["fee_amt"].ToString());
                        if (FeeAmt > 0)
                        {
                            // Looks up the store row for this store, fee and fee type. An empty
                            // result means insert, otherwise the first row found is updated.
                            System.Data.DataTable Feename_exist = IsExistSFeeName(storeid, csid, FeeIdStr, feetype);

                            if (Feename_exist.Rows.Count == 0)//插入
                            {
                                // Counts the store's existing non-null billseq values and adds
                                // one, giving the next sequence number in the database.
                                string SQL = "  select  count( a.billseq) +1  as ProSEQ from store_fee as a where a.storeid =" + storeid;

                                System.Data.DataTable CheckSeq = BaseClient.BaseOp.ReturnDataTable(SQL);

                                System.Data.DataRow newrow = feetable.NewRow();
                                // The row is added before billseq is set, so the Added-row count
                                // below already includes it, hence the minus one. For example,
                                // with 4 stored sequences ProSEQ is 5: the first queued row gets 5
                                // + 1 - 1 = 5 and the second gets 5 + 2 - 1 = 6.
                                feetable.Rows.Add(newrow);
                                newrow["sfeeid"] = BaseClient.BaseOp.GetTableId("store_fee");
                                newrow["feeid"] = FeeIdStr;
                                newrow["start_dt"] = fee0.Rows[0]["start_dt"];
                                newrow["end_dt"] = fee0.Rows[0]["end_dt"];
                                newrow["lst_dt"] = fee0.Rows[0]["lst_dt"];
                                newrow["fee_amt"] = fee0.Rows[0]["fee_amt"];
                                newrow["fee_no_paid_amt"] = fee0.Rows[0]["fee_amt"];
                                newrow["lst_amt"] = fee0.Rows[0]["lst_amt"];
                                newrow["min_amt"] = fee0.Rows[0]["min_amt"];
                                newrow["pay_period"] = fee0.Rows[0]["pay_period"];
                                newrow["shouldpaydate"] = fee0.Rows[0]["shouldpaydate"];
                                newrow["shouldpaydate2"] = fee0.Rows[0]["shouldpaydate2"];
                                newrow["lst_unit"] = fee0.Rows[0]["lst_unit"];
                                // opby takes the fee item's addrate_id and opdate takes its
                                // mdy_by, and the update branch copies them the same way.
                                newrow["opby"] = addRateId;
                                newrow["opdate"] = mdy_By;
                                newrow["storeid"] = storeid;
                                newrow["deleteflag"] = 0;
                                newrow["feetype"] = feetype;

                                // 新行在循环后才保存，同一票前面未保存的新行也要计入序号
                                newrow["billseq"] = Convert.ToInt32(CheckSeq.Rows[0]["ProSEQ"]) + feetable.Select("", "", System.Data.DataViewRowState.Added).Length - 1;
                                newrow["orgid"] = BaseClient.BaseOp.Orgid;
                                newrow["fee_actual_amt"] = fee0.Rows[0]["fee_actual_amt"];

                                newrow["status"] = "0";
                                newrow["ZkMoney"] = "0";
                                newrow["ZkZkkece"] = "";
                                // Marks the row for its fee type: fee type "0" gets "1", and every
                                // other fee type gets "3". The update branch reads this value back
                                // to accept a match.
                                if (feetype == "0")
                                {
                                    newrow["by_check_value"] = "1";
                                }
                                else
                                {
                                    newrow["by_check_value"] = "3";
                                }
                                newrow["is_export"] = "1";
                                newrow["by_check_value2"] = "1";
                                // The local current date, stored as text such as 2024-03-05.
                                newrow["syncronizedate"] = System.DateTime.Now.ToString("yyyy-MM-dd");

                            }
                            else//更新
                            {
                                // An existing row is updated only if its by_check_value fits the
                                // requested fee type: "3" for fee type "1", and "1" for any other
                                // fee type.
                                bool IsRightFeetype = false;
                                string feetypene = Feename_exist.Rows[0]["by_check_value"].ToString();
                                string StrStatus = Feename_exist.Rows[0]["shouldpaydate2"].ToString();
                                if (feetype == "1")
                                {
                                    if (feetypene == "3")
                                    {
                                        IsRightFeetype = true;
                                    }
                                }
                                else
                                {
                                    if (feetypene == "1")
                                    {
                                        IsRightFeetype = true;
                                    }
                                }
                                // Rows whose shouldpaydate2 is "2" are never overwritten here.
                                if (IsRightFeetype && StrStatus != "2")
                                {
                                    // Only these amount, date and op columns are refreshed; the
                                    // row's other stored values stay as they are.
                                    Feename_exist.Rows[0]["opby"] = addRateId;
                                    Feename_exist.Rows[0]["opdate"] = mdy_By;
                                    Feename_exist.Rows[0]["lst_amt"] = fee0.Rows[0]["lst_amt"];
                                    Feename_exist.Rows[0]["start_dt"] = fee0.Rows[0]["start_dt"];
                                    Feename_exist.Rows[0]["lst_dt"] = fee0.Rows[0]["lst_dt"];
                                    Feename_exist.Rows[0]["fee_amt"] = fee0.Rows[0]["fee_amt"];
                                    Feename_exist.Rows[0]["fee_no_paid_amt"] = fee0.Rows[0]["fee_amt"];
                                    // Saved immediately as its own command, independent of the
                                    // caller's later save of feetable.
                                    SaveFeeData(Feename_exist);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 判断科目是否已经存在
        /// </summary>
        public System.Data.DataTable IsExistSFeeName(string storeid, string csid, string feename, string feetype)
        {
            // storeid must be numeric. feeid and feetype are escaped and placed inside quoted
            // literals.
            string v_sql = @" select B.* from store_fee       as B  where   b.storeid = {0}  and b.feeid='{1}' and b.feetype={2}";
            v_sql = string.Format(v_sql, SqlNumber(storeid), SqlText(feename), "'" + SqlText(feetype) + "'");
            return BaseClient.BaseOp.ReturnDataTable(v_sql);
        }

        /// <summary>
        /// 保存改动数据
        /// </summary>
        public int SaveFeeData(System.Data.DataTable Arg_table)
        {
            string strCommand = "";
            int ret = 0;
            // Asks ReturnSaveSql for a store_fee command covering the listed columns. An empty
            // result means nothing is executed and 0 is returned.
            strCommand = BaseClient.BaseOp.ReturnSaveSql(Arg_table, "store_fee", "sfeeid,feeid,deleteflag,feetype,start_dt,end_dt,lst_dt,fee_amt,fee_no_paid_amt,fee_actual_amt,opby,opdate,mdy_by,mdy_dt,storeid,min_amt,lst_amt,lst_unit,paid_amt,status,shouldpaydate,shouldpaydate2,pay_period,billseq,orgid,ZkZkkece,ZkMoney,by_check_value,by_check_value2,is_export,syncronizedate");
            if (strCommand.Length > 0)
            {
                ret = BaseClient.BaseOp.ExcSql(strCommand);
                if (ret > 0)
                {
                    // Done only when rows were affected, so a failed or zero-row save leaves the
                    // table's pending changes in place.
                    Arg_table.AcceptChanges();
                }
            }
            return ret;
        }

        /// <summary>
        /// 插入科目价目表数据准备
        /// </summary>
        private void IniFee_D(System.Data.DataTable arg_table)
        {
            // Builds the working-table schema that Getfeeamt fills and SaveFeeData writes. The
            // column names must match the ones those methods use.
            arg_table.Columns.Add("storeid", Type.GetType("System.String"));
            arg_table.Columns.Add("deleteflag", Type.GetType("System.String"));
            arg_table.Columns.Add("is_export", Type.GetType("System.String"));
            arg_table.Columns.Add("feetype", Type.GetType("System.String"));
            arg_table.Columns.Add("by_check_value2", Type.GetType("System.String"));
            arg_table.Columns.Add("syncronizedate", Type.GetType("System.String"));
            arg_table.Columns.Add("sfeeid", Type.GetType("System.String"));
            arg_table.Columns.Add("orgid", Type.GetType("System.String"));
            arg_table.Columns.Add("opby", Type.GetType("System.String"));
            arg_table.Columns.Add("billseq", Type.GetType("System.String"));
            arg_table.Columns.Add("start_dt", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("lst_dt", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("fee_amt", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("paid_amt", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("lst_amt", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("fee_no_paid_amt", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("ZkMoney", Type.GetType("System.Decimal"));
            arg_table.Columns.Add("feeid", Type.GetType("System.String"));
            arg_table.Columns.Add("end_dt", Type.GetType("System.String"));
            arg_table.Columns.Add("shouldpaydate", Type.GetType("System.String"));
            arg_table.Columns.Add("min_amt", Type.GetType("System.String"));
            arg_table.Columns.Add("pay_period", Type.GetType("System.String"));
            arg_table.Columns.Add("lst_unit", Type.GetType("System.String"));
            arg_table.Columns.Add("opdate", Type.GetType("System.String"));
            arg_table.Columns.Add("fee_actual_amt", Type.GetType("System.String"));
            arg_table.Columns.Add("by_check_value", Type.GetType("System.String"));
            arg_table.Columns.Add("status", Type.GetType("System.String"));
            arg_table.Columns.Add("ZkZkkece", Type.GetType("System.String"));
            arg_table.Columns.Add("shouldpaydate2", Type.GetType("System.String"));
        }


        /// <summary>
        /// 费用计算
        /// </summary>
        public void ComputeFee(long arg_csid, long arg_storID, string stype, string arg_feetype)
        {
            // For stype "1", a store whose pro_storestatus is "5" gets no calculation and no save
            // at all.
            if (stype=="1")
            {
                string StoreStatus = BaseClient.BaseOp.ReturnValu("  select pro_storestatus from W_storeCurrent where StoreID=" + arg_storID);
                if (StoreStatus == "5")
                {
                    return;
                }
            }


            // A fresh table holds only this run's new rows, so the final save covers just what
            // Getfeeamt queued.
            System.Data.DataTable Arg_Table = new System.Data.DataTable();

            IniFee_D(Arg_Table);
            System.Data.DataTable FeeName_Table = GetFeeName(stype, arg_csid.ToString(), arg_feetype);
            Getfeeamt(FeeName_Table, Arg_Table, arg_csid.ToString(), arg_storID.ToString(), arg_feetype);
            // Existing rows were already saved inside Getfeeamt. This writes the inserted ones.
            SaveFeeData(Arg_Table);
        }

        /// <summary>
        /// 费用计算
        /// </summary>
        public void ComputeFee(System.Data.DataTable Fee,long arg_csid, long arg_storID, string stype, string arg_feetype)
        {
            // Same status rule as the other overload.
            if (stype == "1")
            {
                string StoreStatus = BaseClient.BaseOp.ReturnValu("  select pro_storestatus from W_storeCurrent where StoreID=" + arg_storID);
                if (StoreStatus == "5")
                {
                    return;
                }
            }
            System.Data.DataTable FeeName_Table = GetFeeName(stype, arg_csid.ToString(), arg_feetype);
            // Fee is supplied by the caller and must already have the IniFee_D columns. New rows
            // are appended to it and stay there after the save.
            Getfeeamt(FeeName_Table, Fee, arg_csid.ToString(), arg_storID.ToString(), arg_feetype);
            SaveFeeData(Fee);
        }


        /// <summary>
        /// 判断科目是否已经存在
        /// </summary>
        public System.Data.DataTable IsExistSFeeName(string storeid, string storedetailid, string csid, string feename, string feetype)
        {
            // feeid is sent as the parameter @p0 rather than pasted in. storeid is inserted as a
            // number and feetype as a quoted literal.
            string v_sql = @" select B.* from store_fee       as B  where   b.storeid = {0}  and b.feeid=@p0 and B.feetype='{3}' ";
            v_sql = string.Format(v_sql, SqlNumber(storeid), SqlText(storedetailid), feename, SqlText(feetype));
            return BaseClient.BaseOp.ReturnDataTable(v_sql, feename);
        }

        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: a'b
            // becomes a''b. Null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string SqlNumber(string value)
        {
            // Round-trips the value through long, so only an integer can reach the SQL, with
            // surrounding whitespace removed: " 42 " becomes "42". Non-numeric text throws
            // FormatException, and values beyond the long range throw OverflowException.
            return long.Parse(value, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
