using System.Collections;
using System.Collections.Generic;
using System.Data;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of the Excel reports: a report fills the workbook, then this finishes it by PrintType.
    /// </summary>
    public class BaseReport
    {
        public ArrayList columns = new ArrayList();
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// JustExcel saves the workbook, OpenExcel saves it and shows Excel, DirectPrint saves it
        /// and prints the sheet.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            exAgent.Save();
            if (PrintType == "OpenExcel")
            {
                exAgent._app.Visible = true;
            }
            if (PrintType == "DirectPrint")
            {
                exAgent.PrintOut();
            }
        }
    }
}
