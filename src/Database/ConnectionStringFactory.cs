/*
 * Builds a PostgreSQL or SQL Anywhere ODBC connection string from the server entries in
 * DBServer.ini, adding the database name, user and password from the application settings. The
 * ini's folder is found through a registry key that depends on whether the OS is 64-bit. The file
 * is parsed into a case-insensitive key map on the first lookup, and that map serves every later
 * call. ProviderType reads the DBMS kind from the same map and GetConnectionString branches on it,
 * so a missing or unreadable ini throws from whichever member first touches the map.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using Microsoft.Win32;
using MPenChartEditor.Common;
using MPenChartEditor.Properties;
using MPenChartEditor.Util;
using Npgsql;

namespace MPenChartEditor.Database
{
    /// <summary>
    /// Builds the connection string of the clinic database from DBServer.ini in the EMR's install
    /// folder, read once per run; the database name and account come from the settings.
    /// </summary>
    public static class ConnectionStringFactory
    {
        private const string DbServerIniFileName = "DBServer.ini";
        private const string SybaseOdbcDriver = "SQL Anywhere 17";

        /// <summary>
        /// Lazy parses the file once per process, and in its default mode it also caches an
        /// exception from ReadDbServerIni, so a missing file fails every later lookup in the same
        /// run.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> DbServerIni = new Lazy<Dictionary<string, string>>(ReadDbServerIni);

        public static bool UsingPostgreSql => ProviderType == DbProviderTypes.PostgreSql;

        public static DbProviderTypes ProviderType
        {
            get
            {
                try
                {
                    return EnumUtil<DbProviderTypes>.GetEnum(GetValue(Constants.Literals.DbmsKind));
                }
                catch (ArgumentException)
                {
                    // A DBMS kind that the enum conversion rejects is reported as an invalid
                    // connection string rather than as an ArgumentException.
                    throw new InvalidOperationException(Constants.Messages.InvalidConnectionString);
                }
            }
        }

        public static string GetConnectionString()
        {
            if (UsingPostgreSql)
            {
                var host = GetValue(Constants.Literals.PgHostIpAddress);

                return new NpgsqlConnectionStringBuilder
                {
                    Host = string.IsNullOrWhiteSpace(host) ? GetValue(Constants.Literals.PgHostName) : host,
                    Port = Convert.ToInt32(GetValue(Constants.Literals.PgPort)),
                    Database = Settings.Default.DatabaseName,
                    Username = Settings.Default.DatabaseUser,
                    Password = Settings.Default.DatabasePassword
                }.ConnectionString;
            }

            if (ProviderType == DbProviderTypes.Sybase)
            {
                var builder = new OdbcConnectionStringBuilder { Driver = SybaseOdbcDriver };
                builder["EngineName"] = GetValue(Constants.Literals.EngineName);
                builder["CommLinks"] = GetValue(Constants.Literals.CommLinks);
                builder["Host"] = GetValue(Constants.Literals.HostName);
                builder["DatabaseName"] = Settings.Default.DatabaseName;
                builder["UID"] = Settings.Default.DatabaseUser;
                builder["PWD"] = Settings.Default.DatabasePassword;

                return builder.ConnectionString;
            }

            throw new InvalidOperationException(Constants.Messages.InvalidConnectionString);
        }

        private static string GetValue(string key)
        {
            // Missing keys answer an empty string, never null, and lookups ignore case.
            return DbServerIni.Value.TryGetValue(key, out var value) ? value : string.Empty;
        }

        private static Dictionary<string, string> ReadDbServerIni()
        {
            var regPath = Environment.Is64BitOperatingSystem
                ? Constants.LiveUpdate.Registry.LiveServiceX64YsrServer
                : Constants.LiveUpdate.Registry.LiveServiceX32YsrServer;
            // A missing registry key or value becomes an empty string through Convert.ToString, so
            // it fails the check below.
            var installPath = Convert.ToString(Registry.LocalMachine.OpenSubKey(regPath)?.GetValue(Constants.LiveUpdate.Names.InstallPath));

            if (string.IsNullOrWhiteSpace(installPath))
            {
                throw new InvalidOperationException(Constants.Messages.FailToFindYsrInstallPath);
            }

            var iniFilePathName = Path.Combine(installPath, DbServerIniFileName);

            if (!File.Exists(iniFilePathName))
            {
                throw new FileNotFoundException(Constants.Messages.DbServerIniFileNotFound, iniFilePathName);
            }

            // key=value lines; section headers and comments carry no '=' that counts.
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var line in File.ReadAllLines(iniFilePathName))
            {
                // Splitting into at most two parts keeps any later '=' in the value, so "A=b=c"
                // stores key "A" with value "b=c".
                var pair = line.Split(new[] { '=' }, 2);

                if (pair.Length == 2 && !line.TrimStart().StartsWith(";"))
                {
                    // Sections are ignored, so a key that appears more than once anywhere in the
                    // file keeps its last value.
                    values[pair[0].Trim()] = pair[1].Trim();
                }
            }

            return values;
        }
    }
}
