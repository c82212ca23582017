/*
 * Holds IpAddress, PortNumber and Token as strings, plus the patient number, integer DocumentId
 * and DocType.
 */
namespace MPenChartEditor.Business
{
    public class ServerInfo
    {
        public string IpAddress { get; set; }
        public string PortNumber { get; set; }
        public string Token { get; set; }
        public string PatientNumber { get; set; }
        public int DocumentId { get; set; }
        public string DocType { get; set; }
    }
}
