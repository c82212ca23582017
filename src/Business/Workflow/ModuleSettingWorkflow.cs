/*
 * Brings the database up to date by running embedded SQL scripts in numeric order and recording
 * the last one run of each kind in ModuleSetting. ChangeSchemaAndFillTable reads the last recorded
 * ChangeSchema and FillTable names and keeps only scripts numbered above them. It merges both
 * lists by number, runs each script and then stores its name. Script names carry a PG or SB suffix
 * chosen from ConnectionStringFactory.UsingPostgreSql, and CompareQueryFileSequence does every
 * numeric comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MPenChartEditor.Business.Service;
using MPenChartEditor.Common;
using MPenChartEditor.Database;
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Model.Business;
using MPenChartEditor.Model.Database;
using MPenChartEditor.Util;

namespace MPenChartEditor.Business.Workflow
{
    public class ModuleSettingWorkflow
    {
        private const string Finale = "FINALE"; // UserID
        private const string ProgramEnglishName = "AlromexEmbedIOServer"; // Module
        private const string ChangeSchema = "ChangeSchema"; // DB 스키마를 변경하는 Query를 실행
        /// <summary>
        /// Type of the ModuleSetting row that holds the last ChangeSchema script name run;
        /// FillTableType plays the same role for FillTable scripts.
        /// </summary>
        private const string ChangeSchemaType = "Executed Change Schema Query Version";
        private const string FillTable = "FillTable"; // DB 테이블에 Data를 입력하는 Query를 실행
        private const string FillTableType = "Fill Table Query Executed Version";
        private readonly ModuleSettingService _moduleSettingService = new ModuleSettingService();
        private readonly SysTableDao _sysTableDao = new SysTableDao();
        private const char Dash = '-'; // 파일명의 순서를 구분하는 구분자

        /// <summary>
        /// Upper limits: only scripts numbered 6 or lower for ChangeSchema and 3 or lower for
        /// FillTable are picked up. Only the number before the first dash is compared, so these
        /// names need no PG or SB suffix.
        /// </summary>
        private static Query _query = new Query { ChangeSchema = "6-ChangeSchema.sql", FillTable = "3-FillTable.sql" };

        /// <summary>
        /// Runs ChangeSchemaAndFillTable and returns its result as is, since both branches of the
        /// conditional yield queryResult; errors are logged and rethrown.
        /// </summary>
        public ToolExecutionResultTypes ExecuteTool()
        {
            try
            {
                var queryResult = ChangeSchemaAndFillTable();
                return queryResult == ToolExecutionResultTypes.Success ? ToolExecutionResultTypes.Success : queryResult;
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                throw;
            }
        }

        public ToolExecutionResultTypes ChangeSchemaAndFillTable()
        {
            try
            {
                var queryType = ConnectionStringFactory.UsingPostgreSql ? "PG" : "SB";
                // With no record yet, a name numbered 0 is used, so every script numbered above 0
                // qualifies.
                var lastChangeSchemaQueryFile = _moduleSettingService.GetLastModuleSetting(Finale,
                    ProgramEnglishName, ChangeSchemaType)?.Value ?? $"0-{ChangeSchema}-{queryType}.sql";
                LogService.Instance.Info($"Last Executed ChangeSchema Query File : {lastChangeSchemaQueryFile}");

                var lastFillTableQueryFile = _moduleSettingService.GetLastModuleSetting(Finale,
                    ProgramEnglishName, FillTableType)?.Value ?? $"0-{FillTable}-{queryType}.sql";
                LogService.Instance.Info($"Last Executed FillTable Query File : {lastFillTableQueryFile}");

                // Example: with last ChangeSchema 4, last FillTable 2, ChangeSchema 1–6 and
                // FillTable 1–3 present, this yields 3-FillTable, 5-ChangeSchema, 6-ChangeSchema.
                // OrderBy is stable, so at equal numbers ChangeSchema scripts stay ahead of
                // FillTable ones.
                var queryFiles = GetChangeSchemaQueryFiles()
                    .Where(file => CompareQueryFileSequence(file, lastChangeSchemaQueryFile, Dash) > 0)
                    .Concat(GetFillTableQueryFiles()
                        .Where(file => CompareQueryFileSequence(file, lastFillTableQueryFile, Dash) > 0))
                    .OrderBy(x => Convert.ToDouble(x.Substring(0, x.IndexOf('-'))));

                foreach (var file in queryFiles)
                {
                    // The resource name is the extracted script name under the
                    // MPenChartEditor.Database.Query prefix; a missing resource aborts the run
                    // with FileNotFoundException.
                    var stream = Assembly.GetExecutingAssembly()
                                     .GetManifestResourceStream($"MPenChartEditor.Database.Query.{file}") ??
                                 throw new FileNotFoundException("파일이 존재하지 않습니다.", file);
                    var query = new StreamReader(stream).ReadToEnd();
                    LogService.Instance.Info($"Ready to run this query file : {file}");

                    if (file.Contains(ChangeSchema))
                    {
                        // A count of zero stops the run as DidNotChangeSchema, and a negative
                        // count stops it as FailChangeSchema. Either way this script gets no
                        // ModuleSetting row and later scripts are not run.
                        var queryExecutedRowCount = _moduleSettingService.ExecuteQuery(query);
                        if (queryExecutedRowCount == 0)
                        {
                            LogService.Instance.Info($"{TypeValue.ToolExecutionResultNames[ToolExecutionResultTypes.DidNotChangeSchema]} - {file}");
                            return ToolExecutionResultTypes.DidNotChangeSchema;
                        }

                        if (queryExecutedRowCount < 0)
                        {
                            LogService.Instance.Info($"{TypeValue.ToolExecutionResultNames[ToolExecutionResultTypes.FailChangeSchema]} - {file}");
                            return ToolExecutionResultTypes.FailChangeSchema;
                        }
                    }

                    if (file.Contains(FillTable))
                    {
                        // A failed FillTable transaction only stops the run when SYSTABLE lists
                        // ModuleSetting; otherwise the loop goes on to the next script.
                        if (!_moduleSettingService.ExecuteQueryTransaction(query))
                        {
                            if (_sysTableDao.Get("ModuleSetting") != null)
                            {
                                LogService.Instance.Info($"{TypeValue.ToolExecutionResultNames[ToolExecutionResultTypes.FailFillTable]} - {file}");
                                return ToolExecutionResultTypes.FailFillTable;
                            }
                        }
                    }

                    // Progress is recorded only once SYSTABLE lists ModuleSetting, so scripts run
                    // before that table exists leave no record.
                    if (_sysTableDao.Get("ModuleSetting") != null)
                    {
                        _moduleSettingService.Insert(new ModuleSetting()
                        {
                            UserID = Finale,
                            Module = ProgramEnglishName,
                            Type = file.Contains(ChangeSchema) ? ChangeSchemaType : FillTableType,
                            Value = file,
                            ModifiedDateTime = DateTime.Now
                        });
                    }
                }

                return ToolExecutionResultTypes.Success;
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Lists this database's ChangeSchema scripts numbered at or below the _query limit, sorted
        /// numerically so that 1.5 falls between 1 and 2.
        /// </summary>
        public static IEnumerable<string> GetChangeSchemaQueryFiles()
        {
            var queryType = ConnectionStringFactory.UsingPostgreSql ? "PG" : "SB";
            // Matches names such as 6-ChangeSchema-PG.sql or 1.5-ChangeSchema-SB.sql and rejects
            // other kinds or database suffixes.
            var changeSchemaQueryFilePattern = $@"^[0-9]+(\.[0-9]+)?-{ChangeSchema}-{queryType}\.sql$";
            var changeSchemaQueryFile = _query.ChangeSchema;

            return GetQueryFiles()
                .Where(x =>
                    // 변경된 쿼리 파일 패턴과 일치하는지 확인
                    Regex.IsMatch(x, changeSchemaQueryFilePattern) &&
                    !(CompareQueryFileSequence(x, changeSchemaQueryFile, Dash) > 0))
                .OrderBy(x => Convert.ToDouble(x.Substring(0, x.IndexOf('-'))));
        }

        /// <summary>
        /// Same selection as GetChangeSchemaQueryFiles, for FillTable scripts capped at the
        /// _query.FillTable number.
        /// </summary>
        public static IEnumerable<string> GetFillTableQueryFiles()
        {
            var queryType = ConnectionStringFactory.UsingPostgreSql ? "PG" : "SB";
            var fillTableQueryFilePattern = $@"^[0-9]+(\.[0-9]+)?-{FillTable}-{queryType}\.sql$";
            var fillTableQueryFile = _query.FillTable;

            return GetQueryFiles()
                .Where(x =>
                    // 변경된 쿼리 파일 패턴과 일치하는지 확인
                    Regex.IsMatch(x, fillTableQueryFilePattern) &&
                    !(CompareQueryFileSequence(x, fillTableQueryFile, Dash) > 0))
                .OrderBy(x => Convert.ToDouble(x.Substring(0, x.IndexOf('-'))));
        }

        /// <summary>
        /// Collects embedded resource names ending in the current database's suffix and cuts each
        /// down to start at its leading number. For example,
        /// MPenChartEditor.Database.Query.3-FillTable-SB.sql becomes 3-FillTable-SB.sql.
        /// </summary>
        private static IEnumerable<string> GetQueryFiles()
        {
            var queryType = ConnectionStringFactory.UsingPostgreSql ? "PG" : "SB";
            var queryFiles = Assembly.GetExecutingAssembly().GetManifestResourceNames()
                .Where(x => x.EndsWith($"-{queryType}.sql"));

            var allQueryFiles = new List<string>();

            foreach (var queryFile in queryFiles)
            {
                allQueryFiles.AddRange(Regex.Matches(queryFile, @"[0-9]+(\.[0-9]+)?-.*.sql$")
                    .Cast<Match>()
                    .Select(m => m.Value));
            }

            return allQueryFiles;
        }

        /// <returns>음수(source 더 큼) | 0(같음) | 양수(target 더 큼)</returns>
        public static int CompareQueryFileSequence(string target, string source, char separator = '-')
        {
            var targetSplit = target.Split(separator);
            var sourceSplit = source.Split(separator);

            return Convert.ToDouble(targetSplit[0]).CompareTo(Convert.ToDouble(sourceSplit[0]));

        }
    }
}
