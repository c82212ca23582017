using System;
using System.IO;
using MPenChartEditor.Common;
using UBRS;

namespace MPenChartEditor.Util
{
    /// <summary>
    /// Moves files to and from the UBRS document store that FOPTION names. Every call answers
    /// Constants.Numbers.UBRSSuccessCode on success and another code on failure, which is logged.
    /// </summary>
    public static class UBRSUtil
    {
        private const int ClientError = -1;

        public static int GetFile(string serviceCode, string archPath, string localPath)
        {
            return Call(nameof(GetFile), archPath, client => client.Download(serviceCode, archPath, localPath));
        }

        /// <summary>
        /// Stores the local copy kept at the same path under Constants.Uris.FilesTmpPath.
        /// </summary>
        public static int PutFile(string serviceCode, string archPath, string jobName)
        {
            return PutFile(serviceCode, archPath, Path.Combine(Constants.Uris.FilesTmpPath, archPath), jobName);
        }

        public static int PutFile(string serviceCode, string archPath, string localPath, string jobName)
        {
            return Call(jobName, archPath, client => client.Upload(serviceCode, archPath, localPath));
        }

        public static int DeleteFile(string serviceCode, string archPath)
        {
            return Call(nameof(DeleteFile), archPath, client => client.Delete(serviceCode, archPath));
        }

        private static int Call(string jobName, string archPath, Func<UBRSClient, int> call)
        {
            try
            {
                var client = new UBRSClient(
                    Meta.GetFOption(Constants.FOptionKeys.UBRSServerIP).SetupValue,
                    Convert.ToInt32(Meta.GetFOption(Constants.FOptionKeys.UBRSServerPort).SetupValue));
                var code = call(client);

                if (code != Constants.Numbers.UBRSSuccessCode)
                {
                    LogService.Instance.Error($"[UBRS][{jobName}] {archPath} : {code}");
                }

                return code;
            }
            catch (Exception e)
            {
                LogService.Instance.Error(e);
                return ClientError;
            }
        }
    }
}
