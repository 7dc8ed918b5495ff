// Stand-in for the report service client and the ERP's Oracle database behind it: it runs the
// command's SQL as written, with its parameter values, on a local PostgreSQL (stubs/intex.sql),
// and answers the rows with the column names in upper case, as Oracle gives them.
using System;
using System.Data;
using System.Data.OracleClient;
using Npgsql;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private readonly string connectionString = Environment.GetEnvironmentVariable("INTEX_DB")
            ?? "Host=localhost;Username=intex;Password=intex;Database=intex";

        public DataSet GetData(OracleCommand command)
        {
            DataSet result = new DataSet();
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand(command.CommandText, connection))
            {
                foreach (OracleParameter parameter in command.Parameters)
                {
                    npgsqlCommand.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
                }
                new NpgsqlDataAdapter(npgsqlCommand).Fill(result);
            }
            foreach (DataTable table in result.Tables)
            {
                foreach (DataColumn column in table.Columns)
                {
                    column.ColumnName = column.ColumnName.ToUpperInvariant();
                }
            }
            return result;
        }
    }
}
