using System.Windows.Controls;

namespace Labs.Filtering
{
    /// <summary>
    /// The data grid the documents show their tables in.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
