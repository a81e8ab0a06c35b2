namespace StoreLogic
{
    /// <summary>
    /// 出库单用到的 SQL
    /// </summary>
    public static class StoreSql
    {
        /// <summary>
        /// 货主最早进仓日期：{0} 货主名称，{1} 组织
        /// </summary>
        public static string GetMinindate = @"select BEG_STORE_DATE from store where CS='{0}' and ORG_ID={1} and BEG_STORE_DATE is not null order by BEG_STORE_DATE";

        /// <summary>
        /// 计费方案变更：把跟踪号 {0} 的单据明细入仓数量改为当前库存数量
        /// </summary>
        public static string GetChangeQty = @"update storedetail set IN_QTY=(select c_qty from battrack_whscell_rl where track_id={0}) where TRACK_ID={0}";
    }
}
