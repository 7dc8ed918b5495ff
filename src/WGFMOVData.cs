/*
 * Reads fabric movement rows for a date range, an article prefix and a batch prefix from one of
 * three Oracle sources, depending on which BuildWBBST variant is called. Each BuildWBBST variant
 * raises start and end status events around its matching GetRawData variant. GetRawData sends the
 * query through Connect2Proxy, then walks each row: it re-decodes the text columns as GB2312,
 * fills COLORDES through GetCOLORDES, and asks FilterData whether the row is kept. Kept rows are
 * totalled into ListWGSummary by factory, article, batch and WBEWBESCHICH, and rejected rows are
 * deleted afterwards. The totals are copied into tbWGSummary and returned together with the
 * surviving detail rows.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using ReflectionStudio.Core.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WPFExcelReport
{

    /// <summary>
    /// Both constructors call BuildTrisList, so TrisInclude is always set before FilterData can
    /// run.
    /// </summary>
    public class WGFMOVData : BaseFunction
    {
        ArrayList ListTris = new ArrayList();
        /// <summary>
        /// Semicolon-terminated list of movement codes that FilterData keeps outright; each code
        /// ends with ';' so that a lookup of code plus ';' finds it.
        /// </summary>
        string TrisInclude = "";
        public bool flagRegenerateLastMonthData;
        /// <summary>
        /// Running totals for one GetRawData call, one entry per distinct key; each GetRawData
        /// variant replaces it with a new list before its row loop.
        /// </summary>
        List<WGSummary> ListWGSummary;
        public int ThreadCount = 0;
        private string OrderNum;
        /// <summary>
        /// This table is built by the parameterless constructor, and the constructor with the
        /// parameter dictionary takes it from one. Each GetRawData variant clears it and refills
        /// it, so results from one call never carry into the next.
        /// </summary>
        private DataTable tbWGSummary;

        public WGFMOVData()
        {
            BuildTrisList();
            // The column set here is the one that the copy loops in each GetRawData variant write
            // to, so a column added to WGSummary also needs a column here and an assignment there.
            tbWGSummary = new DataTable("WGFSUM");
            tbWGSummary.Columns.Add("FACTORY", typeof(string));
            tbWGSummary.Columns.Add("ARTICLE", typeof(string));
            tbWGSummary.Columns.Add("WBEWBESCHICH", typeof(string));
            tbWGSummary.Columns.Add("COLORDES", typeof(string));
            tbWGSummary.Columns.Add("WBBDPART", typeof(string));
            tbWGSummary.Columns.Add("WBEWMTR", typeof(double));
            tbWGSummary.Columns.Add("PCNUM", typeof(int));
        }

        public WGFMOVData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
            BuildTrisList();
            // Builds a throwaway instance only to take its empty WGFSUM table, so both
            // constructors yield the same schema.
            tbWGSummary = new WGFMOVData().tbWGSummary;
        }


        /// <summary>
        /// Rebuilds ListTris and TrisInclude from scratch, so calling it again does not duplicate
        /// entries.
        /// </summary>
        private void BuildTrisList()
        {
            ListTris = new ArrayList();
            TrisType tta = null;
            // Only the codes in this string feed FilterData's first test; the sign and label
            // stored with each TrisType entry below take no part in that test.
            TrisInclude = "01;10;11;13;32;27;21;";
            // Each entry pairs a movement code with a sign, "+" or "-", and a label.
            tta = new TrisType("01", "+", "净长");
            ListTris.Add(tta);
            tta = new TrisType("10", "+", "货物收入");
            ListTris.Add(tta);
            tta = new TrisType("11", "+", "货物收入");
            ListTris.Add(tta);
            tta = new TrisType("12", "-", "销售返回");
            ListTris.Add(tta);
            tta = new TrisType("13", "+", "产品录入");
            ListTris.Add(tta);
            tta = new TrisType("20", "-", "货物发出");
            ListTris.Add(tta);
            tta = new TrisType("21", "+", "货物进入");
            ListTris.Add(tta);
            tta = new TrisType("26", "-", "旧布卷减少");
            ListTris.Add(tta);
            tta = new TrisType("27", "+", "新布卷增加");
            ListTris.Add(tta);
            tta = new TrisType("31", "-", "发货");
            ListTris.Add(tta);
            tta = new TrisType("32", "+", "退货");
            ListTris.Add(tta);
            tta = new TrisType("36", "-", "生产消耗");
            ListTris.Add(tta);
            tta = new TrisType("40", "-", "等级修改减少");
            ListTris.Add(tta);
            tta = new TrisType("41", "-", "等级修改增加");
            ListTris.Add(tta);
            tta = new TrisType("42", "+", "库存修正减少");
            ListTris.Add(tta);
            tta = new TrisType("43", "+", "库存修正增加");
            ListTris.Add(tta);
            tta = new TrisType("48", "-", "生产差异-");
            ListTris.Add(tta);
            tta = new TrisType("49", "+", "生产差异+");
            ListTris.Add(tta);
            tta = new TrisType("51", "+", "消耗差异");
            ListTris.Add(tta);
            tta = new TrisType("61", "-", "留位");
            ListTris.Add(tta);
            tta = new TrisType("62", "+", "取消留位");
            ListTris.Add(tta);
            tta = new TrisType("64", "+", "留位剪布");
            ListTris.Add(tta);
            tta = new TrisType("65", "+", "锁定");
            ListTris.Add(tta);
            tta = new TrisType("66", "+", "解锁");
            ListTris.Add(tta);
            tta = new TrisType("69", "+", "其他修正");
            ListTris.Add(tta);
            tta = new TrisType("80", "+", "发票数量");
            ListTris.Add(tta);
            tta = new TrisType("88", "-", "价值更改-");
            ListTris.Add(tta);
            tta = new TrisType("89", "+", "价值更改");
            ListTris.Add(tta);
            tta = new TrisType("IN", "+", "系统自动调节");
            ListTris.Add(tta);
        }

        /// <summary>
        /// 计算布票的数据
        /// </summary>
        /// <param name="dwABPOS">页面查询类型</param>
        /// <returns></returns>
        public DataSet GetRawData(DataRow dwABPOS)
        {
            // dsWBBEW is replaced by the query result and then by each GetCOLORDES call, so it
            // ends up holding both the WBBEW detail table and the COLORDES lookup table.
            DataSet dsReturn = new DataSet();
            DataSet dsWBBEW = new DataSet();
            DataTable dtWBBEW = null;

            // The query inputs come from four columns of the caller's row, trimmed; a missing
            // column throws before the try block, so it is not logged here.
            string StrBeginDate = dwABPOS["WBSRTDATE"].ToString().Trim();
            string StrEndDate = dwABPOS["WBENTDATE"].ToString().Trim();
            string StrBatch = dwABPOS["BATCH"].ToString().Trim();
            string StrArticle = dwABPOS["ARTICLE"].ToString().Trim();

            try
            {
                OracleCommand orlRdCmd = OracleDB.CreateCommand();
                // The dates are bound as strings and the range includes both ends; article and
                // batch use a prefix LIKE, so a batch of "A1" matches "A12" and "A1X". The empty
                // COLORDES column exists only so that GetCOLORDES has a place to write. This
                // variant drops rows whose type is RETURN.
                orlRdCmd.CommandText = "SELECT a.*,'' AS COLORDES FROM  FABRIC_INCOME_DAILY a   WHERE WBEWBUCHDAT>=:WBSRTDATE AND WBEWBUCHDAT<=:WBENTDATE AND ARTICLE LIKE :ARTICLE||'%' AND WBBDPART LIKE :BATCH||'%'  AND type <> 'RETURN'  order by 1,2,3 ";
                orlRdCmd.Parameters.Add("WBSRTDATE", OracleType.NVarChar).Value = StrBeginDate;
                orlRdCmd.Parameters.Add("WBENTDATE", OracleType.NVarChar).Value = StrEndDate;
                orlRdCmd.Parameters.Add("ARTICLE", OracleType.NVarChar).Value = StrArticle;
                orlRdCmd.Parameters.Add("BATCH", OracleType.NVarChar).Value = StrBatch;
                // Connect2Proxy is inherited; the code that follows only needs to know whether it
                // returned at least one table, and if it returned none, the method returns an
                // empty set.
                dsWBBEW = Connect2Proxy(orlRdCmd);
                if (dsWBBEW.Tables.Count > 0)
                {
                    dtWBBEW = dsWBBEW.Tables[0];
                    // The rename gives the returned detail table the fixed name WBBEW whatever the
                    // proxy called it.
                    dtWBBEW.TableName = "WBBEW";
                    SetDefault(dtWBBEW);

                    string StrValue = "";
                    string strColumnName = "";

                    WGSummary wgsum;

                    List<DataRow> dltRows = new List<DataRow>();
                    ListWGSummary = new List<WGSummary>();

                    foreach (DataRow dwWBBEW in dtWBBEW.Rows)
                    {
                        strColumnName = "FACTORY";
                        // The text arrives as GB2312 bytes held one per char; turning each char
                        // back into a byte with ISO-8859-1 and decoding those bytes as GB2312
                        // restores the Chinese text. A char above U+00FF is not a single Latin-1
                        // byte and becomes '?' before decoding.
                        Byte[] bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "ARTICLE";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "WBEWBESCHICH";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "WBBDPART";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        // One lookup query runs for each row, whether or not FilterData keeps the
                        // row. The AcceptChanges inside GetCOLORDES also commits the text edits
                        // made above.
                        dsWBBEW = GetCOLORDES(dsWBBEW, dwWBBEW);
                        // A rejected row is only added to dltRows here; it is deleted after the
                        // loop ends.
                        if (FilterData(dwWBBEW, ref dltRows))
                        {
                            string Z_FACTORY = dwWBBEW["FACTORY"].ToString().Trim();
                            string Z_ARTICLE = dwWBBEW["ARTICLE"].ToString().Trim();
                            string Z_WBEWBESCHICH = dwWBBEW["WBEWBESCHICH"].ToString().Trim();
                            string Z_COLORDES = dwWBBEW["COLORDES"].ToString().Trim();
                            string Z_WBBDPART = dwWBBEW["WBBDPART"].ToString().Trim();
                            // PCNUM goes through Convert.ToInt16, so a value outside -32768..32767
                            // or a non-numeric value throws, and the outer catch then returns an
                            // empty set.
                            int Z_PCNUM = Convert.ToInt16(dwWBBEW["PCNUM"].ToString());
                            double Z_WBEWMTR = Convert.ToDouble(dwWBBEW["WBEWMTR"].ToString());


                            // The grouping key is factory, article, batch and WBEWBESCHICH;
                            // COLORDES is not in the key, so a group keeps the colour of its first
                            // row.
                            IEnumerable<WGSummary> matchingGroups = ListWGSummary.Where(item => item.FACTORY == Z_FACTORY && item.ARTICLE == Z_ARTICLE&& item.WBBDPART == Z_WBBDPART && item.WBEWBESCHICH == Z_WBEWBESCHICH);
                            wgsum = null;
                            // A new group is added only when none matches, so at most one entry
                            // can match. Example: rows with PCNUM 3 and length 10.5, then PCNUM 2
                            // and length 4.25, on the same key give one entry with PCNUM 5 and
                            // length 14.75.
                            foreach (var wgsum1 in matchingGroups)
                            {
                                wgsum = wgsum1;
                                wgsum.PCNUM += Z_PCNUM;
                                wgsum.WBEWMTR += Z_WBEWMTR;
                            }
                            // No match means this is the first kept row for this key, so it opens
                            // a new running total with its own values.
                            if (wgsum == null)
                            {
                                wgsum = new WGSummary(Z_FACTORY, Z_ARTICLE, Z_WBEWBESCHICH,Z_COLORDES, Z_WBBDPART, Z_PCNUM, Z_WBEWMTR);
                                ListWGSummary.Add(wgsum);
                            }
                        }
                    }

                    // Rows are deleted only after the scan, and the AcceptChanges that follows
                    // removes them for good, so the returned WBBEW table holds only the rows
                    // FilterData kept.
                    foreach (DataRow dwWBBEW in dltRows)
                    {
                        dwWBBEW.Delete();
                    }
                    dsWBBEW.AcceptChanges();

                    DataRow dw = null;
                    // Clearing tbWGSummary drops the totals left from the previous call on this
                    // instance before the new ones are written.
                    tbWGSummary.Clear();

                    foreach (WGSummary wgsum2 in ListWGSummary)
                    {
                        dw = tbWGSummary.NewRow();
                        dw["FACTORY"] = wgsum2.FACTORY;
                        dw["ARTICLE"] = wgsum2.ARTICLE;
                        dw["WBEWBESCHICH"] = wgsum2.WBEWBESCHICH;
                        dw["COLORDES"] = wgsum2.COLORDES;
                        dw["WBBDPART"] = wgsum2.WBBDPART;
                        dw["WBEWMTR"] = wgsum2.WBEWMTR;
                        dw["PCNUM"] = wgsum2.PCNUM;
                        tbWGSummary.Rows.Add(dw);
                    }
                    // Merge copies the rows into dsReturn, so the result holds WGFSUM, WBBEW and,
                    // once a lookup has run, COLORDES.
                    dsReturn.Merge(tbWGSummary);
                    dsReturn.Merge(dsWBBEW);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers get an empty or part-filled set
                // and no exception.
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }

        #region 最近三个月的数据布票及未开票布匹
        /// <summary>
        /// 计算布票的数据
        /// </summary>
        /// <param name="dwABPOS">页面查询类型</param>
        /// <returns></returns>
        public DataSet GetRawData1(DataRow dwABPOS)
        {
            // Same steps as GetRawData, except that the source is FABRIC_INCOME_DAILY_M and rows
            // of type RETURN are not excluded.
            DataSet dsReturn = new DataSet();
            DataSet dsWBBEW = new DataSet();
            DataTable dtWBBEW = null;

            string StrBeginDate = dwABPOS["WBSRTDATE"].ToString().Trim();
            string StrEndDate = dwABPOS["WBENTDATE"].ToString().Trim();
            string StrBatch = dwABPOS["BATCH"].ToString().Trim();
            string StrArticle = dwABPOS["ARTICLE"].ToString().Trim();

            try
            {
                OracleCommand orlRdCmd = OracleDB.CreateCommand();
                // With no RETURN filter, return rows reach FilterData and are kept or dropped by
                // their WBEWBS code alone.
                orlRdCmd.CommandText = "SELECT a.*,'' AS COLORDES FROM  FABRIC_INCOME_DAILY_M a   WHERE WBEWBUCHDAT>=:WBSRTDATE AND WBEWBUCHDAT<=:WBENTDATE AND ARTICLE LIKE :ARTICLE||'%' AND WBBDPART LIKE :BATCH||'%'  order by 1,2,3 ";
                orlRdCmd.Parameters.Add("WBSRTDATE", OracleType.NVarChar).Value = StrBeginDate;
                orlRdCmd.Parameters.Add("WBENTDATE", OracleType.NVarChar).Value = StrEndDate;
                orlRdCmd.Parameters.Add("ARTICLE", OracleType.NVarChar).Value = StrArticle;
                orlRdCmd.Parameters.Add("BATCH", OracleType.NVarChar).Value = StrBatch;
                dsWBBEW = Connect2Proxy(orlRdCmd);
                if (dsWBBEW.Tables.Count > 0)
                {
                    dtWBBEW = dsWBBEW.Tables[0];
                    dtWBBEW.TableName = "WBBEW";
                    SetDefault(dtWBBEW);

                    string StrValue = "";
                    string strColumnName = "";

                    WGSummary wgsum;

                    List<DataRow> dltRows = new List<DataRow>();
                    ListWGSummary = new List<WGSummary>();

                    foreach (DataRow dwWBBEW in dtWBBEW.Rows)
                    {
                        strColumnName = "FACTORY";
                        Byte[] bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "ARTICLE";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "WBEWBESCHICH";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "WBBDPART";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        // As in GetRawData, each row gets its own lookup query and its COLORDES
                        // value before filtering.
                        dsWBBEW = GetCOLORDES(dsWBBEW, dwWBBEW);
                        if (FilterData(dwWBBEW, ref dltRows))
                        {
                            string Z_FACTORY = dwWBBEW["FACTORY"].ToString().Trim();
                            string Z_ARTICLE = dwWBBEW["ARTICLE"].ToString().Trim();
                            string Z_WBEWBESCHICH = dwWBBEW["WBEWBESCHICH"].ToString().Trim();
                            string Z_COLORDES = dwWBBEW["COLORDES"].ToString().Trim();
                            string Z_WBBDPART = dwWBBEW["WBBDPART"].ToString().Trim();
                            int Z_PCNUM = Convert.ToInt16(dwWBBEW["PCNUM"].ToString());
                            double Z_WBEWMTR = Convert.ToDouble(dwWBBEW["WBEWMTR"].ToString());


                            IEnumerable<WGSummary> matchingGroups = ListWGSummary.Where(item => item.FACTORY == Z_FACTORY && item.ARTICLE == Z_ARTICLE&& item.WBBDPART == Z_WBBDPART && item.WBEWBESCHICH == Z_WBEWBESCHICH);
                            wgsum = null;
                            foreach (var wgsum1 in matchingGroups)
                            {
                                wgsum = wgsum1;
                                wgsum.PCNUM += Z_PCNUM;
                                wgsum.WBEWMTR += Z_WBEWMTR;
                            }
                            if (wgsum == null)
                            {
                                wgsum = new WGSummary(Z_FACTORY, Z_ARTICLE, Z_WBEWBESCHICH,Z_COLORDES, Z_WBBDPART, Z_PCNUM, Z_WBEWMTR);
                                ListWGSummary.Add(wgsum);
                            }
                        }
                    }

                    foreach (DataRow dwWBBEW in dltRows)
                    {
                        dwWBBEW.Delete();
                    }
                    // Commits the deletions, so rejected rows leave the WBBEW table before it is
                    // merged into the result.
                    dsWBBEW.AcceptChanges();

                    DataRow dw = null;
                    tbWGSummary.Clear();

                    foreach (WGSummary wgsum2 in ListWGSummary)
                    {
                        dw = tbWGSummary.NewRow();
                        dw["FACTORY"] = wgsum2.FACTORY;
                        dw["ARTICLE"] = wgsum2.ARTICLE;
                        dw["WBEWBESCHICH"] = wgsum2.WBEWBESCHICH;
                        dw["COLORDES"] = wgsum2.COLORDES;
                        dw["WBBDPART"] = wgsum2.WBBDPART;
                        dw["WBEWMTR"] = wgsum2.WBEWMTR;
                        dw["PCNUM"] = wgsum2.PCNUM;
                        tbWGSummary.Rows.Add(dw);
                    }
                    dsReturn.Merge(tbWGSummary);
                    dsReturn.Merge(dsWBBEW);
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }
        #endregion

        #region 计算PFS的数据
        /// <summary>
        /// 计算布票的数据
        /// </summary>
        /// <param name="dwABPOS">页面查询类型</param>
        /// <returns></returns>
        public DataSet GetRawData2(DataRow dwABPOS)
        {
            // Same steps as GetRawData, but the rows come from ICC_WBMOV and are already grouped
            // in SQL into the column layout of the daily table.
            DataSet dsReturn = new DataSet();
            DataSet dsWBBEW = new DataSet();
            DataTable dtWBBEW = null;

            string StrBeginDate = dwABPOS["WBSRTDATE"].ToString().Trim();
            string StrEndDate = dwABPOS["WBENTDATE"].ToString().Trim();
            string StrBatch = dwABPOS["BATCH"].ToString().Trim();
            string StrArticle = dwABPOS["ARTICLE"].ToString().Trim();

            try
            {
                OracleCommand orlRdCmd = OracleDB.CreateCommand();
                // TYPE is UNKNOWN for code 10; otherwise it is REWORK for order kind FR, BURLING
                // for XB and NORMAL for the rest. PCNUM counts rows by the sign of ICCWBMMTR, so
                // amounts 500, 300 and -200 give 1+1-1 = 1. WBEWMTR is ROUND(SUM*0.001/0.9144, 2),
                // so a sum of 1000 gives 1.09. The location test compares against 'TH' padded to
                // eight characters, so the padding must match the stored value.
                orlRdCmd.CommandText = @"SELECT  W.ICCWBMDAT AS WBEWBUCHDAT,'' as WBEWBUCHUHR,W.ICCWBMNAME AS FACTORY,
  (CASE WHEN W.ICCWBMBS ='10' THEN 'UNKNOWN'  ELSE DECODE(W.ICCWBMAUFKRS,'FR','REWORK','XB','BURLING','NORMAL') END ) AS TYPE,
  W.ICCWBMBESCHICH AS WBEWBESCHICH,  TRIM(W.ICCWBMART)||'-'||TRIM(W.ICCWBMFARBE)||'-'||TRIM(W.ICCWBMVAR) AS ARTICLE, 
  W.ICCWBMBS AS WBEWBS,W.ICCWBMDPART AS WBBDPART,  
  W.ICCWBMAUFKRS||'-'||TO_NUMBER(W.ICCWBMAUFLFD)||'-'||TO_NUMBER(W.ICCWBMAUFPOS) AS ORDERNO,
  '' AS WBEWFC,SUM(CASE WHEN W.ICCWBMMTR <0 THEN -1 ELSE 1 END ) AS PCNUM,
  ROUND(SUM(W.ICCWBMMTR)*0.001/0.9144,2) AS WBEWMTR,'' COLORDES
  FROM ICC_WBMOV W
  WHERE W.ICCWBMWAKZ='F' AND W.ICCWBMTYPE = 'IN' AND W.ICCWBMLP <>'TH      '
   AND W.ICCWBMBS in ('13','27','41','10','20')  
   AND W.ICCWBMDAT>=:WBSRTDATE AND W.ICCWBMDAT<=:WBENTDATE AND TRIM(W.ICCWBMART)||'-'||TRIM(W.ICCWBMFARBE)||'-'||TRIM(W.ICCWBMVAR) LIKE :ARTICLE||'%' 
   AND W.ICCWBMDPART LIKE :BATCH||'%'  
   GROUP BY W.ICCWBMDAT ,W.ICCWBMNAME,  
  W.ICCWBMBESCHICH,TRIM(W.ICCWBMART)||'-'||TRIM(W.ICCWBMFARBE)||'-'||TRIM(W.ICCWBMVAR), 
  W.ICCWBMBS ,W.ICCWBMDPART,W.ICCWBMAUFKRS,
  W.ICCWBMAUFKRS||'-'||TO_NUMBER(W.ICCWBMAUFLFD)||'-'||TO_NUMBER(W.ICCWBMAUFPOS)  order by 1,2,3 ";
                orlRdCmd.Parameters.Add("WBSRTDATE", OracleType.NVarChar).Value = StrBeginDate;
                orlRdCmd.Parameters.Add("WBENTDATE", OracleType.NVarChar).Value = StrEndDate;
                orlRdCmd.Parameters.Add("ARTICLE", OracleType.NVarChar).Value = StrArticle;
                orlRdCmd.Parameters.Add("BATCH", OracleType.NVarChar).Value = StrBatch;
                // Rows are grouped by date, factory, WBEWBESCHICH, article, code, batch and order,
                // so one date can yield several rows per batch that the loop below adds together
                // again.
                dsWBBEW = Connect2Proxy(orlRdCmd);
                if (dsWBBEW.Tables.Count > 0)
                {
                    dtWBBEW = dsWBBEW.Tables[0];
                    dtWBBEW.TableName = "WBBEW";
                    SetDefault(dtWBBEW);

                    string StrValue = "";
                    string strColumnName = "";

                    WGSummary wgsum;

                    List<DataRow> dltRows = new List<DataRow>();
                    ListWGSummary = new List<WGSummary>();

                    foreach (DataRow dwWBBEW in dtWBBEW.Rows)
                    {
                        strColumnName = "FACTORY";
                        Byte[] bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "ARTICLE";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "WBEWBESCHICH";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        strColumnName = "WBBDPART";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[strColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        dwWBBEW[strColumnName] = StrValue;

                        dsWBBEW = GetCOLORDES(dsWBBEW, dwWBBEW);
                        // Of the codes this query allows, 10, 13 and 27 are in TrisInclude and 41
                        // is kept by its own test, while 20 is dropped. WBEWFC is always empty
                        // here, so the VV06 test never applies.
                        if (FilterData(dwWBBEW, ref dltRows))
                        {
                            string Z_FACTORY = dwWBBEW["FACTORY"].ToString().Trim();
                            string Z_ARTICLE = dwWBBEW["ARTICLE"].ToString().Trim();
                            string Z_WBEWBESCHICH = dwWBBEW["WBEWBESCHICH"].ToString().Trim();
                            string Z_COLORDES = dwWBBEW["COLORDES"].ToString().Trim();
                            string Z_WBBDPART = dwWBBEW["WBBDPART"].ToString().Trim();
                            // PCNUM here is the signed SQL count, so a group whose negative rows
                            // outnumber its positive rows adds a negative count.
                            int Z_PCNUM = Convert.ToInt16(dwWBBEW["PCNUM"].ToString());
                            double Z_WBEWMTR = Convert.ToDouble(dwWBBEW["WBEWMTR"].ToString());


                            IEnumerable<WGSummary> matchingGroups = ListWGSummary.Where(item => item.FACTORY == Z_FACTORY && item.ARTICLE == Z_ARTICLE&& item.WBBDPART == Z_WBBDPART && item.WBEWBESCHICH == Z_WBEWBESCHICH);
                            wgsum = null;
                            foreach (var wgsum1 in matchingGroups)
                            {
                                wgsum = wgsum1;
                                wgsum.PCNUM += Z_PCNUM;
                                wgsum.WBEWMTR += Z_WBEWMTR;
                            }
                            if (wgsum == null)
                            {
                                wgsum = new WGSummary(Z_FACTORY, Z_ARTICLE, Z_WBEWBESCHICH,Z_COLORDES, Z_WBBDPART, Z_PCNUM, Z_WBEWMTR);
                                ListWGSummary.Add(wgsum);
                            }
                        }
                    }

                    foreach (DataRow dwWBBEW in dltRows)
                    {
                        dwWBBEW.Delete();
                    }
                    dsWBBEW.AcceptChanges();

                    DataRow dw = null;
                    tbWGSummary.Clear();

                    foreach (WGSummary wgsum2 in ListWGSummary)
                    {
                        dw = tbWGSummary.NewRow();
                        dw["FACTORY"] = wgsum2.FACTORY;
                        dw["ARTICLE"] = wgsum2.ARTICLE;
                        dw["WBEWBESCHICH"] = wgsum2.WBEWBESCHICH;
                        dw["COLORDES"] = wgsum2.COLORDES;
                        dw["WBBDPART"] = wgsum2.WBBDPART;
                        dw["WBEWMTR"] = wgsum2.WBEWMTR;
                        dw["PCNUM"] = wgsum2.PCNUM;
                        tbWGSummary.Rows.Add(dw);
                    }
                    dsReturn.Merge(tbWGSummary);
                    dsReturn.Merge(dsWBBEW);
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }
        #endregion

        /// <summary>
        /// Looks up the colour description for the row's WBEWBESCHICH, writes it into the row's
        /// COLORDES column and copies the lookup table into dsTarget.
        /// </summary>
        public DataSet GetCOLORDES(DataSet dsTarget, DataRow dwABPOS)
        {
            string StrTableName = "COLORDES";
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // Matches SDDAT keys whose first two characters are '00' and whose next ten,
                // trimmed, equal WBEWBESCHICH, in section 9998; SDDATEN is read from its second
                // character on, up to 30 characters.
                orlReadCommand.CommandText = "SELECT DISTINCT SUBSTR(SDDATEN,2,30) AS COLORDES FROM SDDAT " +
                        " WHERE SUBSTR(SDKEY,1,2)='00' AND trim(SUBSTR(SDKEY,3,10))=:ABPBESCHICH " +
                        " AND SDSA = '9998' ";
                orlReadCommand.Parameters.Add("ABPBESCHICH", OracleType.NVarChar).Value = dwABPOS["WBEWBESCHICH"].ToString().Trim();
                // The command and the result go into the inherited orlReadCommand and dsResult
                // fields, so each call overwrites what the previous call left there.
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = StrTableName;
                    Byte[] bAscii;
                    string StrValue;
                    string StrColumnName = "";
                    // Each result row overwrites the target row's COLORDES, so with several
                    // distinct descriptions the last one wins. With none, the value stays as the
                    // query left it.
                    foreach (DataRow drResult in dsResult.Tables["COLORDES"].Rows)
                    {
                        StrColumnName = "COLORDES";
                        bAscii = Encoding.GetEncoding("ISO-8859-1").GetBytes(drResult[StrColumnName].ToString().Trim());
                        StrValue = Encoding.GetEncoding("gb2312").GetString(bAscii);
                        drResult[StrColumnName] = StrValue;
                        dwABPOS["COLORDES"] = drResult["COLORDES"];
                    }
                }

                // Any earlier COLORDES table in the target is cleared before the import, so the
                // target holds only the latest lookup and not an ever-growing list.
                foreach (DataTable dtSource in dsResult.Tables)
                {
                    if (dsTarget.Tables.Contains(StrTableName))
                    {
                        dsTarget.Tables[StrTableName].Clear();
                    }
                    dsTarget = ImportDataTable(dsTarget, dtSource);
                }
                // Commits every pending edit in the target set, including the re-decoded text of
                // the rows GetRawData is walking.
                dsTarget.AcceptChanges();
            }
            catch (Exception ex)
            {
                // A failure is logged and the target is returned as it stands, so one failed
                // lookup leaves COLORDES unset and does not stop the GetRawData loop.
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsTarget;
        }



        /// <summary>
        /// 挑选需要计算的布票的数据
        /// </summary>
        /// <param name="dwWBBEW"></param>
        /// <param name="dltRows"></param>
        /// <returns></returns>
        private bool FilterData(DataRow dwWBBEW, ref List<DataRow> dltRows)
        {
            // Returns true to keep a row, and returns false after adding it to dltRows; the caller
            // deletes the rows in dltRows later.
            try
            {
                string x = dwWBBEW["WBEWBS"].ToString().Trim();
                string fc = dwWBBEW["WBEWFC"].ToString().Trim();
                // This is a substring test on TrisInclude, so "1" also matches, because "1;"
                // occurs inside "01;".
                if (!TrisInclude.Contains(x + ";"))
                {
                    if (x == "13")
                    {
                        return true;
                    }
                    if (x == "41")
                    {
                        // Code 41 is not in TrisInclude and is kept only by this test.
                        return true;
                    }
                    if (x == "27")
                    {
                        return true;
                    }
                    if (x == "32" && fc == "VV06")
                    {
                        return true;
                    }

                    // Any code that passes neither TrisInclude nor the tests above lands here; for
                    // example, 20 and 31 are rejected.
                    dltRows.Add(dwWBBEW);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // If reading WBEWBS or WBEWFC throws, for instance when a column is missing, the
                // error is logged and the row is kept.
                Tracer.Error(ex.StackTrace, ex);
            }
            return true;
        }

        #region 布票的计算
        /// <summary>
        /// 布票的计算
        /// </summary>
        /// <param name="dwUI">页面查询类型</param>
        /// <returns></returns>
        public DataSet BuildWBBST(DataRow dwUI)
        {
            // Raises the start status, runs GetRawData and raises the completion status; the
            // result is a copy merged from GetRawData's set.
            DataSet dsResult = new DataSet();
            DataSet dsTemp = new DataSet();
            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.OnStart);

                dsTemp = GetRawData(dwUI);
                dsResult.Merge(dsTemp);


                // If an exception reaches the catch, this completion event is skipped; errors
                // inside GetRawData are caught there and do not reach it.
                EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.OnComplete);
            }
            catch (Exception ex)
            {
                // ABPOS is an inherited member whose text is put in front of the stack trace in
                // the log entry.
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }
            return dsResult;
        }
        #endregion

        #region 最近三个月的数据提取
        /// <summary>
        /// 布票的计算
        /// </summary>
        /// <param name="dwUI">页面查询类型</param>
        /// <returns></returns>
        public DataSet BuildWBBST1(DataRow dwUI)
        {
            // Same as BuildWBBST, but it reads through GetRawData1 from FABRIC_INCOME_DAILY_M.
            DataSet dsResult = new DataSet();
            DataSet dsTemp = new DataSet();
            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.OnStart);

                dsTemp = GetRawData1(dwUI);
                dsResult.Merge(dsTemp);


                EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.OnComplete);
            }
            catch (Exception ex)
            {
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }
            return dsResult;
        }
        #endregion

        #region PFS的数据
        /// <summary>
        /// 布票的计算
        /// </summary>
        /// <param name="dwUI">页面查询类型</param>
        /// <returns></returns>
        public DataSet BuildWBBST2(DataRow dwUI)
        {
            // Same as BuildWBBST, but it reads through GetRawData2, which groups ICC_WBMOV rows in
            // SQL.
            DataSet dsResult = new DataSet();
            DataSet dsTemp = new DataSet();
            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.OnStart);

                dsTemp = GetRawData2(dwUI);
                dsResult.Merge(dsTemp);


                EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.OnComplete);
            }
            catch (Exception ex)
            {
                // Logged like the other variants; the caller then gets whatever was merged before
                // the failure, often an empty set.
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }
            return dsResult;
        }
        #endregion
    }
}
