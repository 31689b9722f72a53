/*
 * Builds every non-UI object of the game in one fixed order and publishes a few of them through
 * static fields for other code. Build makes the managers first. It then makes the pooled prefabs
 * (ball, two effects, wheel trail), the player and the enemy prefab through the shared Character
 * setup, three stage fields, a death trigger, the title objects, the camera and the lighting.
 * Later steps are handed objects made earlier (the SnowBall component, the player, the trail and
 * water materials, the Skins array), so the order of the steps matters. Skins makes its models
 * lazily, once, and Build reads it for SkinManager. The simulate flag only swaps the component
 * given to the player as input.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneBuilder;

/// <summary>The scene's non-UI objects, built in code with their serialized fields set as the editor's scene data would.</summary>
public static class SceneWorld
{
    /// <summary>
    /// Null until Build has run; it is assigned only after the player's components and children
    /// exist.
    /// </summary>
    public static BallHolderController Player;
    public static Camera MainCamera;
    public static GameObject TitleScene;
    public static Transform TitleSkinViewer;
    public static GameObject LifeSaver;
    /// <summary>The time of day's extra objects (Day, Evening, Night): the active one tells the time.</summary>
    public static GameObject[] TimesOfDay;

    /// <summary>
    /// Each name is also the prefab name passed to Engine.Prefab, so this order is the order of
    /// Skins.
    /// </summary>
    public static readonly string[] SkinNames = { "Snowman", "Penguin", "Bear", "Fox", "Rabbit", "Cat", "Owl", "Panda", "King" };
    /// <summary>
    /// Nine skins share five colours by index modulo five: Cat (i = 5) wraps back to white, and
    /// King (i = 8) gets the green at index 3.
    /// </summary>
    public static readonly Color[] Colors = { Color.white, new Color(0.9f, 0.2f, 0.2f, 1f), new Color(0.2f, 0.4f, 0.9f, 1f), new Color(0.2f, 0.8f, 0.3f, 1f), new Color(1f, 0.85f, 0.2f, 1f) };

    static Model[] skins;

    /// <summary>The character models (prefab assets), one per skin name.</summary>
    public static Model[] Skins
    {
        get
        {
            // Built on first read and cached, so later reads, including Build's, get the same
            // models rather than new prefabs.
            if (skins == null)
            {
                skins = new Model[SkinNames.Length];
                for (int i = 0; i < skins.Length; i++)
                {
                    var go = Engine.Prefab(SkinNames[i]);
                    Renderer(go, Colors[i % Colors.Length]);
                    var anchors = new List<Transform>();
                    // Two anchors sit behind the body at z = -0.3, left then right, and that list
                    // order is what trailAnchors receives.
                    foreach (var x in new[] { -0.3f, 0.3f })
                    {
                        var wheel = Obj("Wheel", go.transform);
                        wheel.transform.localPosition = new Vector3(x, 0f, -0.3f);
                        anchors.Add(wheel.transform);
                    }
                    // Index 0 refers to the single material that Renderer made from one colour
                    // above.
                    skins[i] = Add<Model>(go, "trailAnchors", anchors, "bodyMaterialIndex", 0, "trailWidth", 0.1f);
                }
            }
            return skins;
        }
    }

    public static void Build(bool simulate)
    {
        // NameToLayer gives -1 when no layer has this name.
        int fieldLayer = LayerMask.NameToLayer("FieldCollider");

        Add<StateManager>(Obj("StateManager"));
        Add<SettingManager>(Obj("SettingManager"));
        Add<AdController>(Obj("AdController"));
        Add<DebugController>(Obj("DebugController"));
        // One sprite per rank name, in the same order, each named "rank_" plus the rank.
        var icons = new Sprite[ScoreManager.RankNames.Length];
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i] = new Sprite("rank_" + ScoreManager.RankNames[i]);
        }
        Add<RankIcons>(Obj("RankIcons"), "rankIcons", icons);

        // Pools: the ball, two effects and the wheel trail.
        var ballPrefab = Engine.Prefab("SnowBall");
        Renderer(ballPrefab, Color.white);
        // The ball moves without gravity, and its collider only reports overlaps instead of
        // colliding.
        Add<Rigidbody>(ballPrefab, "useGravity", false);
        Add<SphereCollider>(ballPrefab, "isTrigger", true);
        // The SnowBall component, not its GameObject, is what the pool and both characters
        // receive.
        var ball = Add<SnowBall>(ballPrefab, "hitPower", 1000f);
        var trailPrefab = Engine.Prefab("WheelTrail");
        // Kept in a variable because LightingController is given this same instance as WheelTrail.
        var trailMaterial = new Material(Color.white) { name = "WheelTrail" };
        Add<TrailRenderer>(trailPrefab, "m_Materials", new[] { trailMaterial });
        Add<PoolManager>(Obj("PoolManager"), "snowballPrefab", ball, "snowballCrashEffectPrefab", Effect("CrashEffect"),
            "blowEffectPrefab", Effect("BlowEffect"), "wheelTrailPrefab", Add<TrailForPool>(trailPrefab));

        // The player: swipe (or the simulator's device) as input.
        var player = Character(Obj("Player"));
        // Added even in simulation, because InputDirector below always takes the swipe input; only
        // the player's own input switches to DebugAIController.
        var swipe = Add<SwipeController>(player.gameObject);
        Set(player, "input", simulate ? Add<DebugAIController>(player.gameObject) : swipe, "snowBallPrefab", ball);
        var playerState = Add<PlayerStateController>(player.gameObject);
        Add<ShootController>(player.gameObject);
        var crown = Obj("Crown", player.transform);
        crown.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        Renderer(crown, new Color(1f, 0.8f, 0.1f, 1f));
        Add<CrownMover>(crown);
        Add<InputDirector>(Obj("InputDirector", player.transform), "target", player.transform, "input", swipe);
        Player = player;

        // A prefab, not a live enemy: GameRuleController gets it with enemyNum 7, and it shares
        // the same ball component as the player.
        var enemy = Character(Engine.Prefab("Enemy"));
        Set(enemy, "input", Add<AIInputWrapper>(enemy.gameObject), "snowBallPrefab", ball);
        Add<GameRuleController>(Obj("GameRuleController"), "player", player, "EnemyPrefab", enemy, "enemyNum", 7);
        Add<ScoreManager>(Obj("ScoreManager"), "player", player);

        // Three stages: a centre part (child 0, never breaks) and eight breakable parts around it, on the field layer.
        var fieldManager = Obj("FieldManager");
        var stages = new Field[3];
        for (int s = 0; s < stages.Length; s++)
        {
            // Stage sizes grow by 2: tiles are 20, 22 and 24 for stages 1 to 3.
            float tile = 20f + 2f * s;
            var stage = Obj("Stage" + (s + 1), fieldManager.transform);
            var spawns = Obj("SpawnPoints", stage.transform);
            var parts = Obj("Parts", stage.transform);
            for (int i = 0; i < 9; i++)
            {
                // For i from 1 to 8 these tables walk the eight neighbours of the centre in turn:
                // (-1,1), (0,1), (1,1), (1,0), (1,-1), (0,-1), (-1,-1), (-1,0); for example Part4
                // is (1, 0).
                int gx = i == 0 ? 0 : new[] { -1, 0, 1, 1, 1, 0, -1, -1 }[i - 1];
                int gz = i == 0 ? 0 : new[] { 1, 1, 1, 0, -1, -1, -1, 0 }[i - 1];
                var part = Obj(i == 0 ? "Centre" : "Part" + i, parts.transform);
                part.layer = fieldLayer;
                Renderer(part, Color.white, new Color(0.8f, 0.9f, 1f, 1f));
                // The part stays at the Parts origin and only its collider is offset to its cell,
                // with the top face at y = 0; in stage 2 Part3's box is centred at (22, -0.5, 22).
                Add<BoxCollider>(part, "center", new Vector3(gx * tile, -0.5f, gz * tile), "size", new Vector3(tile, 1f, tile));
                // Only the eight outer parts get a spawn point, placed at 0.8 of the cell offset:
                // in stage 1, Spawn4 is at (16, 0, 0) and Spawn3 is at (16, 0, 16).
                if (i > 0)
                {
                    Obj("Spawn" + i, spawns.transform).transform.localPosition = new Vector3(gx, 0f, gz) * tile * 0.8f;
                }
            }
            stages[s] = Add<Field>(stage, "SpawnPointParent", spawns.transform, "BreakablePartParent", parts.transform);
        }
        Add<FieldManager>(fieldManager, "stages", stages, "timeOfOnePlay", 60f);
        var dead = Obj("DeadArea");
        dead.tag = "DeadArea";
        dead.transform.position = new Vector3(0f, -3f, 0f);
        // The box spans y from -4 to -2 over 400 by 400 units, well beyond the largest stage (3 ×
        // 24 = 72 across), so it lies under anything that falls off the field.
        Add<BoxCollider>(dead, "isTrigger", true, "size", new Vector3(400f, 2f, 400f));

        // Title: the skin preview and the life saver shown when one is held.
        TitleScene = Obj("TitleScene");
        TitleSkinViewer = Obj("SkinViewer", TitleScene.transform).transform;
        LifeSaver = Obj("LifeSaver", TitleScene.transform, false);
        Renderer(LifeSaver, new Color(1f, 0.4f, 0.2f, 1f));
        // Receives the cached Skins and the same Colors array the models were painted from.
        Add<SkinManager>(Obj("SkinManager"), "PlayerState", playerState, "TitleSkinViewer", TitleSkinViewer, "SkinPrefabs", Skins, "Colors", Colors);

        // The camera: a fixed pose on the title, the rig following the player in game (both on one ray from it).
        var cam = Obj("Main Camera");
        MainCamera = Add<Camera>(cam);
        var rig = Add<CameraRig>(cam, "Target", player.transform, "ratioBySize", 0.5f);
        var state = Add<CameraState>(cam, "Player", player, "camera", MainCamera, "cameraRig", rig);
        // Both poses lie on one line through the origin with rise 3 over run 4 (18/24 = 12/16 =
        // 0.75), and tan 36.87° ≈ 0.75, so both look straight at the origin, from distances 30 and
        // 20.
        New(state, "InTitleSetting", "position", new Vector3(0f, 18f, -24f), "rotation", new Vector3(36.87f, 0f, 0f), "FieldOfView", 20f);
        New(state, "InGameSetting", "position", new Vector3(0f, 12f, -16f), "rotation", new Vector3(36.87f, 0f, 0f), "FieldOfView", 60f);

        // Light, sea and the time of day's extra objects.
        var environment = Obj("Environment");
        // Kept so that LightingController gets the very material the sea renders with.
        var water = new Material(new Color(0.1f, 0.4f, 0.8f, 1f)) { name = "LPWater" };
        Renderer(Obj("Sea", environment.transform), water);
        var sun = Obj("Sun");
        var lighting = Add<LightingController>(sun, "Light", Add<Light>(sun), "LPWater", water, "WheelTrail", trailMaterial);
        // Index order Day, Evening, Night matches the three settings made below.
        TimesOfDay = new[] { Obj("Day", environment.transform), Obj("Evening", environment.transform), Obj("Night", environment.transform) };
        New(lighting, "Day", "MiscObjecs", TimesOfDay[0], "SunColor", Color.white,
            "SeaColor", new Color(0.1f, 0.4f, 0.8f, 1f), "Ambient", new Color(0.6f, 0.6f, 0.7f, 1f), "WheelTrailColor", Color.white);
        New(lighting, "Evening", "MiscObjecs", TimesOfDay[1], "SunColor", new Color(1f, 0.6f, 0.4f, 1f),
            "SeaColor", new Color(0.4f, 0.3f, 0.5f, 1f), "Ambient", new Color(0.5f, 0.4f, 0.4f, 1f), "WheelTrailColor", Color.white);
        New(lighting, "Night", "MiscObjecs", TimesOfDay[2], "SunColor", new Color(0.4f, 0.4f, 0.7f, 1f),
            "SeaColor", new Color(0.05f, 0.1f, 0.3f, 1f), "Ambient", new Color(0.2f, 0.2f, 0.35f, 1f), "WheelTrailColor", Color.white);
    }

    /// <summary>What the player and the enemy prefab share: body, collider at the feet, ball anchor, rescue arm.</summary>
    static BallHolderController Character(GameObject go)
    {
        // Both the player and the enemy prefab get this tag.
        go.tag = "Player";
        Add<Rigidbody>(go, "mass", 100f, "drag", 2f);
        // With centre 0.5 and radius 0.5, the sphere's bottom touches the object's origin, so the
        // collider rests at the feet.
        Add<SphereCollider>(go, "center", new Vector3(0f, 0.5f, 0f), "radius", 0.5f);
        var hold = Obj("BallHoldPos", go.transform);
        hold.transform.localPosition = new Vector3(0f, 0f, 0.5f);
        var arm = Obj("RescueArm", go.transform, false);
        Renderer(arm, Color.gray);
        // Both characters get the same sensitivities and scale; input and ball prefab are set by
        // the caller afterwards.
        return Add<BallHolderController>(go, "snowBallHoldPos", hold, "MoveSensitivity", 0.04f, "RotateSensitivity", 0.2f,
            "DefScale", 1f, "RescueObject", Add<RescueArm>(arm));
    }

    static ParticleForPool Effect(string name)
    {
        var go = Engine.Prefab(name);
        // Each effect prefab gets one particle system, handed to the pool component as its only
        // entry.
        return Add<ParticleForPool>(go, "particles", new[] { Add<ParticleSystem>(go) });
    }

    /// <summary>
    /// Makes one new material per colour, each named after the object; the stage parts pass two
    /// colours and so get two materials.
    /// </summary>
    static MeshRenderer Renderer(GameObject go, params Color[] colors)
    {
        var materials = new Material[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            materials[i] = new Material(colors[i]) { name = go.name };
        }
        return Add<MeshRenderer>(go, "m_Materials", materials);
    }

    /// <summary>
    /// Uses the given material instance instead of making one, so other code holding that material
    /// shares it with this renderer.
    /// </summary>
    static MeshRenderer Renderer(GameObject go, Material material)
    {
        return Add<MeshRenderer>(go, "m_Materials", new[] { material });
    }
}
