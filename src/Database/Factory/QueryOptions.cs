namespace MPenChartEditor.Database.Factory
{
    /// <summary>
    /// What BaseDao.GetAll reads: Filter is an anonymous object whose non-null properties become
    /// equality terms of the WHERE clause.
    /// </summary>
    public class QueryOptions
    {
        public object Filter { get; set; }
        public string OrderBy { get; set; }
        public int? Limit { get; set; }
        public int? Offset { get; set; }
    }
}
