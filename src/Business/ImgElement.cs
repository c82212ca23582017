/*
 * Pairs an element Id with its Src string; both start as null.
 */
namespace MPenChartEditor.Business
{
    public class ImgElement
    {
        public string Id { get; set; }
        public string Src { get; set; }
    }
}
