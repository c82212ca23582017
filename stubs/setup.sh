#!/usr/bin/env bash
# Sets up the stand-ins on this machine; running it again gives the same state.
#   - PostgreSQL, with a fresh database "mpenchart" holding the EMR's own tables (seed.sql);
#   - the EMR's install folder in the registry (Mono keeps HKLM under /etc/mono/registry),
#     where the program finds DBServer.ini;
#   - the program built, and its schema tool run;
#   - two sample forms, a chart and a consent, in the stand-in UBRS store and PenChartSampleDoc.
# With --keep-database it leaves PostgreSQL, the database and the build as they are.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(dirname "$here")
export PGPASSWORD=mpenchart
psql_app=(psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U mpenchart -d mpenchart)

if [ "${1:-}" != "--keep-database" ]; then
    pg_lsclusters -h | while read -r version cluster _ status _; do
        [ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
    done
    runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
SET client_min_messages = warning;
DROP DATABASE IF EXISTS mpenchart WITH (FORCE);
DROP ROLE IF EXISTS mpenchart;
CREATE ROLE mpenchart LOGIN PASSWORD 'mpenchart';
CREATE DATABASE mpenchart OWNER mpenchart;
SQL
    "${psql_app[@]}" -f "$here/seed.sql"
    dotnet build "$root/MPenChartEditor.csproj" -nologo -v q
fi

# The registry entry, the schema tool, and the sample forms' store paths encrypted as the program
# stores them.
mapfile -t encrypted < <(csharp -r:"$root/bin/Debug/net48/MPenChartEditor.exe" -e '
Microsoft.Win32.Registry.LocalMachine
    .CreateSubKey(Environment.Is64BitOperatingSystem
        ? MPenChartEditor.Common.Constants.LiveUpdate.Registry.LiveServiceX64YsrServer
        : MPenChartEditor.Common.Constants.LiveUpdate.Registry.LiveServiceX32YsrServer)
    .SetValue(MPenChartEditor.Common.Constants.LiveUpdate.Names.InstallPath, "'"$here"'");
new MPenChartEditor.Business.Workflow.ModuleSettingWorkflow().ExecuteTool();
foreach (var path in new[] { "SampleDoc/chart.pdf", "SampleDoc/chart.jpg", "SampleDoc/consent.pdf", "SampleDoc/consent.jpg" })
    print(MPenChartEditor.Util.CryptUtil.EncryptString(path));
')

"${psql_app[@]}" -v chart_pdf="${encrypted[0]}" -v chart_jpg="${encrypted[1]}" \
    -v consent_pdf="${encrypted[2]}" -v consent_jpg="${encrypted[3]}" <<'SQL'
DELETE FROM PenChartSampleDoc;
INSERT INTO PenChartSampleDoc (Name, Type, FilePath, ThumbnailPath, UserId) VALUES
    ('진료 차트', 'CHART_FORM', :'chart_pdf', :'chart_jpg', 'doctor1'),
    ('시술 동의서', 'CONSENT_FORM', :'consent_pdf', :'consent_jpg', 'doctor1');
SQL

# The UBRS server that FOPTION names (seed.sql), as stubs/UBRS/UBRSClient.cs keeps it.
store="${UBRS_STORE:-${TMPDIR:-/tmp}/ubrs-store}/127.0.0.1_5030/MPenChart/SampleDoc"
mkdir -p "$store"
cp "$here"/samples/* "$store/"
