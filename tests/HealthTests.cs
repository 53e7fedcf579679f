/*
 * Checks HealthController on a started player through sent messages: damage is floored at 0 and
 * marks death, and regeneration is a percentage capped at 100. Dying shows an ad on some deaths
 * but not all, the ad manager answers its two messages, and a HUD message hides after a set time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HealthTests : SceneTest
{
    HealthController Health { get { return Get<HealthController>("Player"); } }

    [Fact]
    public void DamageStopsAtZeroAndRecordsDeath()
    {
        StartPlayer();
        Run("send Player TakeDamage 30");
        // From 100, 30 damage leaves 70, so a started player has full health of 100.
        Assert.Equal(70, Health.Health);
        Assert.False(Health.Dead);
        Run("send Player TakeDamage 100");
        Assert.Equal(0, Health.Health);
        Assert.True(Health.Dead);
    }

    [Fact]
    public void RegenIsCappedAtTheMaximum()
    {
        StartPlayer();
        Run("send Player TakeDamage 50");
        Health.RegenHealthPercent(30);
        // From 50, 30 percent adds 30, so the percentage is of the 100 maximum and not of the
        // current 50, which would give 65.
        Assert.Equal(80, Health.Health);
        Health.RegenHealthPercent(500);
        Assert.Equal(100, Health.Health);
    }

    [Fact]
    public void DieRecordsDeathAndSometimesShowsAnAd()
    {
        StartPlayer();
        string output = Output(Enumerable.Repeat("send Player Die", 40).ToArray());
        Assert.True(Health.Dead);
        Assert.Contains("Advertisement shown: default ad", output);
        // Forty deaths must show at least one ad and at most 39, so an ad is neither never nor
        // always shown.
        Assert.InRange(System.Text.RegularExpressions.Regex.Matches(output, "Advertisement shown").Count, 1, 39);
    }

    [Fact]
    public void AdManagerShowsAdsThroughTheAdService()
    {
        Start("Game");
        Assert.Contains("Advertisement shown: rewardedVideo", Output("send \"Ad Manager\" ShowRewardAd"));
        Assert.Contains("Advertisement shown: default ad", Output("send \"Ad Manager\" ShowAd"));
    }

    [Fact]
    public void HudMessageHidesAfterThreeSeconds()
    {
        StartPlayer();
        Run("send \"HUD Message\" ShowMessage Hello", "frames 100");
        Assert.True(Get<UILabel>("HUD Message").enabled);
        Assert.Equal("Hello", Get<UILabel>("HUD Message").text);
        // Still shown after 100 frames and hidden by 160, so the three seconds end between those
        // two frame counts.
        Run("frames 60");
        Assert.False(Get<UILabel>("HUD Message").enabled);
    }
}
