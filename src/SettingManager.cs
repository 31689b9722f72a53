/*
 * Loads the player's vibration and render-quality choices from a key-value store named
 * "SnowballSetting" and keeps them in reactive properties that save every change back to that
 * store. It also exposes gameplay switches, filled from remote config, through read-only
 * properties. Start reads the stored values before it subscribes, so each subscription first
 * receives the loaded value. That first push also applies vibration to VibrationManager and saves
 * both values again.
 */
using UnityEngine;
using HyperCasual.RemoteConfig;
using HyperCasual.Storages;
using HyperCasual;
using HyperCasual.Vibration;
using Firebase.InstanceId;
using UniRx;

[RemoteConfigurable]
public class SettingManager : SingletonMonoBehaviour<SettingManager> {

    /// <summary>
    /// Assigned in Start; until then the reactive properties have no subscribers, so changes made
    /// earlier are not saved.
    /// </summary>
    KeyValueStore store;

    private static class Keys {
        public static string vibration = "Exp";
        public static string renderQuality = "Rank";
    }

    public ReactiveProperty<bool> RPEnableVibration = new ReactiveProperty<bool>(true);
    public ReactiveProperty<int> RPRenderQuality = new ReactiveProperty<int>();

    [RemoteConfigValue("enable_snowball_bounce")]
    public bool enableSnowballBounce = false;

    [RemoteConfigValue("enable_break_field")]
    public bool enableBreakField = false;

    [RemoteConfigValue("enable_prev_life_saver_reward")]
    bool enablePrevLifeSaverReward = true;

    [RemoteConfigValue("enable_collect_name")]
    bool enableCollectName = true;

    [RemoteConfigValue("enable_matching_ui")]
    bool enableMatchingUI = true;

    [RemoteConfigValue("enable_kill_camera_result")]
    bool enableKillCameraResult = true;

    [RemoteConfigValue("intersticial_sec")]
    int intersticialSec = 30;

    [RemoteConfigValue("play_count_for_first_rate_dialog")]
    int playCountForFistRating = 5;

    bool isFetchedRemoteConfigFirst = false;

    void Start()
    {
        store = KeyValueStore.Get("SnowballSetting");

        // A missing key means vibration is on; otherwise the stored bool wins, so a saved false
        // keeps it off.
        RPEnableVibration.Value = !store.HasKey(Keys.vibration) || store.GetBool(Keys.vibration);
        // A missing key gives quality 0.
        RPRenderQuality.Value = store.HasKey(Keys.renderQuality) ? store.GetInt(Keys.renderQuality) : 0;

        // A UniRx ReactiveProperty pushes its current value on subscribe, so this runs once at
        // once with the loaded state and then on each change.
        RPEnableVibration.Subscribe(state =>
        {
            VibrationManager.Instance.SetEnable(state);
            store.Set(Keys.vibration, state);
            store.Save();
        });

        RPRenderQuality.Subscribe((int quality) => {
            store.Set(Keys.renderQuality, quality);
            store.Save();
        });

        RemoteConfigManager.Instance.RegisterRemoteConfigValuesInCurrentScene();
        // The fetch starts only after registration on the line above. The continuation discards
        // its argument and sets isFetchedRemoteConfigFirst once the fetch-and-activate call has
        // finished.
        RemoteConfigManager.Instance.FetchAsyncAndActivateFetched(activated: null)
            .ContinueWith(_ => {
                isFetchedRemoteConfigFirst = true;
                Debug.Log("RemoteConfig completed loading : life++button = " + enablePrevLifeSaverReward);
            });
    }

    [ContextMenu("DeleteSettingData")]
    public void DeleteSetting()
    {
        // Gets the store by name instead of using the field, so this context-menu action does not
        // rely on Start having run.
        var store = KeyValueStore.Get("SnowballSetting");
        store.RemoveAll();
    }


    public bool EnableSnowballBounce { get { return enableSnowballBounce; } }
    public bool EnableBreakField { get { return enableBreakField; } }
    public bool EnablePrevLifeSaverReward { get { return enablePrevLifeSaverReward; } }
    public bool EnableCollectName { get { return enableCollectName; } }
    public bool EnableMatchingUI { get { return enableMatchingUI; } }
    public bool EnableKillCameraResult { get { return enableKillCameraResult; } }
    /// <summary>
    /// The int field widens to float, e.g. 30 becomes 30f.
    /// </summary>
    public float IntersticialSec { get { return intersticialSec; } }
    public int PlayCountForFistRating { get { return playCountForFistRating; } }

    //------------------------------------------------------------

    public static void LogFirebaseInstanceID()
    {
        // The token is logged only for a task that completed without cancellation or fault; a
        // failure produces no output.
        FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task => {
            if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted)
            {
                Debug.Log(System.String.Format("Instance ID Token {0}", task.Result));
            }
        });
    }
}
