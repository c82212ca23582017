/*
 * Reads SYSTABLE rows by exact or prefix table name, upper-casing both sides so letter case does
 * not matter. ModuleSettingWorkflow uses Get to check whether a table exists.
 */
using Dapper;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using MPenChartEditor.Util;

namespace MPenChartEditor.Database.DAO
{
    public class SysTableDao
    {
        public SysTableDao()
        {
            // Dapper's type map setting is global, so TABLE_NAME-style columns fill properties
            // without underscores in every later query in the process.
            DefaultTypeMap.MatchNamesWithUnderscores = true;
        }

        public SysTable Get(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentNullException("Invalid Parameter id : null");

            // Null when no row matches; SingleOrDefault throws if several rows do.
            return QueryFactory
                .Get<SysTable>($@"
SELECT *
FROM SYSTABLE
WHERE UPPER(TABLE_NAME) = {id.ToUpper().QuotedString()}
;")
                .SingleOrDefault();
        }

        public IEnumerable<SysTable> GetSysTablesStartWith(string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentNullException("Invalid Parameter tableName : null");

            return QueryFactory
                .Get<SysTable>($@"
SELECT *
FROM SYSTABLE
WHERE UPPER(TABLE_NAME) LIKE {(tableName.ToUpper() + "%").QuotedString()}
;");
        }
    }
}
