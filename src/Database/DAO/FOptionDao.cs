/*
 * Reads and writes rows of the FOPTION settings table, where the SETUPROOM, SETUPUSER and
 * SETUPSECT triple identifies each row and SETUPVALUE holds its value. Every public operation has
 * a synchronous and an async twin that share one private query builder, so both paths send
 * identical SQL. Every write first passes the entity through CheckParameter, which rejects null
 * before any SQL is built. Values are embedded in the SQL text through DatabaseUtil.QuotedString.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using MPenChartEditor.Util;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;

namespace MPenChartEditor.Database.DAO
{
    public class FOptionDao
    {
        /// <summary>
        /// SingleOrDefault returns null when no row matches and throws if the triple matches more
        /// than one row.
        /// </summary>
        public FOption Get(string room, string user, string sect)
        {
            return QueryFactory.Get<FOption>(GetQuery(room, user, sect)).SingleOrDefault();
        }

        public async Task<FOption> GetAsync(string room, string user, string sect)
        {
            return (await QueryFactory.GetAsync<FOption>(GetQuery(room, user, sect))).SingleOrDefault();
        }

        public IEnumerable<FOption> GetAll()
        {
            return QueryFactory.Get<FOption>(GetAllQuery());
        }

        public async Task<IEnumerable<FOption>> GetAllAsync()
        {
            return await QueryFactory.GetAsync<FOption>(GetAllQuery());
        }

        /// <summary>
        /// Returns QueryFactory.Execute's result, while Update and Delete discard theirs.
        /// </summary>
        public int Insert(FOption entity)
        {
            CheckParameter(entity);

            return QueryFactory.Execute(GetInsertQuery(entity));
        }

        public async Task<int> InsertAsync(FOption entity)
        {
            CheckParameter(entity);

            return await QueryFactory.ExecuteAsync(GetInsertQuery(entity));
        }

        public void Update(FOption entity)
        {
            CheckParameter(entity);

            QueryFactory.Execute(GetUpdateQuery(entity));
        }

        public async Task UpdateAsync(FOption entity)
        {
            CheckParameter(entity);

            await QueryFactory.ExecuteAsync(GetUpdateQuery(entity));
        }

        public void Delete(FOption entity)
        {
            CheckParameter(entity);

            QueryFactory.Execute(GetDeleteQuery(entity));
        }

        public async Task DeleteAsync(FOption entity)
        {
            CheckParameter(entity);

            await QueryFactory.ExecuteAsync(GetDeleteQuery(entity));
        }

        /// <summary>
        /// Selects the four columns by name so they map onto FOption. All three key values must
        /// match exactly.
        /// </summary>
        private static string GetQuery(string room, string user, string sect)
        {
            return $@"
    SELECT SETUPROOM, SETUPUSER, SETUPSECT, SETUPVALUE
    FROM FOPTION
    WHERE SETUPROOM = {DatabaseUtil.QuotedString(room)}
    AND SETUPUSER = {DatabaseUtil.QuotedString(user)}
    AND SETUPSECT = {DatabaseUtil.QuotedString(sect)};
    ";
        }

        /// <summary>
        /// The query is unfiltered and unordered, so rows come back in whatever order the database
        /// returns.
        /// </summary>
        private static string GetAllQuery()
        {
            return "SELECT SETUPROOM, SETUPUSER, SETUPSECT, SETUPVALUE FROM FOPTION;";
        }

        private static void CheckParameter(FOption entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("Invalid Parameter entity : null");
            }
        }

        private static string GetInsertQuery(FOption entity)
        {
            return $@"
    INSERT INTO FOPTION (SETUPROOM, SETUPUSER, SETUPSECT, SETUPVALUE)
    VALUES ({DatabaseUtil.QuotedString(entity.SetupRoom)}, {DatabaseUtil.QuotedString(entity.SetupUser)}, {DatabaseUtil.QuotedString(entity.SetupSect)}, {DatabaseUtil.QuotedString(entity.SetupValue)})
    ;";
        }

        /// <summary>
        /// Only SETUPVALUE changes, because the three key columns locate the row. Changing a key
        /// field on the entity therefore targets a different row instead of renaming this one.
        /// </summary>
        private static string GetUpdateQuery(FOption entity)
        {
            return $@"
    UPDATE FOPTION
    SET SETUPVALUE = {DatabaseUtil.QuotedString(entity.SetupValue)}
    WHERE SETUPROOM = {DatabaseUtil.QuotedString(entity.SetupRoom)}
    AND SETUPUSER = {DatabaseUtil.QuotedString(entity.SetupUser)}
    AND SETUPSECT = {DatabaseUtil.QuotedString(entity.SetupSect)}
    ;";
        }

        /// <summary>
        /// Matches on the key triple alone and ignores SetupValue.
        /// </summary>
        private static string GetDeleteQuery(FOption entity)
        {
            return $@"
    DELETE FROM FOPTION
    WHERE SETUPROOM = {DatabaseUtil.QuotedString(entity.SetupRoom)}
    AND SETUPUSER = {DatabaseUtil.QuotedString(entity.SetupUser)}
    AND SETUPSECT = {DatabaseUtil.QuotedString(entity.SetupSect)}
    ;";
        }
    }
}
