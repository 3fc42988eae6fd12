using System.Data;
using System.Linq;
using Xunit;

namespace Gestor.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void DataSetModelReadsTheSeededTablesThroughTheStandIn()
        {
            DataSet ds = new DataSetModel().GetDados(Stack.ConnectionString, "ignored");
            var nomes = ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["NOME"]).ToList();
            Assert.Contains("ZTABELAS", nomes);
            Assert.Contains("ZUSUARIO", nomes);
        }
    }
}
