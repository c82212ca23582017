/*
 * Gives StickerImage the generic BaseDao operations on the PenChartSticker table. It also adds
 * access to the separate PenChartDefaultSticker table, which is read in full and can be updated
 * through UpdateUsedAt.
 */
using Dapper;
using static MPenChartEditor.Common.Constants;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Business;
using MPenChartEditor.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MPenChartEditor.Database.DAO
{
    public class PenChartStickerDao : BaseDao<StickerImage>
    {
        public PenChartStickerDao() : base("PenChartSticker") { }

        public IEnumerable<StickerImage> GetAllDefault()
        {
            return QueryFactory.Get<StickerImage>(@"
SELECT * FROM PenChartDefaultSticker
");
        }

        /// <summary>
        /// Follows the same rules as BaseDao.Update, requiring a nonzero Id and writing every other
        /// non-null property, but chooses the table by isDefault. The same entity type can
        /// therefore update either default or custom stickers. It writes every non-null field, not
        /// only a usage time.
        /// </summary>
        public virtual int UpdateUsedAt(StickerImage entity, bool isDefault)
        {
            string tableName = isDefault ? "PenChartDefaultSticker" : TableName;
            var props = GetProps(entity, false);

            if (!props.ContainsKey("Id") || Convert.ToInt32(props["Id"]) == 0)
            {
                throw new InvalidOperationException("업데이트에는 유효한 Id가 필요합니다.");
            }

            var idValue = DatabaseUtil.QuotedString(props["Id"]);
            var setClauses = string.Join(", ",
                props.Where(kv => kv.Key != "Id")
                     .Select(kv => $"{kv.Key} = {DatabaseUtil.QuotedString(kv.Value)}"));

            if (string.IsNullOrWhiteSpace(setClauses))
            {
                throw new InvalidOperationException("업데이트할 필드가 없습니다.");
            }

            // ID를 반환받는 형태로 저장
            return QueryFactory.ExecuteReturnID($@"
                UPDATE {tableName}
                SET {setClauses}
                WHERE Id = {idValue}
            ", "ID");
        }
    }
}
