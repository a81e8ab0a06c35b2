using System.Data;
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
            Assert.Equal(1, BaseOp.GetTableId("Tb_Whs_StoMove_M"));
            Assert.Equal(2, BaseOp.GetTableId("dbo.Tb_Whs_StoMove_M"));
            Assert.Equal(1, BaseOp.GetTableId("Tb_Whs_StoMove_D"));
        }
    }
}
