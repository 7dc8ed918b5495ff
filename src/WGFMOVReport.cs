/*
 * Writes the daily entry page's query results into an Excel workbook opened from a fixed template
 * path. The constructor sets the ordered list of WBBEW columns to export. WriteExcelReport opens
 * the template, creates a new sheet named from the current date and time, fills it and then hands
 * off to BaseReport's WriteExcelReport. FillInExcelData writes every WGFSUM column from a chosen
 * start cell and the listed WBBEW columns from row 1005, then HideNullRows hides summary rows that
 * read 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;


using ReflectionStudio.Core.Events;
using System.Data.OracleClient;


namespace WPFExcelReport
{
    public class WGFMOVReport : BaseReport
    {

        #region Properties Definitions

        /// <summary>
        /// Replaced by the Company parameter in the dictionary constructor.
        /// </summary>
        private System.String strCompany = "ZENVAREL";

        private System.String strExcelFile = "";
        private System.String sheetName = "";

        private System.String Standard = "WGFMOV";

        private string filePath = @"C:\intex.w\Report\" + @"ZENVAREL\" + "ZENVARELPlanningReport.xls";
        #endregion


        #region Constructor(s)...

        public WGFMOVReport()
            : base()
        {
        }

        public WGFMOVReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();

            // Overwrites the ExcelFile value just read, so the dictionary value has no effect on
            // the template name.
            strExcelFile = "ZENVAREL\\ZENVARELInventory" + ".xls";
            // The order of these names is the column order written for each WBBEW row, starting at
            // column 1; a name missing from WBBEW makes the row lookup throw, and the catch in
            // FillInExcelData stops the fill.
            columns.Add("WBEWBUCHDAT");
            columns.Add("WBEWBUCHUHR");
            columns.Add("TYPE");
            columns.Add("ORDERNO");
            columns.Add("FACTORY");
            columns.Add("ARTICLE");
            columns.Add("WBEWBESCHICH");
            columns.Add("COLORDES");
            columns.Add("WBBDPART");
            columns.Add("WBEWMTR");
            columns.Add("PCNUM");
        }

        public void FillInExcelData(ArrayList columns,
                                           DataSet setSource,
                                           int xStart = 2,
                                           int yStart = 1
                                                 )
        {
            try
            {
                // i counts sheet rows and j counts columns: with xStart 5 and yStart 5, a
                // three-column WGFSUM puts its first row at (5,5), (5,6), (5,7) and its second row
                // on row 6.
                int i = xStart;
                int j = yStart;
                DataTable tbl = setSource.Tables["WGFSUM"];
                foreach (DataRow row in tbl.Rows)
                {

                    j = yStart;
                    foreach (DataColumn item in tbl.Columns)
                    {
                        exAgent.SetCellValue(i, j, row[item.ColumnName].ToString(), false);
                        j++;
                    }

                    i++;
                }

                // Detail rows start at fixed row 1005, column 1, whatever start was passed; with
                // xStart 5, the summary block can use rows 5 to 1004 before reaching them.
                i = 1005;
                yStart = 1;
                tbl = setSource.Tables["WBBEW"];
                foreach (DataRow row in tbl.Rows)
                {
                    j = yStart;

                    foreach (string item in columns)
                    {

                        // A DBNull value becomes empty cell text through ToString.
                        exAgent.SetCellValue(i, j, row[item].ToString(), false);
                        j++;
                    }
                    i++;
                }
                HideNullRows();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }


        /// <summary>
        /// Scans rows 5 to 1000 and hides each row whose trimmed GetRangeValue over columns 10 to
        /// 11 is exactly "0"; blank rows stay visible.
        /// </summary>
        private void HideNullRows()
        {
            Int32 lngStartRow;

            Int32 lngStartCol;
            Int32 lngEndRow;

            Int32 lngEndCol;

            object vntCellValue;
            try
            {
                lngStartRow = 1;
                vntCellValue = exAgent.GetCellValue(1, 1);
                lngStartRow = 5;
                lngEndRow = 1000;
                lngStartCol = 10;
                lngEndCol = 11;
                for (int i = lngStartRow; i <= lngEndRow; i++)
                {

                    vntCellValue = exAgent.GetRangeValue(i, i, lngStartCol, lngEndCol).Trim();
                    if ((string)vntCellValue == "0")
                    {
                        exAgent.HideRows(i, lngStartCol, i, lngEndCol);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        #endregion

        #region Report Methods...

        public override void WriteExcelReport(string fileType)
        {

            string sheetName;
            string newsheetName;
            string Standard;

            Standard = "WGFMOV";

            sheetName = "";
            newsheetName = "";
            strExcelFile = "ZENVAREL\\ZENVARELInventory.xls";

            string filePath = @"C:\intex.w\Report\" + strExcelFile;
            exAgent.Open(filePath);
            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;

            // Date parts are not padded, so 7 March 2024 gives 202437.
            string strDate = System.DateTime.Now.Year.ToString()
                     + System.DateTime.Now.Month.ToString()
                     + System.DateTime.Now.Day.ToString();
            sheetName = "Warehouse\\每日成品布进仓" + strDate + ".xls";
            // The new sheet is named by the local short time with colons removed, such as 1405 for
            // 14:05 in a 24-hour culture.
            newsheetName = System.DateTime.Now.ToShortTimeString().Replace(":", "");
            exAgent.CreateNewSheet(sheetName, Standard, newsheetName, "", "");
            // The summary block starts at row 5, column 5.
            FillInExcelData(columns, dsSource, 5,5);
            base.WriteExcelReport(fileType);

        }
        #endregion
    }
}
