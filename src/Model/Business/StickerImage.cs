namespace MPenChartEditor.Model.Business
{
    /// <summary>
    /// A sticker picture of a category, or a default one. Every property that is set becomes a
    /// column or a WHERE term in BaseDao, so it carries only the table's columns.
    /// </summary>
    public class StickerImage
    {
        public string Id { get; set; }
        public string CategoryId { get; set; }
        public string CreatedUserID { get; set; }
        public string ImagePath { get; set; }
        public string ThumbnailPath { get; set; }
        public string UsedAt { get; set; }
    }
}
