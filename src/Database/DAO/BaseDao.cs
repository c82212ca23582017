/*
 * Provides generic create, read, update and delete for one entity type by reflecting over its
 * public properties and building SQL text that QueryFactory executes. A subclass fixes the entity
 * type and, optionally, the table name. GetProps turns an entity or an anonymous filter object
 * into a name-to-value map of its non-null properties. Insert, Update, Delete and GetAll turn that
 * map into column lists, SET clauses or AND-joined WHERE conditions, passing every value through
 * DatabaseUtil.QuotedString. Paging syntax depends on ConnectionStringFactory.UsingPostgreSql.
 */
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace MPenChartEditor.Database.DAO
{
    public abstract class BaseDao<T> where T : class, new()
    {
        /// <summary>
        /// Table that every generated statement targets. It is set once in the constructor and
        /// shared by all methods, including subclass ones such as PenChartStickerDao.UpdateUsedAt.
        /// </summary>
        protected readonly string TableName;

        protected BaseDao(string tableName = null)
        {
            // When no name is passed, the entity class name becomes the table name.
            TableName = tableName ?? typeof(T).Name;
        }

        #region CREATE

        // 단일 삽입
        public virtual int Insert(T entity)
        {
            // With excludeId set, any property named Id in any letter case is dropped, so the key
            // is never inserted. Properties holding null are also left out of the column list.
            var props = GetProps(entity, true);
            if (props.Count == 0)
            {
                throw new InvalidOperationException("저장할 필드가 없습니다.");
            }
            // Keys and Values come from the same dictionary, so each column lines up with the
            // value in the same position.
            var columns = string.Join(", ", props.Keys);
            var values = string.Join(", ", props.Values.Select(DatabaseUtil.QuotedString));

            // ID를 반환받는 형태로 저장
            return QueryFactory.ExecuteReturnID($@"
                INSERT INTO {TableName} ({columns})
                VALUES ({values})
            ", "ID");
        }

        #endregion

        #region UPDATE
        public virtual int Update(T entity)
        {
            var props = GetProps(entity, false);

            // The key must be a property named exactly Id, because the dictionary lookup is
            // case-sensitive, and its value must be nonzero. A negative Id passes this check,
            // unlike in Delete.
            if (!props.ContainsKey("Id") || Convert.ToInt32(props["Id"]) == 0)
            {
                throw new InvalidOperationException("업데이트에는 유효한 Id가 필요합니다.");
            }

            var idValue = DatabaseUtil.QuotedString(props["Id"]);
            // Every other non-null property becomes a SET assignment, so a null property leaves
            // its column unchanged rather than clearing it.
            var setClauses = string.Join(", ",
                props.Where(kv => kv.Key != "Id")
                     .Select(kv => $"{kv.Key} = {DatabaseUtil.QuotedString(kv.Value)}"));

            // This is reached when Id is the only non-null property.
            if (string.IsNullOrWhiteSpace(setClauses))
            {
                throw new InvalidOperationException("업데이트할 필드가 없습니다.");
            }

            // ID를 반환받는 형태로 저장
            return QueryFactory.ExecuteReturnID($@"
                UPDATE {TableName}
                SET {setClauses}
                WHERE Id = {idValue}
            ", "ID");
        }
        #endregion


        #region DELETE
        // 삭제
        public virtual int Delete(object filter)
        {
            // The filter is rejected here because GetProps would otherwise turn null into an empty
            // map.
            if (filter is null)
            {
                throw new ArgumentNullException("filter");
            }

            var props = GetProps(filter);

            // Delete requires a positive Id in the filter. The remaining non-null properties are
            // ANDed as extra conditions, so new { Id = 7, PatientNumber = "A1" } deletes the row
            // only if both match.
            if (!props.ContainsKey("Id") || Convert.ToInt32(props["Id"]) <= 0)
            {
                throw new InvalidOperationException("삭제에는 유효한 Id가 필요합니다.");
            }

            if (props.Count == 0)
            {
                throw new InvalidOperationException("삭제할 조건이 없습니다.");
            }

            var whereClause = string.Join(" AND ", props.Select(kv => $"{kv.Key} = {DatabaseUtil.QuotedString(kv.Value)}"));

            return QueryFactory.Execute($"DELETE FROM {TableName} WHERE {whereClause}");
        }

        #endregion

        #region Read

        public virtual T GetById(int Id)
        {
            // Returns null when no row has that Id.
            return QueryFactory.Get<T>($"SELECT * FROM {TableName} WHERE Id = {DatabaseUtil.QuotedString(Id)}")
                .FirstOrDefault();
        }

        public virtual IEnumerable<T> GetAll(QueryOptions options)
        {
            if (options is null) throw new ArgumentNullException(nameof(options));

            // A null Filter yields an empty map and so no WHERE clause.
            var filterProps = GetProps(options.Filter); // anonymous object or null
            var sqlBuilder = new StringBuilder($"SELECT * FROM {TableName}");

            if (filterProps.Any())
            {
                var whereClause = string.Join(" AND ", filterProps.Select(kv => $"{kv.Key} = {DatabaseUtil.QuotedString(kv.Value)}"));
                sqlBuilder.Append(" WHERE " + whereClause);
            }

            if (!string.IsNullOrWhiteSpace(options.OrderBy))
            {
                // OrderBy is appended exactly as given, so it must be valid SQL for this table.
                sqlBuilder.Append(" ORDER BY " + options.OrderBy);
            }

            // Paging is applied last, after WHERE and ORDER BY are in place.
            return QueryFactory.Get<T>(ApplyPagination(sqlBuilder.ToString(), options.Limit, options.Offset));
        }

        protected Dictionary<string, object> GetProps(object entity, bool excludeId = false)
        {
            if (entity == null)
            {
                return new Dictionary<string, object>();
            }

            // Reads the public properties of the runtime type, so anonymous filter objects work.
            // Property names become column names, and null-valued properties are skipped.
            return entity.GetType().GetProperties()
                .Where(p => p.GetValue(entity) != null && (!excludeId || !p.Name.Equals("Id", StringComparison.OrdinalIgnoreCase)))
                .ToDictionary(p => p.Name, p => p.GetValue(entity));
        }

        private static string ApplyPagination(string baseSql, int? limit, int? offset)
        {
            // Without either value the query runs unpaged.
            if (limit == null && offset == null) return baseSql;

            if (ConnectionStringFactory.UsingPostgreSql)
            {
                if (limit != null) baseSql += $" LIMIT {limit.Value}";
                if (offset != null) baseSql += $" OFFSET {offset.Value}";
            }
            else
            {
                // In the non-PostgreSQL branch, a missing limit defaults to 1000 rows and the
                // zero-based offset becomes a one-based START AT. For example, limit 20 with
                // offset 40 gives TOP 20 START AT 41.
                int topValue = limit ?? 1000;
                int startAt = offset != null ? offset.Value + 1 : 1;

                // TOP and START AT are inserted right after SELECT, so SELECT * FROM X becomes
                // SELECT TOP 20 START AT 41 * FROM X.
                baseSql = baseSql.Replace("SELECT", $"SELECT TOP {topValue} START AT {startAt}");
            }

            return baseSql;
        }

        #endregion

        /// <summary>
        /// Picks the identity query by the same UsingPostgreSql flag as ApplyPagination and returns
        /// QueryFactory.GetScalar's result unconverted.
        /// </summary>
        private object GetLastInsertedId()
        {
            if (ConnectionStringFactory.UsingPostgreSql)
            {
                // PostgreSQL: 현재 세션에서 마지막 삽입된 ID 반환
                return QueryFactory.GetScalar("SELECT LASTVAL()");
            }
            else
            {
                // SQL Anywhere (Sybase): 마지막 삽입된 ID 반환
                return QueryFactory.GetScalar("SELECT @@IDENTITY");
            }
        }

    }
}
