// Stand-in for Microsoft.Web.WebView2, whose runtime is Windows-only: the members MainForm calls.
// It loads no page; it keeps the host objects it was given, the messages posted to it and the
// address it was sent to, where a run or a test can read them.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        public ConcurrentDictionary<string, object> HostObjects { get; } = new ConcurrentDictionary<string, object>();

        public ConcurrentQueue<string> PostedMessages { get; } = new ConcurrentQueue<string>();

        public string Source { get; private set; } = "about:blank";

        public void AddHostObjectToScript(string name, object rawObject)
        {
            HostObjects[name] = rawObject;
        }

        public void PostWebMessageAsJson(string webMessageAsJson)
        {
            PostedMessages.Enqueue(webMessageAsJson);
        }

        public void Navigate(string uri)
        {
            Source = uri;
        }

        public void Reload()
        {
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async()
        {
            CoreWebView2 = CoreWebView2 ?? new CoreWebView2();
            return Task.CompletedTask;
        }
    }
}
