/*
 * Checks that the script helper returns a known version's own script texts, a single one naming
 * the multipayment reconciliation column, and nothing for an unknown version.
 */
using System.Linq;
using DBScript;
using Xunit;

namespace SelviNix.Tests
{
    public class DBScriptTests
    {
        [Fact]
        public void GetScriptGivesTheScriptsOfAVersionAndNoneForAnUnknownVersion()
        {
            var helper = new DBScriptHelper();

            var scripts = helper.GetScript("1.2.1.2");
            Assert.Equal(new DBVersion1212().scriptList().Select(s => s.Item3), scripts.Select(s => s.Item3));
            Assert.Contains("IsReconciliationFromMultipayment", scripts.Single().Item3);

            Assert.Empty(helper.GetScript("9.9.9.9"));
        }
    }
}
