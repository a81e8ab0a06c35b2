/*
 * Keeps the logged-in user's session in static fields that the calling program fills, reads
 * settings from Config.ini beside the executable, and runs SQL through the ADO.NET provider named
 * in that file's DATABASE section. Each database call opens its own connection through
 * OpenConnection and disposes it before returning. Parameterised calls bind their extra arguments
 * as @p0, @p1 and so on. ReturnSaveSql turns DataTable row states into insert, update and delete
 * text, with values inlined by SqlValue. PublicSaveData runs that text in one transaction through
 * ExcSql and then accepts the changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BaseClient
{
    /// <summary>
    /// 公共操作：登录会话、配置文件、数据库访问
    /// </summary>
    public static class BaseOp
    {
        #region 登录会话（由调用程序在登录后设置）
        public static long Userid;
        public static long Orgid;
        public static long Deptid;
        public static string Dept = "";
        public static string Username = "";
        public static string Datarang = "";
        /// <summary>
        /// 用户可用仓库
        /// </summary>
        public static DataTable whs = new DataTable();
        /// <summary>
        /// 单据报表设置
        /// </summary>
        public static DataTable BillReport = new DataTable();
        #endregion

        #region 配置文件
        /// <summary>
        /// 读取程序目录下 Config.ini 的设置
        /// </summary>
        public static string ReadIniData(string Arg_Section, string Arg_Key, string Arg_Default)
        {
            // The file is looked up in the application base directory and read again on each call,
            // so edits take effect at once and OpenConnection reads it twice.
            string v_file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini");
            if (!File.Exists(v_file))
            {
                return Arg_Default;
            }
            string v_section = "";
            foreach (string v_line in File.ReadAllLines(v_file))
            {
                string v_text = v_line.Trim();
                if (v_text.StartsWith("[") && v_text.EndsWith("]"))
                {
                    v_section = v_text.Substring(1, v_text.Length - 2).Trim();
                    continue;
                }
                // Only the first '=' splits the line, so a value may hold '=' and ';' as
                // connection strings do: "ConnectionString=Server=a;Database=b" gives
                // "Server=a;Database=b". The test v_pos > 0 skips lines with no '=' and lines that
                // start with one.
                int v_pos = v_text.IndexOf('=');
                if (v_pos > 0 && !v_text.StartsWith(";")
                    && string.Equals(v_section, Arg_Section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(v_text.Substring(0, v_pos).Trim(), Arg_Key, StringComparison.OrdinalIgnoreCase))
                {
                    // The first match wins, section and key ignore case, and the value is trimmed;
                    // for example " StockAmt = 1 " under [BUSINESS] gives "1" for ("business",
                    // "StockAmt").
                    return v_text.Substring(v_pos + 1).Trim();
                }
            }
            return Arg_Default;
        }
        #endregion

        #region 数据库访问
        private static DbConnection OpenConnection()
        {
            DbProviderFactory v_factory = DbProviderFactories.GetFactory(ReadIniData("DATABASE", "Provider", "System.Data.SqlClient"));
            DbConnection v_conn = v_factory.CreateConnection();
            v_conn.ConnectionString = ReadIniData("DATABASE", "ConnectionString", "");
            v_conn.Open();
            return v_conn;
        }

        /// <summary>
        /// 给命令加参数：arg_params 依次为 @p0、@p1 ...
        /// </summary>
        private static void AddParameters(DbCommand arg_cmd, object[] arg_params)
        {
            // Position i binds to @pi, so ("...id=@p0 and name=@p1", 5, "x") binds 5 and "x", and
            // a null element is sent as DBNull.Value. A lone null literal passed as the params
            // argument arrives as a null array, and Length then throws.
            for (int i = 0; i < arg_params.Length; i++)
            {
                DbParameter v_param = arg_cmd.CreateParameter();
                v_param.ParameterName = "@p" + i;
                v_param.Value = arg_params[i] ?? DBNull.Value;
                arg_cmd.Parameters.Add(v_param);
            }
        }

        /// <summary>
        /// 执行查询，批处理的每个结果集一张表；arg_params 为 @p0、@p1 ... 的值
        /// </summary>
        public static DataSet ReturnDataSet(string arg_sql, params object[] arg_params)
        {
            DataSet v_set = new DataSet();
            using (DbConnection v_conn = OpenConnection())
            {
                DbCommand v_cmd = v_conn.CreateCommand();
                v_cmd.CommandText = arg_sql;
                AddParameters(v_cmd, arg_params);
                DbDataAdapter v_adapter = DbProviderFactories.GetFactory(v_conn).CreateDataAdapter();
                v_adapter.SelectCommand = v_cmd;
                // Fill adds one table per result set, named Table, Table1 and so on. The
                // connection closes before the set is returned, so the data is detached from the
                // database.
                v_adapter.Fill(v_set);
            }
            return v_set;
        }

        public static DataTable ReturnDataTable(string arg_sql, params object[] arg_params)
        {
            DataSet v_set = ReturnDataSet(arg_sql, arg_params);
            // A batch with no result set, such as a lone update, yields an empty table with no
            // columns rather than null.
            return v_set.Tables.Count > 0 ? v_set.Tables[0] : new DataTable();
        }

        /// <summary>
        /// 第一行第一列的文本；无数据或为空时返回 "0"
        /// </summary>
        public static string ReturnValu(string arg_sql, params object[] arg_params)
        {
            DataTable v_table = ReturnDataTable(arg_sql, arg_params);
            // No row, no column and a NULL value all give "0", which cannot be told apart from a
            // real 0: a row whose billno is NULL reads "0", while count(*) over that row reads
            // "1".
            if (v_table.Rows.Count == 0 || v_table.Columns.Count == 0 || v_table.Rows[0][0] == DBNull.Value)
            {
                return "0";
            }
            return Convert.ToString(v_table.Rows[0][0], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 在一个事务中执行批处理，返回影响行数
        /// </summary>
        public static int ExcSql(string arg_sql)
        {
            using (DbConnection v_conn = OpenConnection())
            using (DbTransaction v_tran = v_conn.BeginTransaction())
            {
                DbCommand v_cmd = v_conn.CreateCommand();
                v_cmd.Transaction = v_tran;
                v_cmd.CommandText = arg_sql;
                int v_count = v_cmd.ExecuteNonQuery();
                // Commit is reached only if ExecuteNonQuery returns; on an exception the
                // transaction is disposed uncommitted. For a batch the count is the provider's
                // total, so one update and one delete of a row each give 2.
                v_tran.Commit();
                return v_count;
            }
        }

        /// <summary>
        /// 执行单条语句，返回影响行数
        /// </summary>
        public static int ExcStr(string arg_sql, params object[] arg_params)
        {
            using (DbConnection v_conn = OpenConnection())
            {
                DbCommand v_cmd = v_conn.CreateCommand();
                v_cmd.CommandText = arg_sql;
                AddParameters(v_cmd, arg_params);
                return v_cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 取表的下一个编号：加一与读回在同一事务中，并发时各得不同编号
        /// </summary>
        public static long GetTableId(string arg_table)
        {
            // Stripping "dbo." ignoring case makes "dbo.X" and "X" share one counter. Quotes in
            // the name are doubled because the name is inlined into the SQL.
            string v_name = SqlText(arg_table.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? arg_table.Substring(4) : arg_table);
            StringBuilder v_sql = new StringBuilder();
            // The row is created at 0 when missing and then incremented, so a table's first number
            // is 1, then 2, and so on.
            v_sql.Append("insert into Sys_TableId (table_name, max_id) select '" + v_name + "', 0 where not exists (select 1 from Sys_TableId where table_name='" + v_name + "')\r\n");
            v_sql.Append("update Sys_TableId set max_id=max_id+1 where table_name='" + v_name + "'\r\n");
            v_sql.Append("select max_id from Sys_TableId where table_name='" + v_name + "'");
            using (DbConnection v_conn = OpenConnection())
            using (DbTransaction v_tran = v_conn.BeginTransaction())
            {
                DbCommand v_cmd = v_conn.CreateCommand();
                v_cmd.Transaction = v_tran;
                v_cmd.CommandText = v_sql.ToString();
                long v_id = Convert.ToInt64(v_cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                v_tran.Commit();
                return v_id;
            }
        }

        public static DateTime GetServerDateTime()
        {
            // The time comes from the database server's getdate(), not the local clock. ReturnValu
            // formats it with the invariant culture, and the same culture parses it back here.
            return Convert.ToDateTime(ReturnValu("select getdate()"), CultureInfo.InvariantCulture);
        }

        public static DateTime GetServerDate()
        {
            return GetServerDateTime().Date;
        }

        /// <summary>
        /// 系统参数值；未设置时为空串
        /// </summary>
        public static string GetSysparaValue(string arg_name)
        {
            DataTable v_table = ReturnDataTable("select para_value from Sys_Para where para_name='" + SqlText(arg_name) + "'");
            // A missing row and a NULL value both give an empty string.
            return v_table.Rows.Count == 0 ? "" : v_table.Rows[0][0].ToString();
        }
        #endregion

        #region 保存
        private static string SqlText(string arg_text)
        {
            return arg_text.Replace("'", "''");
        }

        private static string SqlValue(object arg_value)
        {
            if (arg_value == null || arg_value == DBNull.Value)
            {
                return "NULL";
            }
            if (arg_value is DateTime)
            {
                // Values are written to whole seconds, so any milliseconds are dropped.
                return "'" + ((DateTime)arg_value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            if (arg_value is bool)
            {
                return (bool)arg_value ? "1" : "0";
            }
            if (arg_value is string || arg_value is char || arg_value is Guid)
            {
                return "'" + SqlText(arg_value.ToString()) + "'";
            }
            // Numbers reach this line and are written unquoted, with a dot for decimals whatever
            // the culture; for example 12.5m gives 12.5.
            return Convert.ToString(arg_value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 按行状态生成增、改、删语句；以 arg_keys 的第一个字段为主键，列出多个字段时只写这些字段，且只写数据库表中有的字段；改过的行只写改动的字段
        /// </summary>
        public static string ReturnSaveSql(DataTable arg_table, string arg_tablename, string arg_keys)
        {
            string[] v_keys = arg_keys.Split(',');
            string v_key = v_keys[0].Trim();
            // The where 1>1 query returns the table's columns with no rows. Columns the database
            // table lacks, such as a joined orgname, are therefore never written.
            DataTable v_dbtable = ReturnDataTable("select * from " + arg_tablename + " where 1>1");
            List<DataColumn> v_columns = new List<DataColumn>();
            foreach (DataColumn v_column in arg_table.Columns)
            {
                if (!v_dbtable.Columns.Contains(v_column.ColumnName))
                {
                    continue;
                }
                // Wrapping the space-free list in commas makes the match whole-name and
                // case-insensitive. For example "whsmove_M_ID, billno" becomes
                // ",whsmove_M_ID,billno,", which keeps billno but not a column named bill. The key
                // is the first listed name, so it passes this test too.
                if (v_keys.Length > 1 && ("," + arg_keys.Replace(" ", "") + ",").IndexOf("," + v_column.ColumnName + ",", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                v_columns.Add(v_column);
            }
            StringBuilder v_sql = new StringBuilder();
            foreach (DataRow v_row in arg_table.Rows)
            {
                switch (v_row.RowState)
                {
                    case DataRowState.Added:
                        StringBuilder v_names = new StringBuilder();
                        StringBuilder v_values = new StringBuilder();
                        foreach (DataColumn v_column in v_columns)
                        {
                            v_names.Append(v_names.Length > 0 ? "," : "").Append(v_column.ColumnName);
                            v_values.Append(v_values.Length > 0 ? "," : "").Append(SqlValue(v_row[v_column]));
                        }
                        v_sql.Append("insert into " + arg_tablename + " (" + v_names + ") values (" + v_values + ")\r\n");
                        break;
                    case DataRowState.Modified:
                        StringBuilder v_sets = new StringBuilder();
                        foreach (DataColumn v_column in v_columns)
                        {
                            // 只写与原值不同的字段
                            if (!v_row[v_column].Equals(v_row[v_column, DataRowVersion.Original]))
                            {
                                v_sets.Append(v_sets.Length > 0 ? "," : "").Append(v_column.ColumnName + "=" + SqlValue(v_row[v_column]));
                            }
                        }
                        // Equals treats two DBNull values as equal, so an untouched null column is
                        // skipped, and a row with no differing column writes no update. The where
                        // clause uses the key's original value, so a row whose key was edited
                        // still finds its old record.
                        if (v_sets.Length > 0) v_sql.Append("update " + arg_tablename + " set " + v_sets + " where " + v_key + "=" + SqlValue(v_row[v_key, DataRowVersion.Original]) + "\r\n");
                        break;
                    case DataRowState.Deleted:
                        // A deleted row keeps only its original version; reading its current
                        // values would throw.
                        v_sql.Append("delete from " + arg_tablename + " where " + v_key + "=" + SqlValue(v_row[v_key, DataRowVersion.Original]) + "\r\n");
                        break;
                }
            }
            return v_sql.ToString();
        }

        /// <summary>
        /// 保存表的改动，成功后接受改动
        /// </summary>
        public static int PublicSaveData(DataTable arg_table, string arg_tablename, string arg_keys)
        {
            string v_sql = ReturnSaveSql(arg_table, arg_tablename, arg_keys);
            int v_count = v_sql.Length > 0 ? ExcSql(v_sql) : 0;
            // AcceptChanges runs only after ExcSql returns, so a failed save keeps the row states
            // for a retry. Afterwards deleted rows leave the table, and modified rows that
            // produced no update also become Unchanged.
            arg_table.AcceptChanges();
            return v_count;
        }
        #endregion

        #region 界面
        /// <summary>
        /// 保存成功后通知：本库无界面，只写跟踪信息
        /// </summary>
        public static void OpenSaved()
        {
            System.Diagnostics.Trace.WriteLine("保存成功");
        }

        public static DialogResult Msg(string arg_text)
        {
            return MessageBox.Show(arg_text);
        }

        /// <summary>
        /// arg_type 为 2 时询问是否
        /// </summary>
        public static DialogResult Msg(string arg_text, int arg_type)
        {
            // Any arg_type other than 2 gives only an OK button, and the caption is empty.
            return MessageBox.Show(arg_text, "", arg_type == 2 ? MessageBoxButtons.YesNo : MessageBoxButtons.OK);
        }

        /// <summary>
        /// 把数据交给报表打印
        /// </summary>
        public static void Print(DataSet arg_data, string arg_report, string arg_title, string arg_printer)
        {
            ReportPrinter.Print(arg_data, arg_report);
        }
        #endregion
    }
}
