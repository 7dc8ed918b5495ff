/*
 * Test helpers that write fixture rows and read results through the same service client the report
 * uses. Run names its values P0, P1 and so on, to fill the :P0-style placeholders in the SQL,
 * sends the command through one shared client, and ignores any rows it gets back. Clear, Receipt
 * and Colour are built on Run. Data and Parameters hand that same client to the code under test,
 * and Criteria and Column build its input and read its output.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using System.Text;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// Writes a test's rows through the report service and joins WGFMOVData as WGFMOV.SetUp does.
    /// Each test owns its dates and finish codes, and clears them before it writes.
    /// </summary>
    static class Intex
    {
        static readonly IntexReptServBLClient Proxy = new IntexReptServBLClient();

        /// <summary>Text as the Oracle client hands it: the ISO-8859-1 characters of the GB2312 bytes.</summary>
        public static string AsOracle(string text)
        {
            // Each GB2312 byte becomes one Latin-1 character, so a two-character Chinese string
            // such as "一厂" turns into four characters.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        public static void Run(string sql, params object[] values)
        {
            OracleCommand command = new OracleConnection().CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Value i is named "P" + i, so the first value fills :P0; the SQL must use one
                // placeholder for each value passed.
                command.Parameters.Add(new OracleParameter("P" + i, values[i]));
            }
            Proxy.GetData(command);
        }

        public static void Clear(params string[] dates)
        {
            foreach (string date in dates)
            {
                // Only rows of the given date are removed from the two receipt tables and
                // ICC_WBMOV, so every test picks dates no other test uses.
                Run("DELETE FROM FABRIC_INCOME_DAILY WHERE WBEWBUCHDAT = :P0", date);
                Run("DELETE FROM FABRIC_INCOME_DAILY_M WHERE WBEWBUCHDAT = :P0", date);
                Run("DELETE FROM ICC_WBMOV WHERE ICCWBMDAT = :P0", date);
            }
        }

        /// <summary>A movement in FABRIC_INCOME_DAILY or FABRIC_INCOME_DAILY_M.</summary>
        public static void Receipt(string table, string date, string hour, string type, string article, string finish,
            string code, string batch, string order, long pieces, decimal? yards)
        {
            // The values fill the columns in order: date, hour, the factory (always 一厂), type,
            // finish, article, code, batch, order, an empty string, pieces and yards. Factory,
            // finish and batch are converted by AsOracle first, and a null yards value reaches the
            // database as DBNull.
            Run("INSERT INTO " + table + " VALUES (:P0, :P1, :P2, :P3, :P4, :P5, :P6, :P7, :P8, '', :P9, :P10)",
                date, hour, AsOracle("一厂"), type, AsOracle(finish), article, code, AsOracle(batch), order, pieces, yards);
        }

        public static void Colour(string finish, string description)
        {
            // The key is the finish with "00" in front, and the stored text is "L" plus the
            // converted description. Deleting first keeps a rerun from adding a second row for the
            // same key.
            Run("DELETE FROM SDDAT WHERE SDKEY = :P0", "00" + finish);
            Run("INSERT INTO SDDAT VALUES ('9998', :P0, :P1)", "00" + finish, "L" + AsOracle(description));
        }

        public static WGFMOVData Data()
        {
            WGFMOVData data = new WGFMOVData();
            // Connection and client are set directly on the parameterless object, so its queries
            // read the rows these helpers wrote.
            data.OracleDB = new OracleConnection();
            data.proxy = Proxy;
            return data;
        }

        public static Dictionary<string, object> Parameters()
        {
            return new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() }, { "proxy", Proxy },
                { "Company", "ZENVAREL" }, { "ExcelFile", "ZENVARELInventory.xls" },
            };
        }

        /// <summary>The criteria row with the columns of WGFMOV's tableUI.</summary>
        public static DataRow Criteria(string from, string to, string article = "", string batch = "")
        {
            DataTable tableUI = new DataTable("UIData");
            foreach (string name in new[] { "INVDATE", "LASTINVDATE", "WBSRTDATE", "WBENTDATE", "BATCH", "ARTICLE" })
            {
                tableUI.Columns.Add(name, typeof(string));
            }
            // The row is never added to its table. INVDATE and LASTINVDATE stay DBNull, and empty
            // article and batch strings are the defaults.
            DataRow row = tableUI.NewRow();
            row["WBSRTDATE"] = from;
            row["WBENTDATE"] = to;
            row["BATCH"] = batch;
            row["ARTICLE"] = article;
            return row;
        }

        public static List<string> Column(DataSet set, string table, string column)
        {
            // Values go through ToString, so they compare as text: 8 pieces gives "8", and DBNull
            // gives "".
            return set.Tables[table].Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToList();
        }
    }
}
