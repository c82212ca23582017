/*
 * Caches shared session data in static properties. Initialize loads every FOption and UserInfo row
 * and sets the login user and patient, and the lookups read from those caches. Initialize must run
 * first, because until then GetUserInfo throws on the null UserInfos.
 */
using MPenChartEditor.Model.Database;
using System.Collections.Generic;
using System.Linq;
using MPenChartEditor.Business.Service;
using MPenChartEditor.Database.DAO;

namespace MPenChartEditor.Common
{
    public static class Meta
    {
        private static readonly FOptionDao FOptionDao = new FOptionDao();
        private static readonly UserInfoDao UserInfoDao = new UserInfoDao();
        private static readonly PatientService PatientService = new PatientService();

        public static IEnumerable<FOption> Options { get; private set; }
        public static IEnumerable<UserInfo> UserInfos { get; private set; }

        public static string LoginUserId { get; set; }
        public static Patient Patient { get; set; }

        public static void Initialize(string loginUserId, string patientNumber)
        {
            Options = FOptionDao.GetAll();
            UserInfos = UserInfoDao.GetAll();

            LoginUserId = loginUserId;
            Patient = PatientService.GetPatient(patientNumber);
        }

        public static FOption GetFOption(string sect)
        {
            // When Options is null, sectOptions is null and the lifted null <= 1 comparison is
            // false, so the call falls through and returns a new FOption.
            var sectOptions = Options?
                .Where(o => o.SetupSect.Equals(sect))?
                .ToList();
            if (sectOptions?.Count <= 1)
                return sectOptions.FirstOrDefault() ?? new FOption();

            // When several rows share one sect, the row whose SetupRoom and SetupUser both equal
            // Constants.FOptionKeys.Finale is returned. More than one such row makes
            // SingleOrDefault throw.
            return Options?.SingleOrDefault(
                       o => o.SetupRoom == Constants.FOptionKeys.Finale &&
                            o.SetupUser == Constants.FOptionKeys.Finale &&
                            o.SetupSect == sect) ??
                   new FOption();
        }

        public static UserInfo GetUserInfo(string userId)
        {
            return UserInfos.FirstOrDefault(x => x.UserId == userId);
        }
    }
}
