/*
 * Loads rows from the UserInfo table: all of them, or the first row matching a user id, optionally
 * together with a password.
 */
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using System.Collections.Generic;
using System.Linq;
using MPenChartEditor.Util;

namespace MPenChartEditor.Database.DAO
{
    public class UserInfoDao
    {
        public IEnumerable<UserInfo> GetAll()
        {
            string query = @"SELECT * FROM UserInfo;";

            return QueryFactory.Get<UserInfo>(query);
        }

        public UserInfo Get(string id, string password)
        {
            // Returns null when no row matches both values; Meta.GetUserInfo searches its cached
            // GetAll result instead.
            return QueryFactory
                    .Get<UserInfo>($@"
SELECT *
FROM UserInfo
WHERE UserId = {id.QuotedString()} AND Password = {password.QuotedString()}
;")
                    .FirstOrDefault();
        }

        public UserInfo Get(string id)
        {
            return QueryFactory
                    .Get<UserInfo>($@"
SELECT *
FROM UserInfo
WHERE UserId = {id.QuotedString()}
;")
                    .FirstOrDefault();
        }
    }
}
