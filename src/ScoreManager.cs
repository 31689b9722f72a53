/*
 * Tracks the player's per-match and lifetime records and turns each match into experience and
 * rank. Awake loads saved values from the key-value store and builds cumulative rank thresholds.
 * Start hooks StateManager phases: countdown resets the match figures, game updates track the
 * largest ball, result awards experience, saves and sends events, and back saves again. Deaths and
 * wins from GameRuleController fill the ranking that sets the player's finishing order, and each
 * reactive record is forwarded to achievements.
 */
using System;
using System.Collections.Generic;
using HyperCasual;
using HyperCasual.StageSystem;
using HyperCasual.Storages;
using HyperCasual.User;
using UniRx;
using UnityEngine;

public class ScoreManager : SingletonMonoBehaviour<ScoreManager> {
    static class Keys
    {
        /// <summary>
        /// Storage keys for each persisted value. Renaming one leaves the saved value stranded
        /// under the old key.
        /// </summary>
        public static string exp = "Exp", rank = "Rank", bestOrder = "BestOrder",
            topCount = "orderCount", totalKill = "totalKillCount",
            ballSizeRate = "ballSizeRate";
    }

    [SerializeField]
    BallHolderController player;

    ReactiveProperty<int> RPkillPerOneGame = new ReactiveProperty<int>();
    public int KillPerOneGame => RPkillPerOneGame.Value;
    public IObservable<int> OnUpdateKillPerOneGame => RPkillPerOneGame;
    
    ReactiveProperty<int> RPTotalKillCount = new ReactiveProperty<int>();
    public int TotalKillCount => RPTotalKillCount.Value;
    public IObservable<int> OnUpdateTotalKill => RPTotalKillCount;

    ReactiveProperty<float> RPMaxSnowballSizeRate = new ReactiveProperty<float>();
    public float MaxSnowballSizeRate => RPMaxSnowballSizeRate.Value;
    public IObservable<float> OnUpdateMaxSnowballSizeRate => RPMaxSnowballSizeRate;

    ReactiveProperty<int> RPExp = new ReactiveProperty<int>();
    public int Exp => RPExp.Value;
    public IObservable<int> OnUpdateExp => RPExp;

    ReactiveProperty<int> RPRank = new ReactiveProperty<int>();
    ReactiveProperty<int> RPTopCount = new ReactiveProperty<int>();
    public int Rank => RPRank.Value;
    public int prevRank { get; private set; }
    public IObservable<int> OnUpdateRank => RPRank;

    public int playerOrder { get; private set; }
    public int BestOrder { get; private set; }
    public int TopCount => RPTopCount.Value;
    public IObservable<int> OnUpdateTopCount => RPTopCount;

    // プレイヤーの遊んだ数
    public int PlayCount => stageScoreManager.GetScoreSet(0)?.playCount ?? 0;

    KeyValueStore store;
    StageScoreManager stageScoreManager;

    public int currentExp { get; private set; }

    /// <summary>
    /// Participants in order of elimination, with the winner added last. The list is cleared at
    /// each countdown.
    /// </summary>
    List<BallHolderController> ranking = new List<BallHolderController>();
    public event Action<BallHolderController> OnAddPlayerName;
    public IEnumerable<BallHolderController> OrderOfName => ranking;


    /// <summary>
    /// Experience bonus indexed by finishing order. Index 0 also pays 100, and orders from 9 upward
    /// fall back to 1 in ExpByOrder.
    /// </summary>
    static readonly int[] expByOrder = new[] { 100, 100, 50, 30, 20, 15, 10, 5, 3 };

    /// <summary>
    /// Experience needed for each rank step. The huge final entry is a ceiling that the rank loop
    /// in AddExp cannot pass.
    /// </summary>
    public static readonly int[] requireExp = new[]
    {
        10, 50, 80, 120, 170, 250, 300, 500, 600,
        500, 600, 800, 1000, 1200, 1400, 1500, 1600, 1700, 3000, 4000,
        8000,
        99999999,
    };

    /// <summary>
    /// Running sums of requireExp, filled in Awake: 10, 60, 140, 260 and so on. So
    /// totalRequireExp[r] is the lifetime experience that lifts the rank above r.
    /// </summary>
    static public int[] totalRequireExp;

    public static readonly string[] RankNames = new[]
    {
        "bronze"
        , "silver", "gold", "diamond"
        , "expert", "master", "legend"
    };
    

    void Awake()
    {
        store = KeyValueStore.Get("DefaultKVS");

        RPExp.Value = store.GetInt(Keys.exp, 0);
        RPRank.Value = store.GetInt(Keys.rank, 0);
        BestOrder = store.GetInt(Keys.bestOrder, 0);
        RPTopCount.Value = store.GetInt(Keys.topCount, 0);
        RPTotalKillCount.Value = store.GetInt(Keys.totalKill, 0);
        RPMaxSnowballSizeRate.Value = store.GetFloat(Keys.ballSizeRate, 0);

        stageScoreManager = StageScoreManager.Default;
        
        totalRequireExp = new int[requireExp.Length];
        int sum = 0;
        for (int i = 0; i < requireExp.Length; i++)
        {
            sum += requireExp[i];
            totalRequireExp[i] = sum;
        }
    }

    void Start()
    {
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            ResetScoreOnStartGame();
        });

        StateManager.Game.OnStart.Subscribe(_ =>
        {
            stageScoreManager.StartStage(0);
            GameStartTime = Time.unscaledTime;
            LifeSaverCount = player.LifeCount;
        });

        StateManager.Game.OnUpdate.Subscribe(_ => UpdateScore());

        StateManager.LosePlayer.OnStart.Subscribe(_ => stageScoreManager.Fail(0));
        StateManager.Success.OnStart.Subscribe(_ =>
        {
            // Lives lost this match are the count saved at game start minus the current count.
            stageScoreManager.Success(0, KillPerOneGame, LifeSaverCount - player.LifeCount);
            // A successful match ranks the player first, before Result computes experience.
            playerOrder = 1;
        });

        StateManager.Result.OnStart.Subscribe(_ =>
        {
            // prevRank holds the rank from before this match's experience, for comparison after
            // AddExp updates it.
            prevRank = Rank;
            currentExp = CalcExp(KillPerOneGame, playerOrder);
            AddExp(currentExp);
            // Counted here, once per match, and not in AddExp, which AddExtExp also calls.
            if(playerOrder == 1)
                RPTopCount.Value++;
            SaveScore(); // ハイスコア記録

            // イベント送信
            int gameTime = (int)(Time.unscaledTime - GameStartTime);
            int playCount = PlayCount;

            SnowballEventManager.SendEventGameResult(playCount, gameTime, KillPerOneGame, playerOrder);
            SnowballEventManager.SendEventPlayerStatus(playCount, Exp, Rank);
        });

        StateManager.Back.OnStart.Subscribe(_ =>
        {
            SaveScore(); // ハイスコア記録
        });


        GameRuleController.Instance.OnDeadPlayer += player =>
        {
            if (player == this.player)
            {
                // The order is fixed when the player dies, before the player is added. With 5
                // participants and 2 already out, the player finishes 3rd.
                playerOrder =
                    GameRuleController.Instance.PlayerNum
                    - ranking.Count;
            }
            AddPlayerToOrder(player);
        };

        GameRuleController.Instance.OnWonPlayer += AddPlayerToOrder;

        this.player.OnKillPlayer += _ =>
        {
            RPkillPerOneGame.Value ++;
            RPTotalKillCount.Value ++;
        };

        // Each record feeds the achievements that name it as their progress source.
        OnUpdateTotalKill.Subscribe(v => AchievementManager.Instance.Report(nameof(OnUpdateTotalKill), v));
        OnUpdateKillPerOneGame.Subscribe(v => AchievementManager.Instance.Report(nameof(OnUpdateKillPerOneGame), v));
        OnUpdateTopCount.Subscribe(v => AchievementManager.Instance.Report(nameof(OnUpdateTopCount), v));
        OnUpdateMaxSnowballSizeRate.Subscribe(v => AchievementManager.Instance.Report(nameof(OnUpdateMaxSnowballSizeRate), v));
        OnUpdateRank.Subscribe(v => AchievementManager.Instance.Report(nameof(OnUpdateRank), v));
    }

    public void AddPlayerToOrder(BallHolderController player)
    {
        // Each participant is recorded once; repeated death or win reports are ignored.
        if (ranking.Contains(player)) return;

        ranking.Add(player);
        OnAddPlayerName?.Invoke(player);
    }

    public int AddExtExp(float mul)
    {
        // The multiplier is reduced by one and must still reach 1, so only a multiplier of 2 or
        // more pays. With mul 3 and currentExp 130, 260 extra experience is added.
        mul -= 1;

        if (mul < 1.0) return 0;

        int _exp = (int)(currentExp * mul);

        AddExp(_exp);
        return _exp;
    }

    public static int ExpByOrder(int order) => order < expByOrder.Length ? expByOrder[order] : 1;

    float GameStartTime;
    int LifeSaverCount;
    // マップ毎のスコアリセット
    void ResetScoreOnStartGame()
    {
        RPkillPerOneGame.Value = 0;
        RPMaxSnowballSizeRate.Value = 0;
        ranking.Clear();
        playerOrder = 0;
    }

    void UpdateScore()
    {
        // Ball size relative to the player's vertical scale, or 0 when no ball is held.
        float size = (player.heldBall?.Size ?? 0) / player.transform.localScale.y;
        if (size > RPMaxSnowballSizeRate.Value)
        {
            RPMaxSnowballSizeRate.Value = size;
        }
    }

    /// <summary>
    /// Base 10, plus 10 per kill, plus the order bonus. Two kills and a 1st-place finish give 10 +
    /// 20 + 100 = 130.
    /// </summary>
    public static int CalcExp(int killCount, int order)
    {
        int exp = 10;
        exp += killCount * 10;
        exp += ExpByOrder(order);
        return exp;
    }

    void AddExp(int exp)
    {
        Debug.Log($"add exp : {Exp} -({exp})> {Exp + exp}");
        RPExp.Value += exp;
        int lastRank = Rank;
        // Rank climbs while total experience meets the cumulative threshold. From rank 0 with 70
        // experience, 70 >= 10 and 70 >= 60 but not 140, so the rank becomes 2.
        while(Exp >= totalRequireExp[lastRank])
            lastRank++;

        RPRank.Value = lastRank;
    }

    void SaveScore()
    {
        store.Set(Keys.exp, Exp);
        store.Set(Keys.rank, Rank);
        // Best order only improves toward 1, and a stored 0 means none is recorded yet. A match
        // that ended with order 0 is skipped.
        if (playerOrder > 0 && (BestOrder == 0 || BestOrder > playerOrder))
        {
            BestOrder = playerOrder;
            store.Set(Keys.bestOrder, playerOrder);
        }
        store.Set(Keys.topCount, TopCount);
        store.Set(Keys.totalKill, TotalKillCount);
        // The stored ball size rate is replaced only by a larger one.
        if (MaxSnowballSizeRate > store.GetFloat(Keys.ballSizeRate, 0))
            store.Set(Keys.ballSizeRate, MaxSnowballSizeRate);
    }

    [ContextMenu(nameof(DeleteData))]
    public void DeleteData()
    {
        // Clears the whole store, not just these keys. The values already loaded into this object
        // are not reset.
        var store = KeyValueStore.Get("DefaultKVS");
        store.RemoveAll();
    }
}
