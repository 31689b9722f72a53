/*
 * Drives StateManager through sequences of ShiftTo calls and checks the state it ends in: shifts
 * with no registered route leave the state unchanged. Also checks that the old state's OnEnd runs,
 * while it is still current, before the new state's OnStart.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Xunit;

public class StateRuleTests : RuleTests
{
    static StateManager.State Named(string field)
    {
        // Reads the public static field of that name, so each path word must spell one of
        // StateManager's state fields exactly.
        return (StateManager.State)typeof(StateManager).GetField(field).GetValue(null);
    }

    [Theory]
    [InlineData("Title Matching CountDown Game Success Result Back Title", "Title")]
    [InlineData("Title Matching CountDown Game LosePlayer Result", "Result")]
    [InlineData("Title SkinUI Title SettingUI", "SettingUI")]
    [InlineData("Title Game", "Title")]
    [InlineData("Title Matching CountDown Game Result", "Game")]
    [InlineData("Matching", "Init")]
    public void OnlyRegisteredShiftsMove(string path, string end)
    {
        var manager = Make<StateManager>();
        foreach (var step in path.Split(' '))
        {
            manager.ShiftTo(Named(step));
        }
        Assert.True(manager.NowStateIs(Named(end)));
        // Also checks that NowStateIs does not report SkinUI alongside the end state.
        Assert.False(end != "SkinUI" && manager.NowStateIs(StateManager.SkinUI));
    }

    [Fact]
    public void OldStateEndsBeforeTheNewOneStarts()
    {
        var manager = Make<StateManager>();
        manager.ShiftTo(StateManager.Title);
        var log = new List<string>();
        // The states are static, so these using blocks drop the subscriptions before later tests
        // shift states.
        using (StateManager.Title.OnEnd.Subscribe(_ => log.Add("end " + manager.NowStateIs(StateManager.Title))))
        using (StateManager.Matching.OnStart.Subscribe(_ => log.Add("start " + manager.NowStateIs(StateManager.Matching))))
        {
            manager.ShiftTo(StateManager.Matching);
        }
        Assert.Equal(new[] { "end True", "start True" }, log);
    }
}
