/*
 * Wraps a message as a string key and an untyped object value.
 */
using Newtonsoft.Json;

namespace MPenChartEditor.Business
{
    public class WebMessage
    {
        public string key { get; set; }
        public object value { get; set; }
    }
}
