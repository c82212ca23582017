/*
 * Reads and writes a user's per-module settings through ModuleSettingDao, guarded by a check that
 * SysTableDao has an entry named ModuleSetting. Reads return an empty sequence when that entry is
 * missing. Save updates the last match for the same user, module and type, or inserts when none
 * exists.
 */
using System.Collections.Generic;
using System.Linq;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Model.Database;

namespace MPenChartEditor.Business.Service
{
    public class ModuleSettingService
    {
        private readonly ModuleSettingDao _moduleSettingDao = new ModuleSettingDao();
        private readonly SysTableDao _sysTableDao = new SysTableDao();

        public IEnumerable<ModuleSetting> GetModuleSettings(string userID, string module, string type)
        {
            // With no such entry, no settings query runs, and Save then goes to Insert.
            if (_sysTableDao.Get("ModuleSetting") == null)
            {
                return Enumerable.Empty<ModuleSetting>();
            }

            return _moduleSettingDao.GetModuleSettings(userID, module, type);
        }

        public ModuleSetting GetLastModuleSetting(string userID, string module, string type)
        {
            var moduleSetting = GetModuleSettings(userID, module, type);

            // Sorting by ID makes the highest-ID match the result; null when nothing matches.
            return moduleSetting.OrderBy(x => x.ID).LastOrDefault();
        }

        public void Save(ModuleSetting moduleSetting)
        {
            var modelList = GetModuleSettings(moduleSetting.UserID, moduleSetting.Module, moduleSetting.Type).ToList();

            if (modelList.Any())
            {
                // Taking this ID makes Update overwrite that row.
                moduleSetting.ID = modelList.Last().ID;
                Update(moduleSetting);
            }
            else
            {
                Insert(moduleSetting);
            }
        }

        public void Insert(ModuleSetting moduleSetting)
        {
            _moduleSettingDao.Insert(moduleSetting);
        }

        public void Update(ModuleSetting moduleSetting)
        {
            _moduleSettingDao.Update(moduleSetting);
        }

        public int ExecuteQuery(string query)
        {
            return _moduleSettingDao.ExecuteQuery(query);
        }

        public bool ExecuteQueryTransaction(string query)
        {
            return _moduleSettingDao.ExecuteQueryTransaction(query);
        }
    }
}
