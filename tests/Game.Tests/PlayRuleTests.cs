using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayRuleTests : RuleTests
{
    [Fact]
    public void AnAiWithGroundOnOneSideTurnsTowardIt()
    {
        // Ground ahead of an AI facing +z and on its left (-x), none on its right.
        var ground = Make<BoxCollider>();
        ground.gameObject.layer = LayerMask.NameToLayer("FieldCollider");
        ground.center = new Vector3(-1.5f, -0.5f, 3.5f);
        ground.size = new Vector3(5f, 1f, 5f);
        var input = Make<AIInputWrapper>();
        input.Direction = Vector3.forward;
        var ai = new AIControllerRandomWalk();
        ai.Init(input, null, LayerMask.GetMask("FieldCollider"));
        ai.Update();
        Assert.True(input.Direction.x < 0f, "turns left, toward the ground");
    }

    [Fact]
    public void AStarUnderAMovedPanelFliesToItsWorldGoal()
    {
        var panel = Make<Image>().transform;
        panel.position = new Vector3(100f, 50f, 0f);
        var star = Make<StarAnimation>();
        star.transform.SetParent(panel, false);
        var end = Vector3.zero;
        star.OnComplete += () => end = star.transform.position;
        star.Play(new Vector3(10f, 10f, 0f), new Vector3(300f, 400f, 0f));
        Engine.Run(1f);
        Assert.Equal(300f, end.x, 0.01f);
        Assert.Equal(400f, end.y, 0.01f);
    }

    [Fact]
    public void ResetStopsAPartStillBreakingFromTheLastRound()
    {
        // Inactive, so its Start never subscribes to the states; Instance still finds it.
        Make<FieldManager>().gameObject.SetActive(false);
        var field = Make<Field>();
        for (int i = 0; i < 3; i++)
        {
            SceneBuilder.Add<MeshRenderer>(SceneBuilder.Obj("Part" + i, field.transform), "m_Materials", new[] { new Material(Color.white), new Material(Color.white) });
        }
        Engine.Set(field, "BreakablePartParent", field.transform);
        field.Init();
        field.Reset();
        // Two breakable parts in 60 s: the first starts breaking at 30 s, flashes for 2.4 s, then sinks.
        Engine.Set(field, "timer", 30f);
        field.UpdateStatusForBreak();
        Engine.Run(3f);
        field.Reset();
        Engine.Run(1f);
        foreach (var part in field.GetComponentsInChildren<MeshRenderer>())
        {
            Assert.Equal(0f, part.transform.localPosition.y);
            Assert.All(part.materials, m => Assert.Equal(Color.white, m.color));
        }
    }
}
