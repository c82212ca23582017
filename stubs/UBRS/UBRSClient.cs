// Stand-in for the UBRS document-store client: the server can't be had here. It keeps each
// server's files in a folder on this machine, $UBRS_STORE (else <temp>/ubrs-store), as
// <ip>_<port>/<service code>/<path>, and really copies them in and out and deletes them.
using System;
using System.IO;

namespace UBRS
{
    public class UBRSClient
    {
        public const int Success = 0;
        public const int FileNotFound = 2;

        private readonly string _serverPath;

        public UBRSClient(string serverIp, int serverPort)
        {
            var storePath = Environment.GetEnvironmentVariable("UBRS_STORE") ?? Path.Combine(Path.GetTempPath(), "ubrs-store");
            _serverPath = Path.Combine(storePath, $"{serverIp}_{serverPort}");
        }

        public int Download(string serviceCode, string archPath, string localPath)
        {
            var storedPath = GetStoredPath(serviceCode, archPath);

            if (!File.Exists(storedPath))
            {
                return FileNotFound;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            File.Copy(storedPath, localPath, true);

            return Success;
        }

        public int Upload(string serviceCode, string archPath, string localPath)
        {
            if (!File.Exists(localPath))
            {
                return FileNotFound;
            }

            var storedPath = GetStoredPath(serviceCode, archPath);

            Directory.CreateDirectory(Path.GetDirectoryName(storedPath));
            File.Copy(localPath, storedPath, true);

            return Success;
        }

        public int Delete(string serviceCode, string archPath)
        {
            var storedPath = GetStoredPath(serviceCode, archPath);

            if (!File.Exists(storedPath))
            {
                return FileNotFound;
            }

            File.Delete(storedPath);

            return Success;
        }

        private string GetStoredPath(string serviceCode, string archPath)
        {
            return Path.Combine(_serverPath, serviceCode, archPath.Replace('\\', '/'));
        }
    }
}
