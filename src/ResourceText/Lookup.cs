/*
 * Holds a fixed table of text pieces for the Whsfreeze bills, and GetString is the only way to
 * read them. The pieces are display names, column names, SQL filter prefixes and whole statements
 * over Whsfreeze_M, Whsfreeze_D, StorageData and related tables. Many are meant to be joined with
 * values placed between them. For example, 27018 ends in "where 1=1 ", so appending 27108, a stype
 * value and 27138 gives a complete query, and 27138 closes the quote that 27108 opens.
 */
using System;
using System.Collections.Generic;

namespace ResourceText
{
    /// <summary>
    /// 冻结单（OparateStorageFreeze）的字符串表，按偏移取
    /// </summary>
    internal static class Lookup
    {
        /// <summary>
        /// Keys must stay unique: a repeated key makes this initializer throw, and the class then
        /// fails on first use with a TypeInitializationException. Values may repeat, as the lone
        /// quote at 14544 and 16424 does. Pieces ending in "=" or "='" expect the caller to append
        /// a value and, where a quote is open, close it with one of those quote entries. Many
        /// queries skip bills and details whose state is 'I', the value that 52274 and 52386 set.
        /// 52752 nets quantities per storageid with '解冻' rows counted as negative, so 10 frozen and
        /// 4 unfrozen give 6, and no rows give 0 through isnull.
        /// </summary>
        private static readonly Dictionary<int, string> _strings = new Dictionary<int, string>
        {
            { 0, "自己" },
            { 12, "本部门" },
            { 26, "下属部门" },
            { 38, "整个企业" },
            { 52, " and m.createid=" },
            { 84, " and m.orgid=" },
            { 116, " and m.deptid=" },
            { 1016, "0" },
            { 1134, "trackid" },
            { 14544, "'" },
            { 15056, "state" },
            { 15070, "orgid" },
            { 15084, "dept" },
            { 15096, "deptid" },
            { 15112, "receiver" },
            { 15132, "creater" },
            { 15150, "createid" },
            { 15196, "remark" },
            { 15216, "库存冻结" },
            { 15226, "wh_Code" },
            { 15626, " order by Whsfreeze_Did" },
            { 15974, "materialid" },
            { 15998, "matid" },
            { 16016, "batchno" },
            { 16034, "batch" },
            { 16046, "warehouseid" },
            { 16068, "whsid" },
            { 16084, "location" },
            { 16102, "locationid" },
            { 16114, "ownerid" },
            { 16140, "ownid" },
            { 16160, "stockqty" },
            { 16182, "realqty" },
            { 16218, "matstate" },
            { 16238, "matstatus" },
            { 16252, "batchdate" },
            { 16276, "bdate" },
            { 16294, "shelflifedays" },
            { 16328, "shelflife" },
            { 16356, "freezeqty" },
            { 16378, "storageid='" },
            { 16402, "storageid" },
            { 16424, "'" },
            { 16456, "select s.*, s.stotid as storageid, s.realqty as freezeqty from StorageData s where " },
            { 16558, " order by s.stotid" },
            { 25648, "stockid" },
            { 25664, "stotid" },
            { 25694, "trackno" },
            { 26330, "select count(*) from Whsfreeze_M where billno='" },
            { 26454, "select state from Whsfreeze_M where Whsfreeze_MID=" },
            { 26566, "update Whsfreeze_M set state='" },
            { 26638, "' where Whsfreeze_MID=" },
            { 26686, "select * from Whsfreeze_M where 1>1 " },
            { 26802, "select * from Whsfreeze_D where 1>1 " },
            { 26916, "Whsfreeze_M" },
            { 26942, "Whsfreeze_MID" },
            { 26972, "stype" },
            { 26986, "credate" },
            { 27018, "select m.*, c.comp_name as orgname from Whsfreeze_M m left join tb_Comp c on m.orgid=c.comp_id where 1=1 " },
            { 27108, " and m.stype='" },
            { 27138, "' order by m.Whsfreeze_MID desc" },
            { 27254, "select d.*, m.credate from WHSCHECK_D d inner join (select WhsCheck_MID, Posted_Date as credate, Posted_ID as createid, Org_ID as orgid, DeptId as deptid from WHSCHECK_M) m on d.WhsCheck_MID=m.WhsCheck_MID where 1=1 " },
            { 27360, " order by 1" },
            { 27428, "select d.*, m.billno, m.credate from Tb_Whs_StoMove_D d inner join Tb_Whs_StoMove_M m on d.whsmove_M_ID=m.whsmove_M_ID where m.approve<>'I' " },
            { 27532, "select d.*, m.billno, m.credate from Whsfreeze_D d inner join Whsfreeze_M m on d.Whsfreeze_MID=m.Whsfreeze_MID where m.stype='冻结' and m.state<>'I' " },
            { 27634, "select s.*, d.storageid, d.freezeqty, d.Whsfreeze_Did as freezedid, m.billno from Whsfreeze_D d inner join Whsfreeze_M m on d.Whsfreeze_MID=m.Whsfreeze_MID inner join StorageData s on s.stotid=d.storageid where m.stype='冻结' and m.state<>'I' and not exists (select 1 from Whsfreeze_D t where t.freezedid=d.Whsfreeze_Did and t.state<>'I') " },
            { 42540, "select d.*, m.billno, m.credate from Whsfreeze_D d inner join Whsfreeze_M m on d.Whsfreeze_MID=m.Whsfreeze_MID where m.stype='解冻' and m.state<>'I' " },
            { 52074, "select m.*, c.comp_name as orgname from Whsfreeze_M m left join tb_Comp c on m.orgid=c.comp_id where m.Whsfreeze_MID=" },
            { 52172, " select * from Whsfreeze_D where Whsfreeze_MID=" },
            { 52274, "update Whsfreeze_M set state='I' where Whsfreeze_MID=" },
            { 52386, " update Whsfreeze_D set state='I' where Whsfreeze_MID=" },
            { 52498, "whsfreeze_mid" },
            { 52528, "Whsfreeze_D" },
            { 52554, "Whsfreeze_Did" },
            { 52584, "冻结" },
            { 52592, "storageid" },
            { 52614, "StoTid" },
            { 52628, "freezedid" },
            { 52644, "select * from Whsfreeze_M where Whsfreeze_MID=" },
            { 52752, "select isnull(sum(case m.stype when '解冻' then -d.freezeqty else d.freezeqty end),0) from Whsfreeze_D d inner join Whsfreeze_M m on d.Whsfreeze_MID=m.Whsfreeze_MID where m.state<>'I' and d.state<>'I' and d.storageid=" },
            { 52864, "select isnull(realqty,0) from StorageData where stotid=" },
            { 53102, "select count(*) from Whsfreeze_D where state<>'I' and freezedid=" },
            { 53246, "select count(*) from Whsfreeze_D t inner join Whsfreeze_D f on t.freezedid=f.Whsfreeze_Did where t.state<>'I' and f.Whsfreeze_MID=" },
        };

        /// <summary>
        /// A key that is not in the table throws an ArgumentOutOfRangeException carrying that key
        /// instead of returning null. A wrong offset therefore fails at the call rather than
        /// producing broken SQL.
        /// </summary>
        internal static string GetString(int arg_offset)
        {
            string v_text;
            if (!_strings.TryGetValue(arg_offset, out v_text))
            {
                throw new ArgumentOutOfRangeException("arg_offset", arg_offset, "unknown string offset");
            }
            return v_text;
        }
    }
}
