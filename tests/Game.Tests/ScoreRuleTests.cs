/*
 * Pins down ScoreManager's exp, rank, multiplier bonus and deletion rules, and ResultUI's order
 * text. Tests that read the "DefaultKVS" store empty it first, because every test in the process
 * shares one data folder.
 */
using System;
using System.Reflection;
using HyperCasual.Storages;
using UnityEngine;
using Xunit;

public class ScoreRuleTests : RuleTests
{
    /// <summary>A second store object on the same file, as the next launch would open it.</summary>
    internal static KeyValueStore Reopen(string name)
    {
        // Calls the non-public constructor by reflection, which gives a store object apart from
        // the one that Get returns.
        return (KeyValueStore)Activator.CreateInstance(typeof(KeyValueStore), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { name }, null);
    }

    [Theory]
    [InlineData(0, 1, 110)]
    [InlineData(2, 2, 80)]
    [InlineData(0, 3, 40)]
    [InlineData(1, 8, 23)]
    [InlineData(0, 9, 11)]
    public void ExpIsTenPlusTenPerKillPlusThePlacesShare(int kills, int order, int exp)
    {
        // From the data, the place's share is 100 for 1st, 50 for 2nd, 30 for 3rd, 3 for 8th and 1
        // for 9th. For example, 2 kills at 2nd gives 10 + 20 + 50 = 80.
        Assert.Equal(exp, ScoreManager.CalcExp(kills, order));
    }

    [Theory]
    [InlineData(9, 0)]
    [InlineData(10, 1)]
    [InlineData(139, 2)]
    [InlineData(140, 3)]
    [InlineData(27380, 21)]
    [InlineData(999999, 21)]
    public void RankIsTheNumberOfRunningExpSumsReached(int exp, int rank)
    {
        KeyValueStore.Get("DefaultKVS").RemoveAll();
        KeyValueStore.Get("DefaultKVS").Set("Exp", exp);
        var score = Make<ScoreManager>();
        // Per the data, 10 exp reaches the first running sum and 140 reaches the third, and rank
        // stays at 21 however large the exp.
        score.AddExtExp(2f);
        Assert.Equal(rank, score.Rank);
    }

    [Theory]
    [InlineData(1.5f, 0)]
    [InlineData(2f, 80)]
    [InlineData(2.5f, 120)]
    public void BonusExpIsThePartOfTheMultiplierAboveOne(float mul, int bonus)
    {
        KeyValueStore.Get("DefaultKVS").RemoveAll();
        var score = Make<ScoreManager>();
        Engine.Set(score, "currentExp", 80);
        // With 80 exp this round, ×2 gives 80 and ×2.5 gives 120, but ×1.5 gives nothing. Exp
        // equals the bonus because the store started empty.
        Assert.Equal(bonus, score.AddExtExp(mul));
        Assert.Equal(bonus, score.Exp);
    }

    [Fact]
    public void BonusExpAfterAWinCountsNoFurtherFirstPlace()
    {
        KeyValueStore.Get("DefaultKVS").RemoveAll();
        var score = Make<ScoreManager>();
        Engine.Set(score, "currentExp", 110);
        Engine.Set(score, "playerOrder", 1);
        score.AddExtExp(2f);
        // Order 1 is a win, yet the bonus call must leave TopCount at 0.
        Assert.Equal(0, score.TopCount);
    }

    [Theory]
    [InlineData(1, "1st")]
    [InlineData(2, "2nd")]
    [InlineData(3, "3rd")]
    [InlineData(4, "4th")]
    [InlineData(12, "12th")]
    public void FinishingOrderText(int order, string text)
    {
        Assert.Equal(text, ResultUI.NumToOrderText(order));
    }

    [Fact]
    public void DeleteDataClearsTheSavedScores()
    {
        KeyValueStore.Get("DefaultKVS").Set("Exp", 500);
        Make<ScoreManager>().DeleteData();
        Assert.False(Reopen("DefaultKVS").HasKey("Exp"));
        Assert.Equal(0, Make<ScoreManager>().Exp);
    }
}
