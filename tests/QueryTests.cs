/*
 * Integration tests that write fixture rows through the service client and check the two tables
 * BuildWBBST, BuildWBBST1 and BuildWBBST2 return: the detail table WBBEW and the totals table
 * WGFSUM. Each test clears and writes its own dates and finish codes, so no test sees another's
 * rows. They need the database behind the client to be reachable.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using ReflectionStudio.Core.Database;
using Xunit;
using static WPFExcelReport.Tests.Intex;

namespace WPFExcelReport.Tests
{
    public class QueryTests
    {
        [Fact]
        public void Query_decodes_adds_colour_leaves_out_returns_and_totals_per_group()
        {
            Clear("20310101");
            Colour("QF1", "大红");
            Receipt("FABRIC_INCOME_DAILY", "20310101", "08", "NORMAL", "QA1", "QF1", "13", "批1", "O1", 5, 100.5m);
            Receipt("FABRIC_INCOME_DAILY", "20310101", "09", "NORMAL", "QA1", "QF1", "27", "批1", "O2", 3, 50m);
            Receipt("FABRIC_INCOME_DAILY", "20310101", "10", "RETURN", "QA1", "QF1", "13", "批1", "O3", 7, 70m);

            DataSet result = Data().BuildWBBST(Criteria("20310101", "20310101"));

            // O3 is absent because its type is RETURN; the NORMAL rows with codes 13 and 27 both
            // stay.
            Assert.Equal(new[] { "O1", "O2" }, Column(result, "WBBEW", "ORDERNO"));
            // The factory and colour were stored converted by AsOracle, so the test expects them
            // decoded back to readable Chinese; the colour comes from the SDDAT row keyed "00QF1".
            Assert.Equal(new[] { "一厂", "一厂" }, Column(result, "WBBEW", "FACTORY"));
            Assert.Equal(new[] { "大红", "大红" }, Column(result, "WBBEW", "COLORDES"));
            DataRow total = Assert.Single(result.Tables["WGFSUM"].Rows.Cast<DataRow>());
            // The one group totals 100.5 + 50 = 150.5 yards and 5 + 3 = 8 pieces; the returned 7
            // pieces and 70 yards are left out.
            Assert.Equal(new object[] { "一厂", "QA1", "QF1", "大红", "批1", 150.5, 8 }, total.ItemArray);

            // Built as GenerateReport builds it, with the parameter dictionary.
            Dictionary<string, object> dicParamater = Parameters();
            // This builds the object with the parameter dictionary and then sets its connection
            // and client; it must give the same 8 pieces.
            WGFMOVData exportData = new WGFMOVData(dicParamater);
            exportData.OracleDB = (OracleConnection)dicParamater["OracleDB"];
            exportData.proxy = (IntexReptServBLClient)dicParamater["proxy"];
            Assert.Equal(new[] { "8" }, Column(exportData.BuildWBBST(Criteria("20310101", "20310101")), "WGFSUM", "PCNUM"));
        }

        [Fact]
        public void Query1_reads_the_M_table_keeps_returns_and_counts_a_missing_length_as_0()
        {
            Clear("20310201");
            Receipt("FABRIC_INCOME_DAILY_M", "20310201", "08", "NORMAL", "QA2", "QF2", "13", "B2", "O1", 1, 10m);
            Receipt("FABRIC_INCOME_DAILY_M", "20310201", "09", "RETURN", "QA2", "QF2", "13", "B2", "O2", 2, null);

            DataSet result = Data().BuildWBBST1(Criteria("20310201", "20310201"));

            // Unlike BuildWBBST, this query keeps the RETURN row.
            Assert.Equal(new[] { "NORMAL", "RETURN" }, Column(result, "WBBEW", "TYPE"));
            // Pieces add up to 1 + 2 = 3, and the null length of O2 counts as 0, so the yards stay
            // at 10.
            Assert.Equal(new[] { "3" }, Column(result, "WGFSUM", "PCNUM"));
            Assert.Equal(new[] { "10" }, Column(result, "WGFSUM", "WBEWMTR"));
        }

        [Fact]
        public void Query2_groups_in_SQL_turns_length_into_yards_sets_type_and_merges_beside_Query()
        {
            Clear("20310301");
            // This writes five movements for one day: three with code 13 (lengths 91440, 45720 and
            // -45720), one with code 10 (9144) and one with code 20 (9144).
            Run("INSERT INTO ICC_WBMOV SELECT '20310301', :P0, BS, KRS, '000123', '005', :P1, 'QA3', 'RED', '01', 'B3', MTR, 'F', 'IN', 'L1' " +
                "FROM (VALUES ('13', 'FR', 91440), ('13', 'FR', 45720), ('13', 'FR', -45720), ('10', 'XB', 9144), ('20', 'XB', 9144)) v(BS, KRS, MTR)",
                AsOracle("二厂"), AsOracle("QF3"));
            INTEXDataSet setUI = new INTEXDataSet();
            WGFMOVData data = Data();
            DataRow criteria = Criteria("20310301", "20310301");

            // Clear drops the rows but keeps the tables and columns, so the BuildWBBST2 rows must
            // merge into the columns BuildWBBST made.
            setUI.Merge(data.BuildWBBST(criteria));
            setUI.Clear();
            setUI.Merge(data.BuildWBBST2(criteria));

            DataTable detail = setUI.Tables["WBBEW"];
            Assert.Equal(2, detail.Rows.Count);
            // The code 20 row is dropped. Code 10 becomes UNKNOWN with 9144 read as 10 yards. The
            // article joins its three parts, and the order drops the leading zeros of 000123 and
            // 005.
            Assert.Equal(new object[] { "二厂", "QA3-RED-01", "10", "UNKNOWN", "XB-123-5", 1L, 10m },
                new[] { "FACTORY", "ARTICLE", "WBEWBS", "TYPE", "ORDERNO", "PCNUM", "WBEWMTR" }.Select(c => detail.Rows[0][c]));
            // The three code 13 rows become one REWORK row: their lengths sum to 91440, read as
            // 100 yards, and the test expects 1 piece.
            Assert.Equal(new object[] { "13", "REWORK", "FR-123-5", 1L, 100m },
                new[] { "WBEWBS", "TYPE", "ORDERNO", "PCNUM", "WBEWMTR" }.Select(c => detail.Rows[1][c]));
            // The totals are 1 + 1 = 2 pieces and 100 + 10 = 110 yards.
            Assert.Equal(new[] { "2" }, Column(setUI, "WGFSUM", "PCNUM"));
            Assert.Equal(new[] { "110" }, Column(setUI, "WGFSUM", "WBEWMTR"));
        }

        [Fact]
        public void A_code_outside_the_kept_list_leaves_detail_and_totals_while_41_stays()
        {
            Clear("20310401");
            Receipt("FABRIC_INCOME_DAILY", "20310401", "08", "NORMAL", "QA4", "QF4", "20", "B4", "O1", 4, 40m);
            Receipt("FABRIC_INCOME_DAILY", "20310401", "09", "NORMAL", "QA4", "QF4", "41", "B4", "O2", -1, -5m);

            DataSet result = Data().BuildWBBST(Criteria("20310401", "20310401"));

            // Code 20 leaves the detail, while code 41 stays with its negative values, so the
            // totals are -1 piece and -5 yards.
            Assert.Equal(new[] { "O2" }, Column(result, "WBBEW", "ORDERNO"));
            Assert.Equal(new[] { "-1" }, Column(result, "WGFSUM", "PCNUM"));
            Assert.Equal(new[] { "-5" }, Column(result, "WGFSUM", "WBEWMTR"));
        }

        [Fact]
        public void Date_range_and_article_and_batch_prefixes_select_rows_and_empty_prefixes_match_all()
        {
            Clear("20310510", "20310511", "20310512");
            Receipt("FABRIC_INCOME_DAILY", "20310510", "08", "NORMAL", "QB1", "QF5", "13", "X1", "EARLY", 1, 1m);
            Receipt("FABRIC_INCOME_DAILY", "20310511", "08", "NORMAL", "QB1", "QF5", "13", "X1", "MATCH", 1, 1m);
            Receipt("FABRIC_INCOME_DAILY", "20310511", "09", "NORMAL", "QC1", "QF5", "13", "X1", "ARTICLE", 1, 1m);
            Receipt("FABRIC_INCOME_DAILY", "20310512", "08", "NORMAL", "QB1", "QF5", "13", "Y1", "BATCH", 1, 1m);

            // Dates run from 20310511 through 20310512, so EARLY is out. With the "QB" and "X"
            // prefixes, article QC1 and batch Y1 also drop out, and only MATCH is left.
            DataSet selected = Data().BuildWBBST(Criteria("20310511", "20310512", "QB", "X"));
            DataSet all = Data().BuildWBBST(Criteria("20310511", "20310512"));

            Assert.Equal(new[] { "MATCH" }, Column(selected, "WBBEW", "ORDERNO"));
            Assert.Equal(new[] { "MATCH", "ARTICLE", "BATCH" }, Column(all, "WBBEW", "ORDERNO"));
        }
    }
}
