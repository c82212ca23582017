/*
 * Carries UserId, PatientNumber and HidePnlTitle as strings that default to null.
 */
namespace MPenChartEditor.Business
{
    public class Argument
    {
        public string UserId { get; set; } = null;
        public string PatientNumber { get; set; } = null;
        public string HidePnlTitle { get; set; } = null;
    }
}
