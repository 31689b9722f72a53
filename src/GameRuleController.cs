/*
 * Runs a match of one player against spawned rival ball holders, keyed to StateManager phases.
 * Matching creates hidden enemies with shuffled names and ranks near the player's, countdown
 * places them at shuffled spawn points, and title removes them. Each death goes through
 * LosePlayer, which counts survivors, drops enemies from ActiveEnemies, raises OnDeadPlayer and
 * OnWonPlayer, and either moves to Success or retargets enemy AI. Enemy physics steps are driven
 * from here during the game, lose and result phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using HyperCasual;

public class GameRuleController : SingletonMonoBehaviour<GameRuleController> {
    [SerializeField]
    BallHolderController player;
    public BallHolderController Player{
        get
        {
            return player;
        }
    }

    [SerializeField]
    BallHolderController EnemyPrefab;

    [SerializeField]
    int enemyNum = 1;

    /// <summary>
    /// Total participants: the configured enemies plus the one player. PoolManager sizes its pools
    /// from this value.
    /// </summary>
    public int PlayerNum => enemyNum + 1;
    /// <summary>
    /// Survivors left in the current match. It is reset to PlayerNum in InitGame and decremented
    /// once per death in LosePlayer.
    /// </summary>
    int nowPlayerCount;

    public event Action<BallHolderController> OnDeadPlayer, OnWonPlayer;

    public List<BallHolderController> ActiveEnemies { get; } = new List<BallHolderController>();


    /// <summary>
    /// Shuffled at each match, and enemy i takes entry i, so enemyNum must stay within the length
    /// of this list.
    /// </summary>
    static string[] nameList = new[]
        {
        "帅哥用菊花丶", "妖孽，看招！", "捉婊人҉", "吻到你认输", "@少年你虎么", "贫僧法号乱摸", "大婶不要嘛", "败给你的大胸@",
        "给爷含住", "葬情似你爹", "从小就很丶骚", "专业逗你妹", "有事丶上床讲", "乳此这样骚", "哥贱到你烦", "我掩护你吃翔",
        "一贱丶成名艹", "萌男战港婊", "贫道收了你", "鸡儿乱甩丶", "聴说妳很壞", "迷死你不偿命", "姑娘快别闹", "小刀戳屁屁",
        "专业搞你妹", "一棍棍捅死你", "酷狗牌儿逗比", "师妹你轻点", "小妞看好你", "哥欠扁快来扁", "一日旧人", "安挚",
        "无福削瘦", "月", "串巷.", "堇色.", "你瞒我瞒.", "十年好久不见.", "我狂傲一身正气", "入你心。",
        "拾慌。", "旧影子。", "撞心.", "面具订制", "灵魂叫唤", "单眼喰种", "太丑拒绝你配", "阿嘿",
        "花眷`", "毕竟不是最初`", "久念泛滥", "怀中闹i", "光环为谁闪耀i", "易如初.", "双面仁.", "良人",
        "情深", "麓死森深", "擦肩而过.", "定弦.", "注孤生", "别像她", "覃白", "你当我傻啊",
        "孤痞.", "是我活该", "无罪", "蘑菇头格子衫.", "自负.", "算了吧.", "稚气未脱", "＊生性太萌",
        "软酱奶糖", "病娇萌友○", "爆宠萝莉", "O甜音幼稚妹>c<", "童趣萌妹", "ˇ●萌萌小仙女", "天朝妹子最美腻", "木有牙的兔纸",
        "抿嘴软妹O^＠^O", "暖心萌i", "捧猫小可爱", "阿桃狸子", "乖僻猫性", "揉脸萌态ノ", "小脸红扑扑", "喵吉欧尼酱",
        "の酱酱酱>=<", "小可爱的梦", "暖心萌菇凉", "卖萌嘟嘴萌妹纸", "糖ル", "ゞ糖宝宝シ°", "╰暴走的兔子╯", "大眼萌嘟宝",
        "＾你和喵", "软妹咿呀哟", "╰激萌美少女╯", "BOOM_软酱酱", "甜心猫宠女の", "软萌猫", "幼懵少女", "平乳萌妹",
        "幼稚园妹妹>c<", "四分萌气^*", "布嘤布嘤", "夏萌娘", "σェ手捧软猫", "粉萌心愿", "呆呆宝", "糖小沫",
        "嘟嘟宝", "外星小萌怪i"
        }
        ;

    private void Start()
    {
        StateManager.Title.OnStart.Subscribe(_=> {
            DeletePlayers();
        });

        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            InitGame();
        });

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            InitEnemiesTransform();
        });

        // Registered before the handler below that calls LosePlayer, so it runs first. If enemies
        // remain, the state moves to LosePlayer and the enemies wander; LosePlayer may then switch
        // them to Stay when only one enemy is left.
        player.OnDead += () =>
        {
            if (ActiveEnemies.Count == 0) return;

            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.LosePlayer);
            ChangeAllEnemiesAI(AIInputWrapper.AiType.RandomWalk);
        };
        
        StateManager.Title.OnStart.Subscribe(_=> {
            foreach(var p in ActiveEnemies)
                p.Destroy();
        });

        // Enemies are stepped from here rather than by their own FixedUpdate, and only while the
        // game, lose or result state is active.
        Observable.Merge(
            StateManager.Game.OnFixedUpdate,
            StateManager.LosePlayer.OnFixedUpdate,
            StateManager.Result.OnFixedUpdate
            ).Subscribe(_ =>
        {
            foreach(var p in ActiveEnemies)
                p._FixedUpdate();
        });

        player.OnDead += () => LosePlayer(player);
        
    }
    private void InitGame()
    {
        SetEnemies(enemyNum);
        nowPlayerCount = PlayerNum;
    }

    void SetEnemies(int enemyCount)
    {
        // Ordering by fresh GUIDs gives a random permutation, so each match draws distinct names
        // from the front of the list.
        nameList = nameList.OrderBy(i => Guid.NewGuid()).ToArray();
        for (int i = 0; i < enemyCount; i++)
        {
            CreateEnemy(i);
        }
    }

    void CreateEnemy(int idx)
    {
        // Random.Range on ints excludes the upper bound, so the offset runs from -10 to 9. With
        // Rank 3 the raw value spans -7 to 12, and the clamp lifts negatives to 0, keeping lv a
        // valid index into requireExp.
        int lv = SingletonMonoBehaviour<ScoreManager>.Instance.Rank + UnityEngine.Random.Range(-10, 10);
        lv = Mathf.Clamp(lv, 0, ScoreManager.requireExp.Length - 1);

        // Spawned inactive and without gravity. InitEnemiesTransform activates it and restores
        // gravity once it has a position.
        var enemy = Instantiate(EnemyPrefab, transform);
        enemy.gameObject.SetActive(false);
        enemy.PlayerName = nameList[idx];
        enemy.OnDead += () => LosePlayer(enemy);
        enemy.Rank = lv;
        enemy.GetComponent<Rigidbody>().useGravity = false;

        // A lone enemy holds still; with several enemies they wander.
        enemy.GetComponent<AIInputWrapper>().ChangeAI(enemyNum == 1 ? AIInputWrapper.AiType.Stay : AIInputWrapper.AiType.RandomWalk);

        SingletonMonoBehaviour<SkinManager>.Instance.GetRandomSkin().RegisterController(enemy);
        ActiveEnemies.Add(enemy);
    }

    void InitEnemiesTransform()
    {
        var spawnPoints = SingletonMonoBehaviour<FieldManager>.Instance.currentField.SpawnPoints;
        // Spawn points are shuffled at each countdown, then assigned round-robin. With 5 enemies
        // and 3 points the indices run 0, 1, 2, 0, 1, and the random offset of up to 4 units keeps
        // enemies that share a point apart.
        spawnPoints = spawnPoints.OrderBy(_ => Guid.NewGuid()).ToArray();

        var i = 0;
        foreach (var enemy in ActiveEnemies)
        {
            var fieldPos = UnityEngine.Random.insideUnitCircle * 4;

            Vector3 position = spawnPoints[i++ % spawnPoints.Length].position + new Vector3(fieldPos.x, 0, fieldPos.y);
            // Height is flattened to ground level regardless of the spawn point's y.
            position.y = 0;

            enemy.gameObject.SetActive(true);
            enemy.transform.SetParent(transform);
            enemy.initAttitude();
            enemy.transform.position = position;
            enemy.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.value * 360f, 0);
            enemy.GetComponent<Rigidbody>().useGravity = true;
            enemy.SetSnowBall();
        }
    }

    float RandomFieldPos() => UnityEngine.Random.Range(-13, 13);

    void DeletePlayers()
    {
        // Destroys every spawned enemy and empties the list, so the next match starts from none.
        foreach (var enemy in ActiveEnemies)
            enemy.Destroy();
        ActiveEnemies.Clear();
    }

    void LosePlayer(BallHolderController machine)
    {
        // Once only one participant is left, further deaths are ignored, so the count never drops
        // below 1.
        if (nowPlayerCount <= 1)
        {
            return;
        }
        nowPlayerCount--;

        // The player object is kept. Only enemies leave the list, and they are destroyed after a 2
        // second delay.
        if (Player != machine)
        {
            ActiveEnemies.Remove(machine);
            Destroy(machine.gameObject, 2.0f);
        }

        // Listeners such as the ranking receive the death before any win is announced below.
        OnDeadPlayer?.Invoke(machine);

        if (!player.isDead && ActiveEnemies.Count <= 0)
        {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Success);
        }

        // When two enemies remain alongside a living player, every enemy turns on the player.
        if (!player.isDead && ActiveEnemies.Count == 2)
            ChangeAllEnemiesAI(AIInputWrapper.AiType.AttackPlayer);

        // After the player's death, the last enemy stops and is announced as winner.
        if (player.isDead && ActiveEnemies.Count == 1)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.Stay);
            OnWonPlayer?.Invoke(ActiveEnemies.First());
        }

        // With the player alive and no enemies left, the player wins; Success was already
        // requested above.
        if (!player.isDead && ActiveEnemies.Count == 0)
            OnWonPlayer?.Invoke(player);
    }

    public void ChangeAllEnemiesAI(AIInputWrapper.AiType type) => 
        ActiveEnemies.ForEach(i => i.GetComponent<AIInputWrapper>().ChangeAI(type));

}
