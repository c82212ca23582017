namespace MPenChartEditor.Model.Database
{
    /// <summary>
    /// A user of the EMR (USERINFO).
    /// </summary>
    public class UserInfo
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
    }
}
