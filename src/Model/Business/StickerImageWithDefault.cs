namespace MPenChartEditor.Model.Business
{
    /// <summary>
    /// A sticker tagged with the table it came from, so its use is recorded in the right one.
    /// </summary>
    public class StickerImageWithDefault : StickerImage
    {
        public StickerImageWithDefault(StickerImage sticker)
        {
            Id = sticker.Id;
            CategoryId = sticker.CategoryId;
            CreatedUserID = sticker.CreatedUserID;
            ImagePath = sticker.ImagePath;
            ThumbnailPath = sticker.ThumbnailPath;
            UsedAt = sticker.UsedAt;
        }

        public bool isDefault { get; set; }
    }
}
