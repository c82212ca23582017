/*
 * Binds BaseDao's generic CRUD for StickerCategory to the PenChartStickerCategory table.
 */
using MPenChartEditor.Model.Business;

namespace MPenChartEditor.Database.DAO
{
    public class PenChartStickerCategoryDao : BaseDao<StickerCategory>
    {
        public PenChartStickerCategoryDao(): base("PenChartStickerCategory") { }
    }
}
