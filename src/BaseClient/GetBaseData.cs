using System.Data;

namespace BaseClient
{
    /// <summary>
    /// 用户权限数据（由调用程序在登录后填写）
    /// </summary>
    public static class GetBaseData
    {
        /// <summary>
        /// 用户可见客户
        /// </summary>
        public static DataTable UserCs = new DataTable();
        /// <summary>
        /// 用户可见仓库
        /// </summary>
        public static DataTable UserWhs = new DataTable();
        /// <summary>
        /// 用户可见仓储类型
        /// </summary>
        public static DataTable UserStoretype = new DataTable();
    }

    /// <summary>
    /// 全局设置
    /// </summary>
    public static class GlobalSet
    {
        /// <summary>
        /// 数量格式
        /// </summary>
        public static string g_v_str = "0.00";
    }

    public static class PublicClass
    {
        /// <summary>
        /// 导出目录，未设置时为空串
        /// </summary>
        public static string GetDefaultDir()
        {
            return BaseOp.ReadIniData("EXPORT", "DefaultDir", "");
        }
    }
}
