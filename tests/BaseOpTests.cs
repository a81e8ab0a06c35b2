/*
 * xUnit tests for BaseOp's numbering, single-value reads, Config.ini reading and save-SQL
 * generation. xUnit builds a new instance for every test, so the constructor's TestDb.Create call
 * runs before each one.
 */
using System;
using System.Data;
using System.IO;
using BaseClient;
using Xunit;

namespace StoreLogic.Tests
{
    public class BaseOpTests
    {
        public BaseOpTests()
        {
            TestDb.Create();
        }

        [Fact]
        public void GetTableId_counts_up_per_table_and_dbo_names_the_same_table()
        {
            // A table's first number is 1. The dbo. spelling continues the same counter, while a
            // different table starts its own.
            Assert.Equal(1, BaseOp.GetTableId("Tb_Whs_StoMove_M"));
            Assert.Equal(2, BaseOp.GetTableId("dbo.Tb_Whs_StoMove_M"));
            Assert.Equal(1, BaseOp.GetTableId("Tb_Whs_StoMove_D"));
        }

        [Fact]
        public void ReturnValu_answers_zero_for_no_row_and_for_null()
        {
            Assert.Equal("0", BaseOp.ReturnValu("select billno from Tb_Whs_StoMove_M"));
            TestDb.Exec("insert into Tb_Whs_StoMove_M (whsmove_M_ID) values (1)");
            // The inserted row has no billno, so its NULL reads as "0", just as no row does.
            Assert.Equal("0", BaseOp.ReturnValu("select billno from Tb_Whs_StoMove_M"));
            Assert.Equal("1", BaseOp.ReturnValu("select count(*) from Tb_Whs_StoMove_M"));
        }

        [Fact]
        public void ReadIniData_reads_the_key_of_its_section_or_the_default()
        {
            string v_file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini");
            // The ';' line is a comment and [Store] is a different section, so 1 is expected.
            // Because the first match wins, this holds only if no earlier BUSINESS section in the
            // file sets StockAmt.
            File.AppendAllText(v_file, "[BUSINESS]\n; StockAmt=9\n StockAmt = 1 \n[Store]\nStockAmt=2\n");
            Assert.Equal("1", BaseOp.ReadIniData("business", "StockAmt", "x"));
            Assert.Equal("x", BaseOp.ReadIniData("BUSINESS", "Missing", "x"));
        }

        [Fact]
        public void ReturnSaveSql_writes_added_changed_and_deleted_rows_by_the_first_key()
        {
            DataTable v_table = BaseOp.ReturnDataTable("select m.*, 'joined' as orgname from Tb_Whs_StoMove_M m where 1>1");
            // orgname comes from the query, not from the table, so it must not be written;
            // "O'Neil" checks that the quote is escaped.
            v_table.Rows.Add(v_table.NewRow().ItemArray);
            v_table.Rows[0]["whsmove_M_ID"] = 1;
            v_table.Rows[0]["billno"] = "O'Neil";
            v_table.Rows[0]["orgname"] = "not written";
            v_table.Rows.Add(v_table.NewRow());
            v_table.Rows[1]["whsmove_M_ID"] = 2;
            v_table.Rows[1]["credate"] = new DateTime(2026, 12, 1, 8, 30, 0);
            Assert.Equal(2, BaseOp.PublicSaveData(v_table, "Tb_Whs_StoMove_M", "whsmove_M_ID"));

            // The save has accepted the changes, so row 0 is now Modified in billno only and row 1
            // is Deleted, which gives one update and one delete.
            v_table.Rows[0]["billno"] = "B2";
            v_table.Rows[1].Delete();
            Assert.Equal(2, TestDb.Exec(BaseOp.ReturnSaveSql(v_table, "dbo.Tb_Whs_StoMove_M", "whsmove_M_ID")));
            Assert.Equal("B2", TestDb.Value("select billno from Tb_Whs_StoMove_M where whsmove_M_ID=1"));
            Assert.Equal("1", TestDb.Value("select count(*) from Tb_Whs_StoMove_M"));
        }

        [Fact]
        public void ReturnSaveSql_with_a_column_list_writes_only_those_columns()
        {
            DataTable v_table = BaseOp.ReturnDataTable("select * from Tb_Whs_StoMove_M where 1>1");
            DataRow v_row = v_table.NewRow();
            v_row["whsmove_M_ID"] = 5;
            v_row["billno"] = "B5";
            v_row["Remark"] = "left out";
            v_table.Rows.Add(v_row);
            // With two names listed, only those columns are written, so Remark stays unset.
            TestDb.Exec(BaseOp.ReturnSaveSql(v_table, "Tb_Whs_StoMove_M", "whsmove_M_ID,billno"));
            Assert.Equal("B5", TestDb.Value("select billno from Tb_Whs_StoMove_M where whsmove_M_ID=5"));
            Assert.Equal("0", TestDb.Value("select Remark from Tb_Whs_StoMove_M where whsmove_M_ID=5"));
        }
    }
}
