/*
 * Hosts the game in a console. Main fixes the invariant culture, installs a context that posts
 * work to Engine's loop, and runs Start on the main thread. Start creates each settings asset with
 * its fields filled by name and registers it under its type name. It then builds the achievements
 * and the character skin group, builds the world and the UI, wakes their roots and hands control
 * to ConsoleHost. ScreenLines reads live state from the game's singletons, using reflection for
 * private fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using HyperCasual.Ads;
using HyperCasual.Analytics;
using HyperCasual.Consent;
using HyperCasual.Notification;
using HyperCasual.RemoteConfig;
using HyperCasual.Store.Purchase;
using HyperCasual.Store.Rate;
using HyperCasual.User;
using HyperCasual.Vibration;
using UnityEngine;
using static SceneBuilder;

/// <summary>The host's part: the settings assets, the scene, then the console (README).</summary>
public static class Program
{
    const string ReengagementJson = "{\"notifications\":["
        + "{\"title\":\"Come back!\",\"body\":\"Your rivals are rolling. Come back and play!\",\"delay\":\"1d\"},"
        + "{\"title\":\"New day\",\"body\":\"A new day, a new match.\",\"delay\":\"1d\",\"time\":\"19:00\",\"repeat\":\"1x3\"}]}";

    public static void Main(string[] args)
    {
        // The game's texts and numbers do not follow LANG's number format; the main thread's context posts to the loop, as
        // on the engine, and task continuations (remote config) run there.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SynchronizationContext.SetSynchronizationContext(new LoopContext());
        // RunSynchronously runs Start inline on this thread, with the loop's scheduler as
        // TaskScheduler.Current, so tasks Start begins without a scheduler also go through
        // LoopContext.
        new Task(() => Start(args)).RunSynchronously(TaskScheduler.FromCurrentSynchronizationContext());
    }

    class LoopContext : SynchronizationContext
    {
        /// <summary>
        /// Only Post is overridden: the base class would queue the callback on the thread pool, so
        /// this sends it to Engine's loop instead.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => Engine.Post(() => d(state));
    }

    static void Start(string[] args)
    {
        // Leading dashes are dropped, so "--simulate", "-simulate" and "simulate" all match the
        // checks below.
        var options = args.Select(a => a.TrimStart('-')).ToList();

        // New fills the nested adIdsForAndroid value: it creates the field's type, even a private
        // one, sets the three ids, then stores it.
        New(Asset<AdManager>(), "adIdsForAndroid", "BannerId", "android-banner", "InterstitialId", "android-interstitial", "RewardedVideoId", "android-rewarded");
        Asset<ConsentManager>("consentDialogPrefab", SceneUI.ConsentDialogPrefab());
        Asset<NotificationManager>("setsCallbacksOnInit", true);
        Asset<ReengagementNotificationManager>("defaultReengagementRemoteConfigJson", ReengagementJson);
        Asset<RemoteConfigManager>();
        Asset<AnalyticsManager>();
        Asset<VibrationManager>();
        Asset<PurchaseManager>();
        Asset<RateManager>();
        Asset<UserDataManager>();

        // One free skin, then one per achievement text: (id, text key, goal, progress source).
        var achievements = new[]
        {
            Achievement("LoginTomorrow", "skin.logintomorrow", 2, "LoginDays"),
            Achievement("LoginContinue", "skin.logincontinue", 7, "LoginDays"),
            Achievement("FirstPlace", "skin.firstplace", 1, nameof(ScoreManager.OnUpdateTopCount)),
            Achievement("FirstPlace50", "skin.firstplaceNtimes", 50, nameof(ScoreManager.OnUpdateTopCount)),
            Achievement("KillPerOneGame", "skin.killperonegame", 3, nameof(ScoreManager.OnUpdateKillPerOneGame)),
            Achievement("KillTotal", "skin.killtotalN", 30, nameof(ScoreManager.OnUpdateTotalKill)),
            Achievement("SnowballBigger", "skin.snowballNtimesbigger", 3, nameof(ScoreManager.OnUpdateMaxSnowballSizeRate)),
            Achievement("AchieveRank", "skin.achieverank", 6, nameof(ScoreManager.OnUpdateRank)),
        };
        Asset<AchievementManager>("achievements", achievements);
        var skins = new List<Skin>();
        // Skin 0 is free and skin i takes achievements[i - 1], e.g. skin 3 gets FirstPlace; with 8
        // achievements, SceneWorld.Skins may hold at most 9 entries.
        for (int i = 0; i < SceneWorld.Skins.Length; i++)
        {
            var data = ScriptableObject.CreateInstance<SkinData>();
            // SkinManager keys the saved selection and used marks by this name, so two skins
            // sharing a name would share them and lookups would find the first.
            data.name = SceneWorld.SkinNames[i];
            Set(data, "skinPrefab", SceneWorld.Skins[i]);
            var skin = new Skin();
            Set(skin, "obj", data, "achievement", i == 0 ? null : achievements[i - 1], "thumbnail", new Sprite(data.name));
            skins.Add(skin);
        }
        var group = new SkinGroup();
        // "Character" is the name SkinManager lookups take and part of its keys, e.g.
        // "selected.Character".
        Set(group, "part", "Character", "skins", skins);
        Asset<HyperCasual.User.SkinManager>("skinGroups", new List<SkinGroup> { group });

        Engine.RunBeforeSceneLoad(typeof(Program).Assembly);
        SceneWorld.Build(options.Contains("simulate"));
        SceneUI.Build();
        if (options.Contains("skin-selector"))
        {
            SceneUI.BuildSkinSelector();
        }
        // The world and the UI are both built before any root wakes, so each component's
        // references are set when it starts.
        Activate();
        ConsoleHost.ScreenExtra = ScreenLines;
        ConsoleHost.Run(Console.In, Console.Out);
    }

    /// <summary>
    /// The asset's name and its registration key are both the type name, e.g. "AdManager".
    /// </summary>
    static T Asset<T>(params object[] fields) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = typeof(T).Name;
        Set(asset, fields);
        Resources.Register(typeof(T).Name, asset);
        return asset;
    }

    static AchievementWrapper Achievement(string id, string textKey, float goal, string source)
    {
        var wrapper = ScriptableObject.CreateInstance<AchievementWrapper>();
        wrapper.name = id;
        Set(wrapper, "textKey", textKey, "goal", goal, "source", source);
        return wrapper;
    }

    /// <summary>The state, the stage and time of day, each player and the title's skin preview, before the screen's texts and buttons.</summary>
    static IEnumerable<string> ScreenLines()
    {
        // Keeps the first public static State field that NowStateIs accepts; with no match the
        // line is just "state: ".
        var state = typeof(StateManager).GetFields(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(f => f.FieldType == typeof(StateManager.State) && StateManager.Instance.NowStateIs((StateManager.State)f.GetValue(null)));
        yield return "state: " + state?.Name;
        var field = FieldManager.Instance.currentField;
        // With no current field this reads "none", scale 1, 0 parts. Parts counts box colliders
        // whose top is above y = -0.5, and one time of day must be active or First throws.
        yield return string.Format(CultureInfo.InvariantCulture, "stage: {0} scale {1:F2} parts {2}, {3}", field?.name ?? "none", field?.transform.localScale.x ?? 1f,
            field?.GetComponentsInChildren<BoxCollider>().Count(c => c.bounds.max.y > -0.5f) ?? 0, SceneWorld.TimesOfDay.First(t => t.activeSelf).name);
        var rig = SceneWorld.MainCamera.GetComponent<CameraRig>();
        // Target is a non-public CameraRig field; with no target, or no BallHolderController on
        // it, the name is empty.
        var target = ((Transform)typeof(CameraRig).GetField("Target", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rig))?.GetComponent<BallHolderController>();
        yield return "camera: " + (rig.enabled ? "following " + target?.PlayerName : "fixed");
        var rule = GameRuleController.Instance;
        foreach (var p in rule.ActiveEnemies.Prepend(rule.Player))
        {
            var at = p.transform.position;
            yield return string.Format(CultureInfo.InvariantCulture, "player {0}: {1} at ({2:F1}, {3:F1}, {4:F1}) scale {5:F1} ball {6:F2} kills {7} lives {8} skin {9}{10}{11}",
                p.PlayerName, p.isDead ? "dead" : "alive", at.x, at.y, at.z, p.transform.localScale.x, p.heldBall?.Size ?? 0f, p.killCount, p.LifeCount, SkinOf(p),
                p.GetComponentInChildren<CrownMover>() ? " crown" : "", p.GetComponentInChildren<RescueArm>() ? " rescue arm" : "");
        }
        if (SceneWorld.TitleScene.activeInHierarchy)
        {
            yield return "title preview: " + SkinOf(SceneWorld.TitleSkinViewer);
        }
    }

    static string SkinOf(Component holder)
    {
        var model = holder.GetComponentInChildren<Model>();
        if (model == null)
        {
            return "none";
        }
        // Channels are scaled to 0–255 and truncated, e.g. r = 0.5 gives 127, written "7F";
        // "(Clone)" is stripped so instances show their model's name.
        var c = model.GetColor();
        return string.Format("{0} #{1:X2}{2:X2}{3:X2}", model.name.Replace("(Clone)", ""), (int)(c.r * 255f), (int)(c.g * 255f), (int)(c.b * 255f));
    }
}
