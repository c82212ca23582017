/*
 * One row carrying only a table's name.
 */
namespace MPenChartEditor.Model.Database
{
    public class SysTable
    {
        public string TableName { get; set; }
    }
}
