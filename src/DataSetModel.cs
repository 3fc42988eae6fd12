/*
 * Fills a new DataSet named DataSet1 with every row of ZTABELAS through a SqlConnection built from
 * the given string; the using block disposes the connection when the method returns.
 */
using System.Data;
using System.Data.SqlClient;

namespace Gestor
{
    public class DataSetModel
    {
        private SqlConnection sqlCon;

        public DataSet GetDados(string ConString, string sql)
        {
            this.sqlCon = new SqlConnection(ConString);
            using (this.sqlCon)
            {
                DataSet dset = new DataSet("DataSet1");
                SqlDataAdapter da = new SqlDataAdapter();
                SqlCommand cmd = new SqlCommand();
                sql = "SELECT * FROM ZTABELAS";

                cmd.Connection = sqlCon;
                cmd.CommandText = sql;
                da.SelectCommand = cmd;
                da.Fill(dset);
                return dset;
            }
        }
    }
}
