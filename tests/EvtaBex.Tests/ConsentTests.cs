using System.Linq;
using Xunit;

namespace EvtaBex.Tests
{
    public class ConsentTests
    {
        private static readonly string[] UnlockByFiveTaps = Enumerable.Repeat("tap Please check the full text", 5).Append("tap Ok").ToArray();

        [Fact]
        public void FirstRunAcceptsTermsAndPrivacyThenChoosesAModelAndIsNotAskedAgain()
        {
            using var host = new Host();
            var first = host.Run(new[] { "wait 3" }
                .Concat(UnlockByFiveTaps).Append("tap Agree to all and continue").Append("wait 1")
                .Concat(UnlockByFiveTaps).Append("tap I agree that dordario may provide functions for information collection")
                .Append("tap Ok").Append("wait 1").ToArray());
            Assert.Contains("page: PrivacyPolicyPage", first);
            Assert.Contains("page: PrivacyNoticeAgreementPage", first);
            Assert.Contains("page: ModelSelectPage", Host.Last(first));

            var second = host.Run("wait 3");
            Assert.DoesNotContain("PrivacyPolicyPage", second);
            Assert.Contains("page: ModelSelectPage", Host.Last(second));
        }
    }
}
