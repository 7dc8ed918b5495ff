/*
 * Runs a WPF query page for daily finished-goods warehouse entries and turns its results into an
 * Excel report. SetUp must run before Window_Loaded: SetUp takes the Oracle connection and service
 * proxy from the parameter dictionary and builds tableUI, and Window_Loaded takes a fresh criteria
 * row from that table and looks up the shared dataset resource setUI. Each query button clears
 * setUI and writes the typed date range, batch and article into the criteria row. It then asks
 * m_Data for a result set, merges it into setUI and binds the WBBEW and WGFSUM tables to the two
 * grids. The report buttons hand that same setUI to a new WGFMOVReport together with a print mode
 * string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Classes;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Helpers;
using System.ComponentModel;


using Labs.Filtering;
using ExcelX.ExcelLib;


namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for WGFMOV.xaml
    /// </summary>
    /// 
    public  partial class WGFMOV : DocumentBase
    {
        public System.Data.OracleClient.OracleConnection OracleDB;

        public IntexReptServBLClient proxy;

        /// <summary>
        /// Kept from SetUp so GenerateReport can pass the same parameters to each new WGFMOVData
        /// and WGFMOVReport.
        /// </summary>
        private Dictionary<string, object> dicParamater;

        /// <summary>
        /// Looked up as the iNTEXDataSet resource in Window_Loaded, so it is null until that event
        /// has run; it collects query results and is the report source.
        /// </summary>
        public INTEXDataSet setUI;

        /// <summary>
        /// Built once in SetUp and shared by all three query buttons, which also pad dates through
        /// its Right method.
        /// </summary>
        private WGFMOVData m_Data;

        /// <summary>
        /// Recreated on each GenerateReport call and used there only for its Excel agent.
        /// </summary>
        private WGFMOVData  m_DataX;

        /// <summary>
        /// Set returned by the latest Build call, before it is merged into setUI.
        /// </summary>
        public System.Data.DataSet setResult;

        /// <summary>
        /// Criteria row created from tableUI in Window_Loaded and never added to that table; its
        /// columns are the input each Build method receives.
        /// </summary>
        DataRow dwUI;

        string LASTINVDATE;

        int ThreadCount = 0;

        private int finishedcount = 0;

        /// <summary>
        /// Set after each query to the ABPOS row count of setUI.
        /// </summary>
        private int totalrecord = 0;//总的查询的记录数

        /// <summary>
        /// Replaced in SetUp by a command created from OracleDB that carries one empty OrdNum
        /// parameter.
        /// </summary>
        public System.Data.OracleClient.OracleCommand orlReadCommand = new System.Data.OracleClient.OracleCommand();

        /// <summary>
        /// Report built by the latest GenerateReport call.
        /// </summary>
        private WGFMOVReport m_rpt;

        /// <summary>
        /// True only while btnRegenerateLastInv_Click runs the query; it is copied into m_Data
        /// before each Build call.
        /// </summary>
        private bool flagRegenerateLastMonthData;

        private DataSet setANINFOR = new DataSet();

        ExcelAgent m_exAgent;

        /// <summary>
        /// Defines the criteria columns; INVDATE and LASTINVDATE are declared, but the query
        /// buttons fill only the other four.
        /// </summary>
        DataTable tableUI;

        DatePicker dateChooser;

        public  WGFMOV()
        {
            InitializeComponent();
            // The page name, which also becomes the title, means daily finished-goods warehouse
            // entry.
            this.Name = "每日成品进仓";
            this.Title = this.Name;
        }

        #region Public Declarations

        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {
                base.SetUp(dicParamater);
                this.InitializeComponent();
                this.dicParamater = dicParamater;
                // Both the OracleDB and proxy keys must be present; a missing key throws
                // KeyNotFoundException, which the catch logs, leaving the later fields unset.
                OracleDB = (OracleConnection)dicParamater["OracleDB"];

                proxy = (IntexReptServBLClient)dicParamater["proxy"];
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

                m_Data = new WGFMOVData();
                m_Data.OracleDB = OracleDB;
                m_Data.proxy = proxy;


                tableUI = new DataTable("UIData");
                tableUI.Columns.Add("INVDATE", typeof(string));
                tableUI.Columns.Add("LASTINVDATE", typeof(string));


                tableUI.Columns.Add("WBSRTDATE", typeof (string));
                tableUI.Columns.Add("WBENTDATE", typeof (string));
                tableUI.Columns.Add("BATCH", typeof (string));
                tableUI.Columns.Add("ARTICLE", typeof (string));

                // Start and end dates default to today; the month is prefixed with "00" and passed
                // through Right, while the day is written unpadded and only padded when a query
                // runs.
                txtBMONTH.Text = m_Data.Right("00" + System.DateTime.Now.Month.ToString(), 2);
                txtBYEAR.Text = System.DateTime.Now.Year.ToString();
                txtBDAY.Text = System.DateTime.Now.Day.ToString();


                txtEMONTH.Text = m_Data.Right("00" + System.DateTime.Now.Month.ToString(), 2);
                txtEYEAR.Text = System.DateTime.Now.Year.ToString();
                txtEDAY.Text = System.DateTime.Now.Day.ToString();
                flagRegenerateLastMonthData = false;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        //检索条件录入
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each query starts from an empty setUI, so the Merge below does not add to rows
                // from an earlier query.
                finishedcount = 0;
                this.setUI.Clear();
                setUI.AcceptChanges();
                dwUI.Delete();
                string strBYear = this.txtBYEAR.Text;
                string strBMon = m_Data.Right("00" + this.txtBMONTH.Text, 2);
                string strBDay = m_Data.Right("00" + this.txtBDAY.Text, 2);

                             
                string strEYear = this.txtEYEAR.Text;
                string strEMon = m_Data.Right("00" + this.txtEMONTH.Text, 2);
                string strEDay = m_Data.Right("00" + this.txtEDAY.Text, 2);

                // Empty boxes pass empty strings as batch and article criteria.
                string strBatch = this.txtBATCH.Text.Trim();
                string strArticle = this.txtARTICLE.Text.Trim();
                // The dates repeat the padding already done, with the same result: year 2024,
                // month "3", day "7" gives "20240307".
                dwUI["WBSRTDATE"] = strBYear + m_Data.Right("00" + strBMon, 2) + m_Data.Right("00" + strBDay, 2);
                dwUI["WBENTDATE"] = strEYear + m_Data.Right("00" + strEMon, 2) + m_Data.Right("00" + strEDay, 2);

                dwUI["BATCH"] = strBatch;
                dwUI["ARTICLE"] = strArticle;


                // The flag is copied in here because btnRegenerateLastInv_Click raises it only for
                // the length of this call.
                m_Data.flagRegenerateLastMonthData = flagRegenerateLastMonthData;

                using (LongOperation document =
                          new LongOperation(this, "读取符合条件的记录"))
                {
                    setResult = m_Data.BuildWBBST(dwUI);
                    // Merge adds the returned tables into setUI, and the lines below look tables
                    // up by name, so the result must carry an ABPOS table for the count and WBBEW
                    // and WGFSUM tables for the grids.
                    setUI.Merge(setResult);

                    totalrecord = this.setUI.ABPOS.Rows.Count;
                    
                    this.MasterDg.DataContext = this.setUI.Tables["WBBEW"];
                    this.SUMDataGrid.DataContext = this.setUI.Tables["WGFSUM"];

                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged and the grids keep their earlier binding; this
                // includes a null setUI or dwUI when Window_Loaded has not run.
                Tracer.Error(ex.StackTrace, ex);
            }



        }


        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // FindName returns null when no element with that name exists, and the cast passes
                // the null through.
                dateChooser = (DatePicker)this.FindName("DateChooser");
                // TryFindResource returns null rather than throwing when the resource is missing.
                this.setUI = (INTEXDataSet)this.TryFindResource("iNTEXDataSet");
                // NewRow needs the tableUI built in SetUp, which is why SetUp must come first.
                dwUI = tableUI.NewRow(); 
                if (this.setUI != null)
                {
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }


        /// <summary>
        /// Publishes the first newly selected row as the shared binding context; a change that only
        /// removes items leaves the previous context in place.
        /// </summary>
        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataRowView drow = null;

            try
            {

                ItemsControl itemsControl;
                itemsControl = sender as ItemsControl;
                ICollectionView collView = CollectionViewSource.GetDefaultView(itemsControl.ItemsSource);

                if (e.AddedItems.Count > 0)
                {
                    drow = e.AddedItems[0] as DataRowView;
                    BindingView.Instance.PropertyContext = drow;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }


        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Report errors are logged here, whereas btnPrint_Click and btnPrintPreview_Click let them
        /// propagate to the caller.
        /// </summary>
        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "JustExcel";
            try
            {
                GenerateReport(PrintType);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }

        /// <summary>
        /// Same report path as btnReport_Click, but with the DirectPrint mode.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "DirectPrint";

            GenerateReport(PrintType);
        }


        private void btnPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "OpenExcel";
            GenerateReport(PrintType);
        }


        /// <summary>
        /// Builds a fresh data helper and report on each call and gives the report the helper's
        /// Excel agent with its application window hidden. The report reads whatever setUI holds at
        /// that moment, so it shows the rows of the last query.
        /// </summary>
        public void GenerateReport(string PrintType)
        {
            using (LongOperation document = new LongOperation(this, "读取符合条件的记录"))
            {
                m_DataX = new WGFMOVData(dicParamater);
                m_DataX.exAgent._app.Visible =false;
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;
                m_rpt = new WGFMOVReport(dicParamater);
                m_rpt.dsSource = setUI;
                m_rpt.PrintType = PrintType;
                m_rpt.exAgent = m_DataX.exAgent;
                // The fileType argument here is fixed; the output mode comes from the PrintType
                // set above.
                m_rpt.WriteExcelReport("EXCEL");

            }
        }

        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Runs the normal query with the flag raised and then lowers it; btnQuery_Click logs its
        /// own exceptions, so the reset is reached even when the query fails.
        /// </summary>
        private void btnRegenerateLastInv_Click(object sender, RoutedEventArgs e)
        {

            flagRegenerateLastMonthData = true;
            btnQuery_Click(null, null);
            flagRegenerateLastMonthData = false;
        }

        private void SUMDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        //检索条件录入
        private void btnQuery1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                finishedcount = 0;
                this.setUI.Clear();
                setUI.AcceptChanges();
                dwUI.Delete();
                string strBYear = this.txtBYEAR.Text;
                string strBMon = m_Data.Right("00" + this.txtBMONTH.Text, 2);
                string strBDay = m_Data.Right("00" + this.txtBDAY.Text, 2);


                string strEYear = this.txtEYEAR.Text;
                string strEMon = m_Data.Right("00" + this.txtEMONTH.Text, 2);
                string strEDay = m_Data.Right("00" + this.txtEDAY.Text, 2);

                string strBatch = this.txtBATCH.Text.Trim();
                string strArticle = this.txtARTICLE.Text.Trim();
                dwUI["WBSRTDATE"] = strBYear + m_Data.Right("00" + strBMon, 2) + m_Data.Right("00" + strBDay, 2);
                dwUI["WBENTDATE"] = strEYear + m_Data.Right("00" + strEMon, 2) + m_Data.Right("00" + strEDay, 2);

                dwUI["BATCH"] = strBatch;
                dwUI["ARTICLE"] = strArticle;


                m_Data.flagRegenerateLastMonthData = flagRegenerateLastMonthData;

                using (LongOperation document =
                          new LongOperation(this, "读取符合条件的记录"))
                {
                    // This call is the only difference from btnQuery_Click: BuildWBBST1 supplies
                    // the result set.
                    setResult = m_Data.BuildWBBST1(dwUI);
                    setUI.Merge(setResult);

                    totalrecord = this.setUI.ABPOS.Rows.Count;
                    this.MasterDg.DataContext = this.setUI.Tables["WBBEW"];

                    this.SUMDataGrid.DataContext = this.setUI.Tables["WGFSUM"];

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        //检索条件录入
        private void btnQuery2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                finishedcount = 0;
                this.setUI.Clear();
                setUI.AcceptChanges();
                dwUI.Delete();
                string strBYear = this.txtBYEAR.Text;
                string strBMon = m_Data.Right("00" + this.txtBMONTH.Text, 2);
                string strBDay = m_Data.Right("00" + this.txtBDAY.Text, 2);


                string strEYear = this.txtEYEAR.Text;
                string strEMon = m_Data.Right("00" + this.txtEMONTH.Text, 2);
                string strEDay = m_Data.Right("00" + this.txtEDAY.Text, 2);

                string strBatch = this.txtBATCH.Text.Trim();
                string strArticle = this.txtARTICLE.Text.Trim();
                dwUI["WBSRTDATE"] = strBYear + m_Data.Right("00" + strBMon, 2) + m_Data.Right("00" + strBDay, 2);
                dwUI["WBENTDATE"] = strEYear + m_Data.Right("00" + strEMon, 2) + m_Data.Right("00" + strEDay, 2);

                dwUI["BATCH"] = strBatch;
                dwUI["ARTICLE"] = strArticle;


                m_Data.flagRegenerateLastMonthData = flagRegenerateLastMonthData;

                using (LongOperation document =
                          new LongOperation(this, "读取符合条件的记录"))
                {
                    // This call is the only difference from btnQuery_Click: BuildWBBST2 supplies
                    // the result set.
                    setResult = m_Data.BuildWBBST2(dwUI);
                    setUI.Merge(setResult);

                    totalrecord = this.setUI.ABPOS.Rows.Count;
                    this.MasterDg.DataContext = this.setUI.Tables["WBBEW"];

                    this.SUMDataGrid.DataContext = this.setUI.Tables["WGFSUM"];

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
    }
}
