namespace MPenChartEditor.Business
{
    /// <summary>
    /// 문서를 불러오는 목록에 대한 DTO 클래스
    /// </summary>
    public class DocumentList
    {
        public int Id { get; set; } // 문서 ID

        /// <summary>
        /// The display name of the document, paired with the numeric Id above.
        /// </summary>
        public string Name { get; set; } // 문서 이름
        
        /// <summary>
        /// 문서 버전 Sample : 1, 2, 3 ...
        /// </summary>
        public int Version { get; set; }
        
        /// <summary>
        /// Created and updated times are held as strings, and nothing here parses or checks their
        /// format.
        /// </summary>
        public string CreatedAt { get; set; }
        
        public string UpdatedAt { get; set; }
        
        // 작성자 정보(Sample : 계정 이름 등)
        public string DoctorInfo { get; set; }

        /// <summary>
        /// CHART_FORM, CONSENT_FORM
        /// </summary>
        public string Type { get; set; }

        public string UBRSPath { get; set; }
    }
}
