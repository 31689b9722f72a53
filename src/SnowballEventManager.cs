/*
 * Wraps the game's analytics events in static send methods, each pairing a predefined EventKey
 * with its parameter names and forwarding the values to AnalyticsManager.
 */
using HyperCasual.Analytics;
using UnityEngine;

public class SnowballEventManager{
    /// <summary>ゲームの結果</summary>
    static readonly EventKey<int, int, int, float> EventKeyGameResult = new EventKey<int, int, int, float>("game_result", "play_count", "sec", "kill", "order");

    /// <summary>1着を獲得した時に送る</summary>
    static readonly EventKey EventKeyFirstPlace = new EventKey("is_first_place");

    /// <summary>3着までを獲得した時に送る</summary>
    static readonly EventKey EventKeyInThirdPlace = new EventKey("is_in_third_place");

    /// <summary>プレイヤーの現在ので状態</summary>
    static readonly EventKey<int, int, int> EventKeyPlayerStatus = new EventKey<int, int, int>("player_status", "play_count", "exp", "rank");

    static readonly EventKey<string> EventKeyCollectName = new EventKey<string>("name_collection", "player_name");

    public static void SendEventGameResult(int playCount, int sec, int kill, int order)
    {
        // The finishing order is sent as a float, matching the key's fourth type parameter.
        AnalyticsManager.Instance.SendEvent(EventKeyGameResult, playCount, sec, kill, (float)order);

        // Order 1 also passes the next check, so a win sends both placement events; order 2 sends
        // only is_in_third_place, and order 4 sends neither.
        if (order == 1)
        {
            AnalyticsManager.Instance.SendEvent(EventKeyFirstPlace);
        }

        if (order <= 3)
        {
            AnalyticsManager.Instance.SendEvent(EventKeyInThirdPlace);
        }
    }

    public static void SendEventPlayerStatus(int playCount, int exp,int rank)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyPlayerStatus, playCount,exp,rank);
    }

    public static void SendEventCollectPlayerName(string name)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyCollectName, name);
    }
}
