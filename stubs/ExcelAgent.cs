// Stand-in for the Excel agent (ExcelX.ExcelLib) and for Excel itself: NPOI writes a real .xls.
// A path C:\... means the same path under the program's folder; PrintOut, the printer stand-in,
// writes the sheet's visible rows as tab-separated text to a .prn file beside the workbook.
using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        bool Visible { get; set; }
    }

    public class Application : _Application
    {
        /// <summary>
        /// Setting Visible here only stores the flag, unlike Excel, where setting it to true shows
        /// the application window.
        /// </summary>
        public bool Visible { get; set; }
    }
}

namespace ExcelX.ExcelLib
{
    public class ExcelAgent
    {
        public Microsoft.Office.Interop.Excel._Application _app = new Microsoft.Office.Interop.Excel.Application();
        public string Company;
        public string strExcelFile;
        private string templatePath;
        private string savePath;
        private HSSFWorkbook workbook;
        private ISheet sheet;

        private static string LocalPath(string path)
        {
            if (path.Length > 2 && path[1] == ':')
            {
                path = path.Substring(3);
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
        }

        public void Open(string path)
        {
            templatePath = path;
            using (FileStream stream = File.OpenRead(LocalPath(path)))
            {
                workbook = new HSSFWorkbook(stream);
            }
        }

        /// <summary>
        /// Copies sheet standard as newSheet; file, under the template's report folder, is where
        /// Save writes the workbook.
        /// </summary>
        public void CreateNewSheet(string file, string standard, string newSheet, string unused1, string unused2)
        {
            savePath = LocalPath(templatePath.Substring(0, templatePath.Length - strExcelFile.Length) + file);
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(standard));
            int index = workbook.GetSheetIndex(sheet);
            workbook.SetSheetName(index, newSheet);
            workbook.SetActiveSheet(index);
            workbook.SetSelectedTab(index);
        }

        private IRow Row(int row)
        {
            return sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
        }

        public void SetCellValue(int row, int column, string value, bool unused)
        {
            IRow line = Row(row);
            (line.GetCell(column - 1) ?? line.CreateCell(column - 1)).SetCellValue(value);
        }

        public object GetCellValue(int row, int column)
        {
            ICell cell = sheet.GetRow(row - 1)?.GetCell(column - 1);
            return cell == null ? "" : cell.ToString();
        }

        /// <summary>The text every cell of the range shares, else "".</summary>
        public string GetRangeValue(int startRow, int endRow, int startColumn, int endColumn)
        {
            string shared = null;
            for (int row = startRow; row <= endRow; row++)
            {
                for (int column = startColumn; column <= endColumn; column++)
                {
                    string value = (string)GetCellValue(row, column);
                    if (shared != null && shared != value)
                    {
                        return "";
                    }
                    shared = value;
                }
            }
            return shared ?? "";
        }

        public void HideRows(int startRow, int startColumn, int endRow, int endColumn)
        {
            for (int row = startRow; row <= endRow; row++)
            {
                Row(row).ZeroHeight = true;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            using (FileStream stream = File.Create(savePath))
            {
                workbook.Write(stream);
            }
        }

        public void PrintOut()
        {
            using (StreamWriter writer = new StreamWriter(Path.ChangeExtension(savePath, ".prn")))
            {
                for (int index = 0; index <= sheet.LastRowNum; index++)
                {
                    IRow row = sheet.GetRow(index);
                    if (row != null && !row.ZeroHeight)
                    {
                        writer.WriteLine(string.Join("\t", Enumerable.Range(0, Math.Max((int)row.LastCellNum, 0))
                            .Select(column => row.GetCell(column)?.ToString() ?? "")));
                    }
                }
            }
        }
    }
}
