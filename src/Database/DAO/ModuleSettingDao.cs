/*
 * Stores per-user module settings in the ModuleSetting table, looked up by UserID, Module and
 * Type. It also runs caller-supplied SQL and turns QueryFactory's raw integer results into the
 * codes in Constants.Numbers.
 */
using static MPenChartEditor.Common.Constants;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using MPenChartEditor.Util;
using System.Collections.Generic;

namespace MPenChartEditor.Database.DAO
{
    public class ModuleSettingDao
    {
        public int Insert(ModuleSetting entity)
        {
            return QueryFactory.Execute($@"
INSERT INTO ModuleSetting
(
    UserID,
    Module,
    Type,
    Value,
    ModifiedDateTime
)
VALUES
(
    {DatabaseUtil.QuotedString(entity.UserID)},
    {DatabaseUtil.QuotedString(entity.Module)},
    {DatabaseUtil.QuotedString(entity.Type)},
    {DatabaseUtil.QuotedString(entity.Value)},
    {DatabaseUtil.QuotedString(entity.ModifiedDateTime, true)}
);
");
        }

        /// <summary>
        /// Rewrites every column, including the lookup keys, of the row whose ID equals entity.ID.
        /// </summary>
        public void Update(ModuleSetting entity)
        {
            QueryFactory.Execute($@"
UPDATE ModuleSetting
SET
    UserID = {DatabaseUtil.QuotedString(entity.UserID)},
    Module = {DatabaseUtil.QuotedString(entity.Module)},
    Type = {DatabaseUtil.QuotedString(entity.Type)},
    Value = {DatabaseUtil.QuotedString(entity.Value)},
    ModifiedDateTime = {DatabaseUtil.QuotedString(entity.ModifiedDateTime, true)}
WHERE ID = {entity.ID}
;
");
        }

        /// <summary>
        /// May return several rows, since nothing here keeps the UserID, Module and Type
        /// combination unique.
        /// </summary>
        public IEnumerable<ModuleSetting> GetModuleSettings(string userID, string module, string type)
        {
            return QueryFactory.Get<ModuleSetting>($@"
SELECT *
FROM ModuleSetting
WHERE UserID = {DatabaseUtil.QuotedString(userID)}
AND Module = {DatabaseUtil.QuotedString(module)}
AND Type = {DatabaseUtil.QuotedString(type)}
;
");
        }

        public int ExecuteQuery(string query)
        {
            int ret = QueryFactory.ExecuteDdl(query);

            // Non-negative results count as success, and zero is reported as int.MaxValue so a
            // successful call never returns 0. For example, 0 becomes 2147483647 while 3 stays 3.
            if (ret >= 0)
            {
                if (ret != 0)
                {
                    return ret;
                }
                else
                {
                    return int.MaxValue;
                }
            }
            else if (ret == (Numbers.TableLocked * -1))
            {
                return Numbers.IntendedQueryError;
            }
            else
            {
                return Numbers.QueryError;
            }
        }

        public bool ExecuteQueryTransaction(string query)
        {
            // Any non-negative result from ExecuteTransaction counts as success.
            int ret = QueryFactory.ExecuteTransaction(query);
            return ret >= 0;
        }
    }
}
