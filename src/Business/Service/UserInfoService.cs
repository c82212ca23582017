/*
 * Fetches the user record that matches a user ID and password by passing both straight to
 * UserInfoDao.
 */
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Model.Database;

namespace MPenChartEditor.Business.Service
{
    public class UserInfoService
    {
        private readonly UserInfoDao _userInfoDao = new UserInfoDao();

        public UserInfo GetUserInfo(string userId, string password)
        {
            return _userInfoDao.Get(userId, password);
        }
    }
}
