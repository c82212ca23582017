/*
 * Supports the live-update flow. It swaps in a newly delivered updater executable, starts the
 * updater with the user, patient and panel arguments, and records version, build and usage data in
 * the HKLM registry. Registry paths are picked by Environment.Is64BitOperatingSystem between the
 * x64 and x32 constants. Version, build date and configuration come from the entry assembly, so
 * they describe the running program.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using MPenChartEditor.Business;
using MPenChartEditor.Common;

namespace MPenChartEditor.Util
{
    public static class LiveUpdateUtil
    {
        #region CheckExistUpdater
        /// <summary>
        /// Updater_.exe가 존재하는지 확인하고, 존재하면 Updater.exe로 업데이트 합니다.
        /// </summary>
        public static void CheckExistUpdater()
        {
            var regPath = Environment.Is64BitOperatingSystem ? Constants.LiveUpdate.Registry.LiveServiceX64YsrServer : Constants.LiveUpdate.Registry.LiveServiceX32YsrServer;

            LogService.Instance.Info($"[CheckExistUpdater] regPath: {regPath}");

            // The key is opened for writing although only InstallPath is read. A missing key ends
            // the method without any action.
            using (var regKey = Registry.LocalMachine.OpenSubKey(regPath, true))
            {
                if (regKey == null)
                {
                    return;
                }

                // The pending updater has a trailing underscore and sits beside the current one in
                // the install path. When it exists it overwrites Updater.exe and is then deleted,
                // so the swap happens only once.
                var updaterAnotherPathName = Path.Combine(Convert.ToString(regKey.GetValue(Constants.LiveUpdate.Names.InstallPath)), $"{Constants.LiveUpdate.AssemblyNames.Updater}_.exe");
                var currentPathName = Path.Combine(Convert.ToString(regKey.GetValue(Constants.LiveUpdate.Names.InstallPath)), $"{Constants.LiveUpdate.AssemblyNames.Updater}.exe");

                if (!File.Exists(updaterAnotherPathName))
                {
                    return;
                }

                File.Copy(updaterAnotherPathName, currentPathName, true);
                File.Delete(updaterAnotherPathName);
            }
        }
        #endregion

        /// <summary>
        /// 업데이트 프로세스 호출
        /// </summary>
        /// <returns></returns>
        public static Process UpdateProgram(Argument argument)
        {
            // A newer updater unpacked into ZipTempFolder under the base directory is moved next
            // to the program before launch; otherwise the copy already in the base directory is
            // started.
            var tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.LiveUpdate.ZipTempFolder);
            var updaterFileName = $"{Constants.LiveUpdate.AssemblyNames.Updater}.exe";
            var updaterPathName = Path.Combine(tempPath, updaterFileName);

            if (File.Exists(updaterPathName)) //이전에 업데이트 받지 않았다면 기존 파일 그대로 실행
            {
                File.Copy(updaterPathName, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updaterFileName), true);
                File.Delete(updaterPathName);
            }

            var processStartInfo = new ProcessStartInfo();

            processStartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updaterFileName);
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.UseShellExecute = false;
            // Each value is wrapped in double quotes with inner quotes escaped by a backslash,
            // which gives three positional arguments: user id, patient number and HidePnlTitle.
            // Example: a user id of ab"c is passed as "ab\"c".
            processStartInfo.Arguments = "\"" + EscapeArgument(argument.UserId) + "\" \"" + EscapeArgument(argument.PatientNumber) + "\" \"" + EscapeArgument(argument.HidePnlTitle) + "\"";

            // With UseShellExecute false the executable path is started directly in a hidden
            // window, and the started Process is returned to the caller.
            return Process.Start(processStartInfo);
        }

        /// <summary>
        /// Convert.ToString turns a null object into an empty string, so a missing value is passed
        /// as "".
        /// </summary>
        private static string EscapeArgument(object value) => Convert.ToString(value)?.Replace("\"", "\\\"");

        /// <summary>
        /// 버전정보 Get
        /// </summary>
        /// <returns></returns>
        public static Version GetEntryAssemblyVersion() => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;

        /// <summary>
        /// 어플리케이션 빌드 구성(대상: Release / Debug / X86 / AnyCPU 등) 조회
        /// </summary>
        /// <returns></returns>
        public static string GetEntryAssemblyConfiguration()
        {
            var attribute = System.Reflection.Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(System.Reflection.AssemblyConfigurationAttribute), false);

            // An entry assembly without an AssemblyConfigurationAttribute gives "Unknown". When
            // there is no entry assembly at all, attribute is null and the method returns null.
            if (attribute != null && attribute.Length == 0)
            {
                return "Unknown";
            }

            return (attribute?[0] as System.Reflection.AssemblyConfigurationAttribute)?.Configuration;
        }

        /// <summary>
        /// 빌드 날짜 Get
        /// </summary>
        /// <returns></returns>
        public static DateTime GetBuildDateTime()
        {
            var version = GetEntryAssemblyVersion();

            var startDateTime = new DateTime(2000, 1, 1);
            // Example: Build 8000 gives the start date plus 8000 days, and Revision 18000 then
            // adds 36,000 seconds, which is 10:00:00 on that day.
            var buildDateTime = startDateTime.AddDays(version.Build); //Build는 하루를 기준으로 작성됨

            buildDateTime = buildDateTime.AddSeconds(version.Revision * 2); //개정 번호는 초*2

            return buildDateTime;
        }

        /// <summary>
        /// 레지스트리에 사용자에 대한 UpdaterService 사용 이력을 작성
        /// </summary>
        public static void WriteUsageInformation(UsageInformationTypes usageInformation, string value = "")
        {
            // CreateSubKey opens each key or creates it when missing. The program's own values are
            // kept under Custom\ProgramName below the service path.
            var regPath = Environment.Is64BitOperatingSystem ? Constants.LiveUpdate.Registry.LiveServiceX64 : Constants.LiveUpdate.Registry.LiveServiceX32;
            using (var parentKey = Registry.LocalMachine.CreateSubKey(regPath))
            using (var regKey = parentKey?.CreateSubKey($"{Constants.LiveUpdate.Names.Custom}\\{Constants.LiveUpdate.AssemblyNames.ProgramName}"))
            {
                if (regKey == null)
                {
                    LogService.Instance.Error(Constants.Messages.CantOpenSubKeyInRegistry);

                    return;
                }

                // The Version object is stored through its string form.
                regKey.SetValue(Constants.LiveUpdate.Names.Version, GetEntryAssemblyVersion());
                regKey.SetValue(Constants.LiveUpdate.Names.BuildDateTime, GetBuildDateTime().ToString("yyyy-MM-dd(ddd) HH:mm:ss"));
                regKey.SetValue(Constants.LiveUpdate.Names.Configuration, GetEntryAssemblyConfiguration());
                // The value name is the usage type's Description, or its name when it has none.
                // The value is the given text, or the current local time when value is blank, so
                // each usage type keeps only its latest entry.
                regKey.SetValue(EnumUtil<UsageInformationTypes>.GetEnumDescription(usageInformation), string.IsNullOrWhiteSpace(value) ? DateTime.Now.ToString("yyyy-MM-dd(ddd) HH:mm:ss") : value);
            }
        }
    }
}
