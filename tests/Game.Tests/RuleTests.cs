using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using HyperCasual.Ads;
using HyperCasual.Analytics;
using HyperCasual.Consent;
using HyperCasual.Store.Purchase;
using HyperCasual.User;
using UnityEngine;
using Xunit;

/// <summary>Shared setup of the rule tests: one data folder for the process, objects made per test, the ad world.</summary>
public abstract class RuleTests : IDisposable
{
    [ModuleInitializer]
    internal static void UseTempData()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("rules-").FullName);
    }

    readonly List<GameObject> made = new List<GameObject>();

    protected T Make<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        made.Add(go);
        return go.AddComponent<T>();
    }

    /// <summary>Objects a test made stop before the next test's frames run their Start.</summary>
    public void Dispose()
    {
        made.ForEach(go => { go.SetActive(false); UnityEngine.Object.Destroy(go); });
    }

    static bool registered;

    /// <summary>Registers the settings assets the ad and consent code reach, then makes a fresh
    /// ConsentManager the Instance and runs its Init for the device region in LANG.</summary>
    protected static ConsentManager Consent(string lang)
    {
        if (!registered)
        {
            registered = true;
            var ads = Asset<AdManager>();
            SceneBuilder.New(ads, "adIdsForAndroid", "BannerId", "b", "InterstitialId", "i", "RewardedVideoId", "r");
            Asset<AnalyticsManager>();
            Asset<UserDataManager>();
            Asset<PurchaseManager>();
            new GameObject("Detector").AddComponent<HyperCasual.ApplicationStatusDetector>();
        }
        Environment.SetEnvironmentVariable("LANG", lang);
        var old = ConsentManager.Instance;
        if (old != null)
        {
            UnityEngine.Object.Destroy(old);
        }
        foreach (var dialog in Engine.FindAll<ConsentDialog>(true))
        {
            UnityEngine.Object.Destroy(dialog.gameObject);
        }
        Engine.Step();
        var consent = ScriptableObject.CreateInstance<ConsentManager>();
        Engine.Set(consent, "consentDialogPrefab", SceneUI.ConsentDialogPrefab());
        consent.Reset();
        Resources.Register(nameof(ConsentManager), consent);
        Assert.Same(consent, ConsentManager.Instance);
        Engine.Run(0.5f);
        return consent;
    }

    static T Asset<T>() where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        Resources.Register(typeof(T).Name, asset);
        return asset;
    }
}
