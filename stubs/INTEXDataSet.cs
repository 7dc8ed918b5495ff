// Stand-in for the shell's typed data set (ReflectionStudio.Core.Database): a DataSet holding
// table ABPOS.
using System.Data;

namespace ReflectionStudio.Core.Database
{
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            Tables.Add("ABPOS");
        }

        public DataTable ABPOS
        {
            get { return Tables["ABPOS"]; }
        }
    }
}
