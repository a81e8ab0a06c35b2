// Stand-in for the application server's services (common, report and file services), which are
// not available here. The server's own computations are not rebuilt: UpdateStorage,
// UpdateFreezeStorage and SendReport record the request in StandIn_Request; GetFeeAmt,
// CountHisDayWhsPd(_Show) and StatFee answer from the stand-in's own tables, which tests fill.
// The file service keeps its files in the folder set by [FILESTORE] Path in Config.ini.
using System;
using System.Data;
using System.IO;
using System.IO.Compression;

namespace BaseClient
{
    public class CallCommonService
    {
        /// <summary>
        /// 应用服务替身自己的表，由数据库替身在连接时建立
        /// </summary>
        internal const string StandInTables =
            "create table if not exists StandIn_Request (service varchar(50), arg varchar(200));" +
            "create table if not exists StandIn_FeeAmt (csid bigint, storeid bigint, feetype varchar(20), feeid varchar(20), fee_amt decimal(18,2), fee_actual_amt decimal(18,2)," +
            " start_dt decimal(18,0), end_dt varchar(20), lst_dt decimal(18,0), lst_amt decimal(18,2), min_amt varchar(20), pay_period varchar(20), shouldpaydate varchar(20), shouldpaydate2 varchar(20), lst_unit varchar(20));" +
            "create table if not exists StandIn_HisDayWhsPd (csid int, bgdate varchar(20), countday varchar(20), show int, store_no varchar(50), fee_amt decimal(18,2));" +
            "create table if not exists StandIn_StatFee (csno varchar(50), fee_name varchar(50), fee_amt decimal(18,2));";

        internal static DataSet Request(string arg_service, string arg_arg)
        {
            BaseOp.ExcStr("insert into StandIn_Request (service, arg) values ('" + arg_service + "','" + arg_arg.Replace("'", "''") + "')");
            return BaseOp.ReturnDataSet("select service, arg from StandIn_Request where service='" + arg_service + "' and arg='" + arg_arg.Replace("'", "''") + "'");
        }

        public void UpdateStorage(long arg_storeid)
        {
            Request("UpdateStorage", arg_storeid.ToString());
        }

        public void UpdateFreezeStorage(long arg_freezeid)
        {
            Request("UpdateFreezeStorage", arg_freezeid.ToString());
        }

        public DataSet GetFeeAmt(long arg_csid, long arg_storeid, string arg_feetype, string arg_feeid)
        {
            return BaseOp.ReturnDataSet("select fee_amt, fee_actual_amt, start_dt, end_dt, lst_dt, lst_amt, min_amt, pay_period, shouldpaydate, shouldpaydate2, lst_unit from StandIn_FeeAmt where csid=" + arg_csid + " and storeid=" + arg_storeid
                + " and feetype='" + arg_feetype.Replace("'", "''") + "' and feeid='" + arg_feeid.Replace("'", "''") + "'");
        }

        public DataSet CountHisDayWhsPd(int arg_csid, string arg_bgdate, string arg_countday)
        {
            return HisDayWhsPd(arg_csid, arg_bgdate, arg_countday, 0);
        }

        public DataSet CountHisDayWhsPd_Show(int arg_csid, string arg_bgdate, string arg_countday)
        {
            return HisDayWhsPd(arg_csid, arg_bgdate, arg_countday, 1);
        }

        private static DataSet HisDayWhsPd(int arg_csid, string arg_bgdate, string arg_countday, int arg_show)
        {
            return BaseOp.ReturnDataSet("select store_no, fee_amt from StandIn_HisDayWhsPd where csid=" + arg_csid + " and show=" + arg_show
                + " and bgdate='" + arg_bgdate.Replace("'", "''") + "' and countday='" + arg_countday.Replace("'", "''") + "'");
        }
    }

    public class CallReportService
    {
        public DataSet SendReport(long arg_storeid, int arg_reporttype)
        {
            return CallCommonService.Request("SendReport", arg_storeid + "," + arg_reporttype);
        }

        public DataSet StatFee(string arg_csno, string arg_cs_no, string arg_orderno, string arg_carryno, string arg_bgdate, string arg_eddate, string arg_stype, string arg_feetype, string arg_storetype)
        {
            return BaseOp.ReturnDataSet("select csno, fee_name, fee_amt from StandIn_StatFee where csno='" + arg_csno.Replace("'", "''") + "'");
        }
    }

    public class CallFileManageService
    {
        /// <summary>
        /// 文件库中 arg_folder 下的文件压缩后返回；文件不存在时返回 null
        /// </summary>
        public byte[] Compress(string arg_folder, string arg_file)
        {
            string v_path = Path.Combine(Path.Combine(BaseOp.ReadIniData("FILESTORE", "Path", ""), arg_folder.Replace('\\', '/')), arg_file);
            if (!File.Exists(v_path))
            {
                return null;
            }
            using (MemoryStream v_out = new MemoryStream())
            {
                using (GZipStream v_zip = new GZipStream(v_out, CompressionMode.Compress))
                {
                    byte[] v_bytes = File.ReadAllBytes(v_path);
                    v_zip.Write(v_bytes, 0, v_bytes.Length);
                }
                return v_out.ToArray();
            }
        }

        /// <summary>
        /// 解压写到 arg_path，返回写入的字节数
        /// </summary>
        public int Decompress(byte[] arg_bytes, string arg_path)
        {
            using (GZipStream v_zip = new GZipStream(new MemoryStream(arg_bytes), CompressionMode.Decompress))
            using (MemoryStream v_out = new MemoryStream())
            {
                v_zip.CopyTo(v_out);
                string v_dir = Path.GetDirectoryName(arg_path);
                if (!string.IsNullOrEmpty(v_dir)) Directory.CreateDirectory(v_dir);
                File.WriteAllBytes(arg_path, v_out.ToArray());
                return (int)v_out.Length;
            }
        }
    }
}
