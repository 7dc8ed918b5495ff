using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// Database access shared by the report documents: commands go through the report service
    /// client, and the constructor with the parameter dictionary creates the agent for an export.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult = new DataSet();
        public string ABPOS = "";
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        public string Right(string value, int length)
        {
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        public DataSet Connect2Proxy(OracleCommand command)
        {
            return proxy.GetData(command);
        }

        /// <summary>
        /// Replaces DBNull with the empty value of the column's type.
        /// </summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    if (row[column] == DBNull.Value)
                    {
                        row[column] = column.DataType == typeof(string) ? "" : Activator.CreateInstance(column.DataType);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the rows of the table into the table of that name in the set, adding it first
        /// where it is missing.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            if (!dsTarget.Tables.Contains(dtSource.TableName))
            {
                dsTarget.Tables.Add(dtSource.Clone());
            }
            DataTable target = dsTarget.Tables[dtSource.TableName];
            foreach (DataRow row in dtSource.Rows)
            {
                target.ImportRow(row);
            }
            return dsTarget;
        }
    }
}
