/*
 * Holds the program's shared fixed values as static readonly fields, grouped in nested static
 * classes. The groups cover file locations, message text, numeric codes and limits, configuration
 * and header key names, update registry paths and a file dialog filter. No logic runs here except
 * the field initializers. Each nested class evaluates its initializers once, when it is first
 * touched, so values taken from settings or the startup folder stay fixed for the life of the
 * process.
 */
using MPenChartEditor.Properties;
using System.Windows.Forms;

namespace MPenChartEditor.Common
{
    public static class Constants
    {
        /// <summary>
        /// Paths built on Application.StartupPath are absolute and made by plain string
        /// concatenation with backslash separators, so they assume a Windows file system. ExeFolder
        /// and YsrCryptoFile are bare names with no folder, left for callers to combine.
        /// </summary>
        public static class Uris
        {
            public static readonly string ExeFolder = "Exe";
            public static readonly string YsrCryptoFile = "YSRCrypto.dll";
            public static readonly string FilesPath = Application.StartupPath + @"\Files";
            /// <summary>
            /// FilesTmpPath is a child of FilesPath: a start folder of C:\App gives C:\App\Files
            /// and C:\App\Files\tmp.
            /// </summary>
            public static readonly string FilesTmpPath = Application.StartupPath + @"\Files\tmp";
            public static readonly string WebView2Installer = Application.StartupPath + @"\MicrosoftEdgeWebview2Setup.exe";
            public static readonly string MPenChartListHtml = Application.StartupPath + @"\View\Htmls\MPenChartList.html";
            public static readonly string MPenChartImageHtml = Application.StartupPath + @"\View\Htmls\MPenChartImage.html";
            /// <summary>
            /// Chosen once, at type initialization. When Settings.Default.TestMode is true the
            /// configured TestURL is used, otherwise the fixed address. Toggling the setting later
            /// does not change this field.
            /// </summary>
            public static readonly string MPenChart = Settings.Default.TestMode ? Settings.Default.TestURL : "https://www.mobile-chart.example/clinic/";
        }

        /// <summary>
        /// Korean message texts. Entries containing \r\n or \n break across lines when displayed.
        /// </summary>
        public static class Messages
        {
            public static readonly string DbServerIniFileNotFound = "의사랑 데이터베이스 연결 설정 정보(DBServer.ini)를 조회할 수 없습니다.";
            public static readonly string FailToFindYsrInstallPath = "의사랑2000 설치 경로를 찾을 수 없습니다";
            public static readonly string InvalidConnectionString = "DB연결 문자열을 만들지 못했습니다";
            public static readonly string MustBeEnumType = "인자값 T는 반드시 Enum type 이어야 합니다.";
            public static readonly string NotFound = "Not found";
            public static readonly string UpdateDbError = "변경사항 DB 적용 중 오류 발생";
            public static readonly string NoPatientInfo = "환자정보를 찾을 수 없습니다.";
            public static readonly string SaveCompleted = "저장되었습니다.";
            public static readonly string SaveFail = "저장에 실패하여 기존 문서를 불러옵니다.";
            public static readonly string DocumentChanged = "새로운 버전이 확인되어\r\n기존파일을 삭제하고\r\n새로운 버전을 다운로드합니다.";
            public static readonly string DeleteCompleted = "삭제되었습니다.";
            public static readonly string DivideCompleted = "분철이 완료되었습니다.";
            public static readonly string DivideFail = "분철에 실패하였습니다.";
            public static readonly string CantOpenSubKeyInRegistry = "레지스트리 정보에 접근할 수 없습니다.";
            public static readonly string LoadingSampleDoc = "문서를 불러오는 중입니다.\n\n잠시만 기다려주세요.";
            public static readonly string NoSelectedSampleDoc = "생성할 문서를 선택해 주세요.";
            public static readonly string DeleteDocument = "문서를 삭제하시겠습니까?";
            public static readonly string UbrsError = "UBRS 서버 오류가 발생하였습니다. UBRS 설정을 확인해 주세요.";
            public static readonly string CheckPenChartServer = "의사랑 모바일 서버가 실행되지 않았습니다.\r\n의사랑 모바일 서버를 실행해주세요.";
            public static readonly string DeleteImage = "이미지를 삭제하시겠습니까?\r\n(삭제한 이미지는 복구하실 수 없습니다.)";
            public static readonly string ErrorDeleteImage = "이미지 삭제에 실패하였습니다.";
            public static readonly string CantFindServer = "페이지를 로드하는데 실패하였습니다.";
            public static readonly string FailChangeSchema = "의사랑 모바일 서버 관련 테이블을 변경 하는 중에 오류가 발생하였습니다. 의사랑 프로그램을 모두 종료하신 후 툴을 재 실행하여 주시기 바랍니다.";
            public static readonly string FailFillTable = "의사랑 모바일 서버 관련 데이터를 입력 하는 중에 오류가 발생하였습니다. (주)유비케어나 담당 영업사원에게 연락바랍니다.";
            public static readonly string LimitSelectedFileCount = "최대 10개의 파일만 등록할 수 있습니다.";
            /// <summary>
            /// Composite format string with one placeholder: string.Format(SaveImageCompleted, 3)
            /// puts 3 in front of the rest of the sentence.
            /// </summary>
            public static readonly string SaveImageCompleted = "{0}개의 이미지가 저장되었습니다.";
            /// <summary>
            /// The {0} placeholder follows a line break, so whatever is formatted in appears on its
            /// own line below the sentence.
            /// </summary>
            public static readonly string Over10MBImage = "10MB 이상의 이미지는 등록할 수 없습니다.\r\n{0}";
        }

        /// <summary>
        /// Being static readonly rather than const, these ints cannot appear in switch case labels
        /// or attribute arguments.
        /// </summary>
        public static class Numbers
        {
            /// <summary>
            /// IntendedQueryError and UBRSSuccessCode both equal 0, so a bare comparison against 0
            /// cannot tell those cases apart. QueryError is -1.
            /// </summary>
            public static readonly int IntendedQueryError = 0;
            public static readonly int QueryError = -1;
            public static readonly int TableLocked = 50001;
            public static readonly int MaxImageWidthOrHeight = 3000;
            public static readonly int UBRSSuccessCode = 0;
            public static readonly int ThumbMaxSize = 400;
            public static readonly int ThumbDpi = 96;
        }

        public static class Literals
        {
            /// <summary>
            /// NullString is the four-letter text NULL, not a null reference, so a null string
            /// never compares equal to it.
            /// </summary>
            public static readonly string NullString = "NULL";
            /// <summary>
            /// Key names kept verbatim. Changing their spelling changes what lookups with them
            /// find.
            /// </summary>
            public static readonly string DbmsKind = "DBMSKind";
            public static readonly string CommLinks = "CommLinks";
            public static readonly string EngineName = "EngineName";
            public static readonly string HostName = "HostName";
            public static readonly string PgHostIpAddress = "PGHostIpAddress";
            public static readonly string PgHostName = "PGHostName";
            public static readonly string PgPort = "PGPort";
            public static readonly string Confirm = "확인";
            public static readonly string PenChartImage = "진료이미지";
            public static readonly string NewDocument = "새 문서";
            public static readonly string CreateDocument = "문서 생성";
        }

        public static class PenChart
        {
            public static readonly string SampleDoc = "SampleDoc";
            public static readonly string Document = "Document";
            public static readonly string Image = "Image";
            public static readonly string Attachment = "Attachment";
            public static readonly string UBRS = "UBRS";
            public static readonly string UBRSServiceCode = "MPenChart";
            public static readonly string ChartForm = "CHART_FORM";
            public static readonly string ConsentForm = "CONSENT_FORM";
            /// <summary>
            /// Thumb and Default end with an underscore: concatenated with a file name such as
            /// a.png, they give thumb_a.png and default_a.png.
            /// </summary>
            public static readonly string Thumb = "thumb_";
            public static readonly string Default = "default_";
        }

        public static class FOptionKeys
        {
            public static readonly string Finale = "FINALE";
            public static readonly string UBRSServerIP = "UBRSServerIP";
            public static readonly string UBRSServerPort = "UBRSServerPort";
            public static readonly string UBRSUbDocDir = "UBRSubdocDirectory";
            public static readonly string MPenChartIP = "MPenChartIP";
            public static readonly string MPenChartPort = "MPenChartPort";
            public static readonly string MPenChartIsActivated = "MPenChartIsActivated";
        }

        public static class LiveUpdate
        {
            public static readonly string ZipTempFolder = "zipTemp";
            /// <summary>
            /// Kept as text so it can be joined into the Registry paths below.
            /// </summary>
            public static readonly string LiveServiceItemCode = "10";

            public static class Names
            {
                public static readonly string Custom = "Custom";
                public static readonly string Version = "Version";
                public static readonly string BuildDateTime = "BuildDateTime";
                public static readonly string Configuration = "Configuration";
                public static readonly string InstallPath = "InstallPath";
            }

            public static class AssemblyNames
            {
                /// <summary>
                /// Updater is ProgramName plus the .Updater suffix.
                /// </summary>
                public static readonly string ProgramName = "MPenChartEditor";
                public static readonly string Updater = "MPenChartEditor.Updater";
            }

            public static class Registry
            {
                /// <summary>
                /// X64 paths go through Wow6432Node, where 64-bit Windows keeps 32-bit application
                /// keys. X32 paths omit that node.
                /// </summary>
                public static readonly string LiveServiceX64 = @"SOFTWARE\Wow6432Node\NorlaDor\LiveService\";
                public static readonly string LiveServiceX32 = @"SOFTWARE\NorlaDor\LiveService\";
                /// <summary>
                /// Concatenated at type initialization into ...\LiveService\Update\10\, keeping the
                /// trailing backslash. Reading LiveServiceItemCode here first initializes the
                /// enclosing LiveUpdate class.
                /// </summary>
                public static readonly string LiveServiceX64YsrServer = @"SOFTWARE\Wow6432Node\NorlaDor\LiveService\Update\" + LiveServiceItemCode + @"\";
                public static readonly string LiveServiceX32YsrServer = @"SOFTWARE\NorlaDor\LiveService\Update\" + LiveServiceItemCode + @"\";
            }
        }

        public static class FileFilter
        {
            /// <summary>
            /// Uses the WinForms dialog filter form description|patterns, with a single pair and
            /// semicolons separating the five extensions.
            /// </summary>
            public static readonly string Image = "Images Files(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg;*.jpeg;*.gif;*.bmp;*.png";
        }

        /// <summary>
        /// Field names and values differ, e.g. HospitalId holds hospitalCode and UserId holds uId,
        /// so search by value when tracing uses. LowerCaseAuthorization is the only all-lower-case
        /// header name.
        /// </summary>
        public static class CustomNames
        {
            public static readonly string Token = "Token";
            public static readonly string LowerCaseAuthorization = "authorization";
            public static readonly string HospitalId = "hospitalCode";
            public static readonly string UserId = "uId";
            public static readonly string DeviceId = "device_id";
        }
    }
}
