/*
 * Holds a sample document's id, name and thumbnail, using lower-case property names.
 */
using MPenChartEditor.Model.Business;

namespace MPenChartEditor.Business
{
    public class SampleDoc
    {
        public int id { get; set; }

        public string name { get; set; }

        public string thumbnail { get; set; }
    }
}
