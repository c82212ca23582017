using System.Collections.Generic;

namespace MPenChartEditor.Business
{
    /// <summary>
    /// Result of an image save run. The ID list starts empty rather than null.
    /// </summary>
    public class ImageWorkerSenderModel
    {
        /// <summary>
        /// 저장에 성공한 이미지 개수
        /// </summary>
        public int SaveSuccessCount { get; set; }
        /// <summary>
        /// 10MB 이상의 이미지에 대한 ID 리스트
        /// </summary>
        public List<string> Over10MBImageList { get; set; } = new List<string>();
    }
}
