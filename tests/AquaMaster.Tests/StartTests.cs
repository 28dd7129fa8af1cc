using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Terms on first start, the main shell, and a restart (issues 7 and 17).</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTermsAndARestartGoesStraightToTheShell()
        {
            using (var host = new Host())
            {
                var first = host.Run("AgreedCommand");
                Assert.StartsWith("=== TermsAndConditionsPage", first.Substring(first.IndexOf("===")));
                Assert.Contains("I agree", first);
                Assert.StartsWith("=== ShellPage", Host.LastScreen(first));

                var second = host.Run();
                Assert.DoesNotContain("TermsAndConditionsPage", second);
                Assert.StartsWith("=== ShellPage", Host.LastScreen(second));
            }
        }
    }
}
