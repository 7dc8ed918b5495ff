/*
 * A plain value holder: the constructor copies its seven arguments into the public fields of the
 * same names without any checks, so null strings, negative counts and negative lengths pass
 * through unchanged.
 */
namespace WPFExcelReport
{
    /// <summary>
    /// Pieces and yards totalled for one factory, article, finish and batch.
    /// </summary>
    public class WGSummary
    {
        public string FACTORY;
        public string ARTICLE;
        public string WBEWBESCHICH;
        public string COLORDES;
        public string WBBDPART;
        public int PCNUM;
        public double WBEWMTR;

        public WGSummary(string FACTORY, string ARTICLE, string WBEWBESCHICH, string COLORDES, string WBBDPART, int PCNUM, double WBEWMTR)
        {
            this.FACTORY = FACTORY;
            this.ARTICLE = ARTICLE;
            this.WBEWBESCHICH = WBEWBESCHICH;
            this.COLORDES = COLORDES;
            this.WBBDPART = WBBDPART;
            this.PCNUM = PCNUM;
            this.WBEWMTR = WBEWMTR;
        }
    }
}
