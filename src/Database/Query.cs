namespace MPenChartEditor.Database
{
    /// <summary>
    /// The newest embedded query file of each kind that this build runs, e.g. "6-ChangeSchema.sql".
    /// </summary>
    public class Query
    {
        public string ChangeSchema { get; set; }
        public string FillTable { get; set; }
    }
}
