namespace MPenChartEditor.Model.Business
{
    /// <summary>
    /// A user's sticker category. Every property that is set becomes a column or a WHERE term in
    /// BaseDao, so it carries only the table's columns.
    /// </summary>
    public class StickerCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CreatedUserID { get; set; }
    }
}
