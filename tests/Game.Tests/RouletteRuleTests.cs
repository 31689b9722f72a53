/*
 * Checks that RouletteUI picks reward slices in proportion to their probability. It builds the
 * roulette and one part prefab by hand, and gives each slice a reward action that counts its hits.
 * It then clicks spin 200 times, lets frames run, and compares each slice's count with an expected
 * share.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneBuilder;

public class RouletteRuleTests : RuleTests
{
    [Theory]
    [InlineData("0 1 0", "0 1 0")]
    [InlineData("0.5 0 0.5", "0.5 0 0.5")]
    [InlineData("0.2 0.3", "0.7 0.3")]
    public void SlicesAreChosenByTheirProbability(string probabilities, string shares)
    {
        var roulette = Make<RouletteUI>();
        var part = Engine.Prefab("Part");
        Add<RoulettePart>(part, "Base", Add<Image>(Obj("Base", part.transform)), "message", Text("M", part.transform),
            "icon", Add<Image>(Obj("Icon", part.transform)), "subText", Text("S", part.transform));
        var p = probabilities.Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        var hits = new int[p.Length];
        var rewards = p.Select((x, i) => new RouletteUI.RewardData { probability = x, PartBasePrefab = part.GetComponent<RoulettePart>(), action = new UnityEngine.Events.UnityEvent() }).ToArray();
        for (int i = 0; i < rewards.Length; i++)
        {
            // A copy per iteration, because otherwise every lambda would share i and read
            // rewards.Length after the loop.
            int slice = i;
            rewards[i].action.AddListener(() => hits[slice]++);
        }
        var t = roulette.transform;
        var spin = Button("Spin", t);
        Set(roulette, "rewards", rewards, "StartSpinButton", spin, "ReSpinButton", Button("Re", t), "EndButton", Button("End", t),
            "rouletteRotaterBase", Obj("Rotater", t).transform, "roulettePartitionPrefab", Add<Image>(Engine.Prefab("Partition")),
            "RewardViewBase", Obj("View", t).transform, "RewardViewIcon", Add<Image>(Obj("ViewIcon", t)), "RewardViewName", Text("ViewName", t),
            "textStartSpinButton", Text("T1", t), "textReSpinButton", Text("T2", t), "textNoThanksButton", Text("T3", t));
        Engine.Step();
        roulette.gameObject.SetActive(true);
        const int spins = 200;
        for (int i = 0; i < spins; i++)
        {
            // All the clicks land in one frame, and the sum check below needs each of them to pay
            // out exactly one reward.
            spin.onClick.Invoke();
        }
        Engine.Run(9f);
        var expected = shares.Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.Equal(spins, hits.Sum());
        for (int i = 0; i < hits.Length; i++)
        {
            // The band is ±0.1 of the share, so a share of 0.5 allows 80 to 120 of the 200 hits.
            // In the "0.2 0.3" case the first slice is expected to take 0.7.
            Assert.InRange(hits[i], (expected[i] - 0.1f) * spins, (expected[i] + 0.1f) * spins);
        }
    }
}
