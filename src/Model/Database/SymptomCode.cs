namespace MPenChartEditor.Model.Database
{
    /// <summary>
    /// A symptom macro: the shared ones belong to FINALE, the others to one user.
    /// </summary>
    public class SymptomCode
    {
        public string UserId { get; set; }
        public string UCode { get; set; }
        public string Symptom { get; set; }
    }
}
