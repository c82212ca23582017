using System.Linq;
using MPenChartEditor.Business.Bridge;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPenChartEditor.Tests
{
    [Collection(StandInCollection.Name)]
    public class PenChartBridgeTests
    {
        private const string EditorPage = "webViewPenChart";

        [Fact]
        public void GetMacros_GivesTheSharedAndTheUsersOwnCodes_NotAnotherUsers()
        {
            using (var mainForm = Ui.OpenMainForm())
            {
                var macros = JArray.Parse(Ui.Bridge<PenChartBridge>(mainForm, EditorPage).getMacros());

                Assert.Equal(new[] { "CG", "FV", "HA" }, macros.Select(m => (string)m["사용자코드"]).OrderBy(c => c));
                Assert.Contains(macros, m => (string)m["plain_text"] == "기침이 심함");
            }
        }
    }
}
