using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using MPenChartEditor.Common;
using MPenChartEditor.Util;
using Npgsql;

namespace MPenChartEditor.Database.Factory
{
    /// <summary>
    /// The one place that opens connections to the clinic database, PostgreSQL or Sybase SQL
    /// Anywhere as DBServer.ini says. Reads throw on a database error; writes log it and answer a
    /// negative number.
    /// </summary>
    public static class QueryFactory
    {
        private static DbConnection CreateConnection()
        {
            var connectionString = ConnectionStringFactory.GetConnectionString();

            return ConnectionStringFactory.UsingPostgreSql
                ? (DbConnection)new NpgsqlConnection(connectionString)
                : new OdbcConnection(connectionString);
        }

        public static IEnumerable<T> Get<T>(string query)
        {
            using (var connection = CreateConnection())
            {
                return connection.Query<T>(query).ToList();
            }
        }

        public static async Task<IEnumerable<T>> GetAsync<T>(string query)
        {
            using (var connection = CreateConnection())
            {
                return (await connection.QueryAsync<T>(query)).ToList();
            }
        }

        public static object GetScalar(string query)
        {
            using (var connection = CreateConnection())
            {
                return connection.ExecuteScalar(query);
            }
        }

        /// <returns>the rows touched, or Constants.Numbers.QueryError</returns>
        public static int Execute(string query)
        {
            try
            {
                using (var connection = CreateConnection())
                {
                    return connection.Execute(query);
                }
            }
            catch (DbException e)
            {
                LogService.Instance.Error(e);
                return Constants.Numbers.QueryError;
            }
        }

        public static async Task<int> ExecuteAsync(string query)
        {
            try
            {
                using (var connection = CreateConnection())
                {
                    return await connection.ExecuteAsync(query);
                }
            }
            catch (DbException e)
            {
                LogService.Instance.Error(e);
                return Constants.Numbers.QueryError;
            }
        }

        /// <summary>
        /// Runs one INSERT or UPDATE.
        /// </summary>
        /// <returns>the idColumn of the row it touched, 0 where none, or Constants.Numbers.QueryError</returns>
        public static int ExecuteReturnID(string query, string idColumn)
        {
            var returningQuery = ConnectionStringFactory.UsingPostgreSql
                ? $"{query.Trim()} RETURNING {idColumn}"
                : $"SELECT T.{idColumn} FROM ({query.Trim()}) REFERENCING (FINAL AS T)";

            try
            {
                using (var connection = CreateConnection())
                {
                    return Convert.ToInt32(connection.ExecuteScalar(returningQuery) ?? 0);
                }
            }
            catch (DbException e)
            {
                LogService.Instance.Error(e);
                return Constants.Numbers.QueryError;
            }
        }

        /// <returns>0 or more on success, DDL included; the negated database error number on failure</returns>
        public static int ExecuteDdl(string query)
        {
            try
            {
                using (var connection = CreateConnection())
                {
                    return Math.Max(connection.Execute(query), 0);
                }
            }
            catch (DbException e)
            {
                LogService.Instance.Error(e);
                return -GetErrorNumber(e);
            }
        }

        /// <summary>
        /// Runs the whole script in one transaction.
        /// </summary>
        /// <returns>0 or more on success; negative on failure, when nothing of it stays</returns>
        public static int ExecuteTransaction(string query)
        {
            try
            {
                using (var connection = CreateConnection())
                {
                    connection.Open();

                    using (var transaction = connection.BeginTransaction())
                    {
                        var result = connection.Execute(query, transaction: transaction);
                        transaction.Commit();

                        return Math.Max(result, 0);
                    }
                }
            }
            catch (DbException e)
            {
                LogService.Instance.Error(e);
                return Constants.Numbers.QueryError;
            }
        }

        /// <summary>
        /// SQL Anywhere's error number through ODBC; PostgreSQL errors carry no number.
        /// </summary>
        private static int GetErrorNumber(DbException e)
        {
            return e is OdbcException odbcException && odbcException.Errors.Count > 0
                ? Math.Max(Math.Abs(odbcException.Errors[0].NativeError), 1)
                : 1;
        }
    }
}
