/*
 * Pairs a 사용자코드 string with a plain_text string.
 */
namespace MPenChartEditor.Business
{
    public class UserMacro
    {
        public string 사용자코드 { get; set; }
        public string plain_text { get; set; }
    }
}
