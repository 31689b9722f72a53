/*
 * Checks the ad rules of AdManager and AdController and the consent flow, all run against the
 * simulated engine. Condition trees are built from counting stubs, and refusals are read back
 * through the error callbacks of the show calls. The consent tests pass a locale to the Consent
 * helper, and the dialog is shown or skipped by region. Engine.Run advances simulated time so that
 * loading and consent steps can finish between checks.
 */
using System;
using System.IO;
using HyperCasual.Analytics;
using System.Linq;
using HyperCasual.Ads;
using HyperCasual.Conditions;
using HyperCasual.Consent;
using UnityEngine;
using Xunit;

public class AdRuleTests : RuleTests
{
    /// <summary>
    /// A condition whose answer is fixed at construction; Asked counts the calls to IsSatisfied, so
    /// a test can tell whether it was evaluated at all.
    /// </summary>
    class Fixed : Condition
    {
        public int Asked;
        readonly bool value;
        public Fixed(bool value) { this.value = value; }
        public override bool IsSatisfied() { Asked++; return value; }
    }

    /// <summary>
    /// Turns a space-separated list into children: "true" and "false" become Fixed conditions and
    /// "null" a null entry; an empty string gives an empty array, because RemoveEmptyEntries drops
    /// the blanks.
    /// </summary>
    static Condition[] Children(string list)
    {
        return list.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c => c == "null" ? null : new Fixed(c == "true")).ToArray();
    }

    /// <summary>
    /// The rows pin the edge cases: with no children All is true and Any false, and a null child
    /// fails neither, e.g. "null" gives true for All and false for Any, while "false null" gives
    /// false for both.
    /// </summary>
    [Theory]
    [InlineData("", true, false)]
    [InlineData("true true", true, true)]
    [InlineData("true false", false, true)]
    [InlineData("false false", false, false)]
    [InlineData("null", true, false)]
    [InlineData("false null", false, false)]
    public void AllNeedsEveryChildAndAnyOne(string children, bool all, bool any)
    {
        Assert.Equal(all, new AllCondition(Children(children)).IsSatisfied());
        Assert.Equal(any, new AnyCondition(Children(children)).IsSatisfied());
    }

    /// <summary>
    /// Shows one ad kind with no success callback and returns the error it reported during the
    /// call, or null; an error delivered later is not seen, because the value is returned at once.
    /// </summary>
    static AdManager.Error? Refusal(AdManager ads, string kind)
    {
        AdManager.Error? error = null;
        if (kind == "banner") ads.ShowBanner(null, e => error = e);
        if (kind == "interstitial") ads.ShowInterstitial(null, e => error = e);
        if (kind == "reward") ads.ShowRewardBasedVideo(null, e => error = e);
        return error;
    }

    [Theory]
    [InlineData("banner")]
    [InlineData("interstitial")]
    [InlineData("reward")]
    public void UnavailableAdsAreRefusedFirst(string kind)
    {
        var ads = ScriptableObject.CreateInstance<AdManager>();
        // With isAvailable forced false and nothing else set up, the expected error is
        // NotAvailable rather than a consent or init error, so availability is checked first.
        Engine.Set(ads, "isAvailable", false);
        Assert.Equal(AdManager.Error.NotAvailable, Refusal(ads, kind));
    }

    [Fact]
    public void BannerHidesAndDestroysBeforeItIsMade()
    {
        // Hiding and destroying a banner on a fresh manager must not throw, and must leave no
        // banner shown.
        var ads = ScriptableObject.CreateInstance<AdManager>();
        ads.HideBanner();
        ads.DestroyBanner();
        Assert.False(ads.IsBannerShown);
    }

    [Fact]
    public void UndecidedConsentRefusesAndAsksForIt()
    {
        // A locale in the sensitive region leaves consent undecided, so an interstitial is refused
        // with NotDecidedConsent, and exactly one dialog with an active accept button is up.
        var consent = Consent("de_DE");
        Assert.False(consent.IsDecided);
        Assert.Equal(AdManager.Error.NotDecidedConsent, Refusal(ScriptableObject.CreateInstance<AdManager>(), "interstitial"));
        Assert.Single(Engine.FindAll<ConsentDialog>(), d => d.AcceptButton.isActiveAndEnabled);
    }

    /// <summary>
    /// Captures the console output around one SendEvent and reports whether the event name was
    /// printed; the previous writer is put back before the check.
    /// </summary>
    static bool AnalyticsSends()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        AnalyticsManager.Instance.SendEvent(new EventKey("rule_event"));
        Console.SetOut(console);
        return output.ToString().Contains("rule_event");
    }

    [Fact]
    public void ConsentOutsideTheSensitiveRegionNeedsNoDialog()
    {
        var consent = Consent("en_US");
        Assert.True(consent.IsDecided);
        Assert.Empty(Engine.FindAll<ConsentDialog>());
        Assert.True(AnalyticsSends());
    }

    [Fact]
    public void ConsentInTheSensitiveRegionWaitsForAccept()
    {
        var consent = Consent("de_DE");
        // A simulated second passes without consent being decided on its own; only invoking the
        // accept button's onClick decides it and removes the dialog.
        Engine.Run(1f);
        Assert.False(consent.IsDecided);
        Engine.FindAll<ConsentDialog>().Single().AcceptButton.onClick.Invoke();
        Engine.Run(1f);
        Assert.True(consent.IsDecided);
        Assert.Empty(Engine.FindAll<ConsentDialog>());
        Assert.True(AnalyticsSends());
    }

    [Fact]
    public void AdsNotLoadedYetAreRefusedThenShown()
    {
        Consent("en_US");
        var ads = ScriptableObject.CreateInstance<AdManager>();
        // Android ad unit ids are set before InitAdUnits. Right after init the interstitial and
        // the rewarded video are still loading, and half a simulated second later the interstitial
        // can be shown.
        SceneBuilder.New(ads, "adIdsForAndroid", "BannerId", "b2", "InterstitialId", "i2", "RewardedVideoId", "r2");
        ads.InitAdUnits();
        Assert.Equal(AdManager.Error.NotLoadedYet, Refusal(ads, "interstitial"));
        Assert.Equal(AdManager.Error.NotLoadedYet, Refusal(ads, "reward"));
        Engine.Run(0.5f);
        bool shown = false;
        // The error callback fails the test, so a refusal here reports its Error name.
        ads.ShowInterstitial(() => shown = true, e => Assert.Fail(e.ToString()));
        Engine.Run(0.5f);
        Assert.True(shown);
    }

    [Fact]
    public void ConditionsDecideWhetherAKeyedAdShows()
    {
        Consent("en_US");
        var ads = ScriptableObject.CreateInstance<AdManager>();
        // Only key "k" has a condition, and it answers false; a key with no condition gets past
        // this check and is refused with NotInitedYet, as no ad units were set up here.
        ads.SetConditionToShow("k", new AnyCondition(new Fixed(false)));
        AdManager.Error? error = null;
        ads.ShowInterstitialWithKey("k", null, e => error = e);
        Assert.Equal(AdManager.Error.SkippedByConditionToShow, error);
        ads.ShowInterstitialWithKey("other", null, e => error = e);
        Assert.Equal(AdManager.Error.NotInitedYet, error);
    }

    [Fact]
    public void RouletteCancelShowsAnInterstitialUntilARewardWasSeen()
    {
        Consent("en_US");
        var condition = new Fixed(false);
        // The condition is registered on the shared AdManager.Instance; on the first cancel it is
        // asked once and the done callback still runs once.
        AdManager.Instance.SetConditionToShow("ad_of_cancel_reward_roulette", condition);
        var controller = Make<AdController>();
        int done = 0;
        controller.ShowInterstisialWhenCancelRewardInRoulette(() => done++);
        Assert.Equal((1, 1), (condition.Asked, done));

        Engine.Run(1f);
        bool rewarded = false;
        // Once a rewarded video has been seen, a cancel no longer asks the condition (Asked stays
        // 1) but still calls done.
        controller.ShowRewardBeforeSpineRoulette(() => rewarded = true, () => Assert.Fail("no reward"));
        Engine.Run(1f);
        Assert.True(rewarded);
        controller.ShowInterstisialWhenCancelRewardInRoulette(() => done++);
        Assert.Equal((1, 2), (condition.Asked, done));
    }
}
