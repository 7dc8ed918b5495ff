/*
 * Integration tests of the Excel export. The constructor writes three receipts for one day and
 * runs BuildWBBST once. Each test then exports those rows with a different PrintType and checks
 * the saved workbook, the .prn file or the Visible flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ExcelX.ExcelLib;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;
using static WPFExcelReport.Tests.Intex;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The three exports write the same day's workbook, so they stay in this one class and run one
    /// after another.
    /// </summary>
    public class ReportTests
    {
        readonly DataSet query;
        readonly string workbook;

        public ReportTests()
        {
            // xUnit creates a new instance for each test, so the rows are cleared and written
            // again before each export.
            Clear("20310601");
            Receipt("FABRIC_INCOME_DAILY", "20310601", "08", "NORMAL", "RA1", "RF1", "13", "B6", "O1", 2, 30m);
            Receipt("FABRIC_INCOME_DAILY", "20310601", "09", "NORMAL", "RA2", "RF1", "13", "B6", "O2", 1, 10m);
            // O3 offsets O2 (1 - 1 = 0 pieces and 10 - 10 = 0 yards), which gives RA2 a zero total
            // row.
            Receipt("FABRIC_INCOME_DAILY", "20310601", "10", "NORMAL", "RA2", "RF1", "41", "B6", "O3", -1, -10m);
            query = Data().BuildWBBST(Criteria("20310601", "20310601"));
            DateTime now = DateTime.Now;
            // Year, month and day are joined without zero padding, so 2031, 6 and 1 give 203161.
            workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "intex.w", "Report", "Warehouse",
                "每日成品布进仓" + now.Year + now.Month + now.Day + ".xls");
        }

        /// <summary>As WGFMOV.GenerateReport joins the report.</summary>
        ExcelAgent Export(string printType)
        {
            // The old workbook and .prn file are deleted first, so a file left by another test
            // cannot pass the checks.
            File.Delete(workbook);
            File.Delete(Path.ChangeExtension(workbook, ".prn"));
            Dictionary<string, object> dicParamater = Parameters();
            WGFMOVData data = new WGFMOVData(dicParamater);
            // Visible starts false, so only WriteExcelReport can make the Preview test see true.
            data.exAgent._app.Visible = false;
            WGFMOVReport report = new WGFMOVReport(dicParamater);
            report.dsSource = query;
            report.PrintType = printType;
            report.exAgent = data.exAgent;
            report.WriteExcelReport("EXCEL");
            return data.exAgent;
        }

        static string[] Cells(ISheet sheet, int row, int column, int count)
        {
            // Rows and columns are 1-based, as in ExcelAgent. A missing cell gives null, and a
            // missing row throws.
            return Enumerable.Range(column - 1, count).Select(c => sheet.GetRow(row - 1).GetCell(c)?.ToString()).ToArray();
        }

        [Fact]
        public void Report_saves_totals_from_row_5_column_5_and_detail_from_row_1005_and_hides_zero_totals()
        {
            Export("JustExcel");

            HSSFWorkbook saved;
            using (FileStream stream = File.OpenRead(workbook))
            {
                saved = new HSSFWorkbook(stream);
            }
            ISheet sheet = saved.GetSheetAt(saved.ActiveSheetIndex);
            // Sheet row 5, from column 5 on, holds factory, article, finish, an empty colour (no
            // SDDAT row exists for RF1), batch, 30 yards and 2 pieces.
            Assert.Equal(new[] { "一厂", "RA1", "RF1", "", "B6", "30", "2" }, Cells(sheet, 5, 5, 7));
            Assert.Equal(new[] { "一厂", "RA2", "RF1", "", "B6", "0", "0" }, Cells(sheet, 6, 5, 7));
            Assert.False(sheet.GetRow(4).ZeroHeight);
            // GetRow(5) is sheet row 6, the RA2 total of 0 and 0, and it is hidden.
            Assert.True(sheet.GetRow(5).ZeroHeight);
            Assert.Equal(new[] { "20310601", "08", "NORMAL", "O1", "一厂", "RA1", "RF1", "", "B6", "30", "2" }, Cells(sheet, 1005, 1, 11));
            // Row 1007 is the third detail row, so the code 41 movement stays in the detail.
            Assert.Equal("O3", Cells(sheet, 1007, 4, 1)[0]);
        }

        [Fact]
        public void Print_prints_the_sheet_with_the_totals_that_are_not_hidden()
        {
            Export("DirectPrint");

            string[] printed = File.ReadAllLines(Path.ChangeExtension(workbook, ".prn"));
            // The four leading tabs stand for the empty columns 1 to 4; the hidden RA2 row must
            // not be printed.
            Assert.Contains("\t\t\t\t一厂\tRA1\tRF1\t\tB6\t30\t2", printed);
            Assert.DoesNotContain("\t\t\t\t一厂\tRA2\tRF1\t\tB6\t0\t0", printed);
            Assert.True(File.Exists(workbook));
        }

        [Fact]
        public void Preview_saves_the_workbook_and_shows_Excel()
        {
            ExcelAgent agent = Export("OpenExcel");

            Assert.True(File.Exists(workbook));
            Assert.True(agent._app.Visible);
        }
    }
}
