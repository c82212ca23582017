namespace MPenChartEditor.Model.Database
{
    /// <summary>
    /// A row of the EMR option table FOPTION.
    /// </summary>
    public class FOption
    {
        public string SetupRoom { get; set; }
        public string SetupUser { get; set; }
        public string SetupSect { get; set; }
        public string SetupValue { get; set; }
    }
}
