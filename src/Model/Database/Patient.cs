namespace MPenChartEditor.Model.Database
{
    /// <summary>
    /// A patient of the EMR; Name is read from the PATIENT column.
    /// </summary>
    public class Patient
    {
        public string Cno { get; set; }
        public string Name { get; set; }
    }
}
