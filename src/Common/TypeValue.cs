/*
 * Holds lookup tables that convert between document type names, id strings, enum values and Korean
 * display labels. DocumentNameType and DocumentTypeName are inverses over the same two pairs, so a
 * type added to one must also be added to the other.
 */
using System.Collections.Generic;

namespace MPenChartEditor.Common
{
    public static class TypeValue
    {
        public static Dictionary<string, DocumentType> DocumentNameType = new Dictionary<string, DocumentType>
        {
            { "CHART_FORM", DocumentType.Chart },
            { "CONSENT_FORM", DocumentType.Consent }
        };

        public static Dictionary<DocumentType, string> DocumentTypeName = new Dictionary<DocumentType, string>
        {
            { DocumentType.Chart, "CHART_FORM" },
            { DocumentType.Consent, "CONSENT_FORM" }
        };

        public static Dictionary<DocumentType, string> DocumentTypeKoreanName =
            new Dictionary<DocumentType, string>
            {
                { DocumentType.Chart, "차트" },
                { DocumentType.Consent, "동의서" }
            };

        /// <summary>
        /// Keys are id strings such as btn-type-chart; an id that is not listed makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, FilterType> ElementIdFilterTypes = new Dictionary<string, FilterType>
        {
            { "btn-type-all", FilterType.ShowAll },
            { "btn-type-chart", FilterType.ShowChart },
            { "btn-type-consent", FilterType.ShowConsent },
            { "btn-type-image", FilterType.ShowImage }
        };

        /// <summary>
        /// Supplies the labels ModuleSettingWorkflow logs for its results; each result it logs by
        /// name (DidNotChangeSchema, FailChangeSchema, FailFillTable) has an entry here.
        /// </summary>
        public static Dictionary<ToolExecutionResultTypes, string> ToolExecutionResultNames =
            new Dictionary<ToolExecutionResultTypes, string>
            {
                { ToolExecutionResultTypes.None, "없음" },
                { ToolExecutionResultTypes.Success, "성공" },
                { ToolExecutionResultTypes.DidNotChangeSchema, "Schema 변경하지 않음" },
                { ToolExecutionResultTypes.DidNotFillTable, "Data 입력하지 않음" },
                { ToolExecutionResultTypes.FailChangeSchema, "Schema 변경 실패" },
                { ToolExecutionResultTypes.FailFillTable, "Data 입력 실패" }
            };
    }
}
