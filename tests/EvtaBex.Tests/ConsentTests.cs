/*
 * Checks first-run consent in two host runs on one data folder: the first accepts both consent
 * pages and ends on model selection, and the second shows that consent persisted and that back
 * closes an open alert without leaving the page.
 */
using Xunit;

namespace EvtaBex.Tests
{
    public class ConsentTests
    {
        [Fact]
        public void FirstRunAcceptsTermsAndPrivacyThenChoosesAModelAndIsNotAskedAgain()
        {
            using var host = new Host();
            // Each Run starts a new host process, so whatever the second run finds must have been
            // saved in host.Data by this one.
            var first = host.Run(Host.Consent);
            Assert.Contains("page: PrivacyPolicyPage", first);
            Assert.Contains("page: PrivacyNoticeAgreementPage", first);
            Assert.Contains("page: ModelSelectPage", Host.Last(first));

            // Back with the location alert open closes only the alert.
            var second = host.Run("wait 3", "location off", "wait 1", "back");
            Assert.DoesNotContain("PrivacyPolicyPage", second);
            Assert.Contains("page: ModelSelectPage", Host.Last(second));
            Assert.DoesNotContain("alert:", Host.Last(second));
            // No "finish:" line may appear anywhere, so back went to the alert and not to the
            // page.
            Assert.DoesNotContain("finish:", second);
        }
    }
}
