/*
 * Fills an existing .xls template. The whole workbook is read into memory, the head table is
 * written to the first sheet and the detail table to the second, and then the file is overwritten
 * with the result. Each sheet gets a row of column names followed by one row per data row, with
 * every value written as text from ToString.
 */
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace BaseClient
{
    /// <summary>
    /// 导出 Excel
    /// </summary>
    public static class DataExPort
    {
        /// <summary>
        /// 用模板文件导出：表头数据写第一页，明细写第二页，各带一行列名；返回写入的行数
        /// </summary>
        public static int ExportExcel(int arg_exportid, DataTable arg_head, DataTable arg_detail, string arg_file)
        {
            HSSFWorkbook v_book;
            using (FileStream v_stream = new FileStream(arg_file, FileMode.Open, FileAccess.Read))
            {
                v_book = new HSSFWorkbook(v_stream);
            }
            int v_count = WriteSheet(v_book, 0, arg_head) + WriteSheet(v_book, 1, arg_detail);
            // The read stream is already closed when this one opens the same path, and
            // FileMode.Create truncates it, so the filled workbook replaces the template.
            using (FileStream v_stream = new FileStream(arg_file, FileMode.Create, FileAccess.Write))
            {
                v_book.Write(v_stream);
            }
            return v_count;
        }

        private static int WriteSheet(HSSFWorkbook arg_book, int arg_index, DataTable arg_table)
        {
            while (arg_book.NumberOfSheets <= arg_index)
            {
                arg_book.CreateSheet();
            }
            ISheet v_sheet = arg_book.GetSheetAt(arg_index);
            IRow v_head = v_sheet.CreateRow(0);
            for (int i = 0; i < arg_table.Columns.Count; i++)
            {
                v_head.CreateCell(i).SetCellValue(arg_table.Columns[i].ColumnName);
            }
            for (int r = 0; r < arg_table.Rows.Count; r++)
            {
                IRow v_row = v_sheet.CreateRow(r + 1);
                for (int i = 0; i < arg_table.Columns.Count; i++)
                {
                    v_row.CreateCell(i).SetCellValue(arg_table.Rows[r][i].ToString());
                }
            }
            // The column-name row is not counted: a head table of 1 row and a detail table of 3
            // rows give 4.
            return arg_table.Rows.Count;
        }
    }
}
