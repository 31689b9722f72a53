/*
 * Runs the end-of-match results screen, with one ranking row per player built in Start and filled
 * from last place upward as ScoreManager reports each confirmed player. Start hooks the Result
 * state's start, end and update streams. When the state starts, the screen picks the top view or
 * the kill-camera view, sets the header, and starts the button and star coroutines. When it ends,
 * the screen hides and resets the counter and rows for the next match. The Continue and double-exp
 * buttons go through AdController before leaving or granting extra exp.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ResultUI : MonoBehaviour
{
    [SerializeField] private BallHolderController player;
    [SerializeField] private GameObject UIforTop;
    [SerializeField] private GameObject UIforUnder2;
    [SerializeField] private Transform orderListBase;
    [SerializeField] private Order orderItemPrefab;
    [SerializeField] private Image OrderHeaderBase;
    [SerializeField] private Text OrderHeaderText;
    [SerializeField] private Text ExpText;
    [SerializeField] private Text KillCount;
    [SerializeField] private Text PlayerKillerName;
    [SerializeField] private Sprite HeaderImageTop3;
    [SerializeField] private Sprite HeaderImageUnder4;
    [SerializeField] private StarAnimation ExpStarPrefab;
    [SerializeField] private Button RewardRouletteButton;
    [SerializeField] private Button ContinueButton;
    [SerializeField] private Transform RouletteButotnIcon;

    [Space]
    [SerializeField] private Text textContinueButton;
    [SerializeField] private Text textFreeRouletteButton;
    
    [SerializeField] private Color[] orderColor;

    private List<Order> orders = new List<Order>();
    private Order playersElement;

    /// <summary>
    /// Counts down from PlayerNum, and each confirmed player takes the next slot up. With 4
    /// players, the first confirmed takes index 3 (4th place) and the next takes index 2.
    /// </summary>
    private int confirmedTopOrder;
    /// <summary>
    /// Set once the double-exp reward is granted, so Continue then skips the interstitial ad.
    /// </summary>
    private bool watchReward;

    /// <summary>
    /// True only when the kill-camera result setting is on and the player finished second or lower.
    /// </summary>
    private bool isKillCamMode { get { return SingletonMonoBehaviour<SettingManager>.Instance.EnableKillCameraResult && SingletonMonoBehaviour<ScoreManager>.Instance.playerOrder >= 2; } }

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);

        confirmedTopOrder = SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum;

        RewardRouletteButton.gameObject.SetActive(false);
        ContinueButton.gameObject.SetActive(false);

        textContinueButton.text = LangLocalizer.Loc("result.continue");
        textFreeRouletteButton.text = LangLocalizer.Loc("result.freeroulette");

        // Runs one frame after the Result state starts. The two sub-views are mutually exclusive,
        // chosen by the kill-camera check.
        StateManager.Result.OnStart.DelayFrame(1).Subscribe(_ =>
        {
            var isKillCam = isKillCamMode;
            UIforTop.SetActive(isKillCam == false);
            UIforUnder2.SetActive(isKillCam);
            SetHeaderImage();
            gameObject.SetActive(true);
            StartCoroutine(ShowButtonAnimation());

            StartCoroutine(CollectingStarsAnimation());
            ExpText.text = string.Format("+{0}", SingletonMonoBehaviour<ScoreManager>.Instance.currentExp);
            KillCount.text = LangLocalizer.Loc("ingame.killcount", SingletonMonoBehaviour<ScoreManager>.Instance.KillPerOneGame.ToString());
            PlayerKillerName.text = player.lastBlowPlayer != null ? LangLocalizer.Loc("result.killedby", player.lastBlowPlayer.PlayerName) : string.Empty;
        });

        StateManager.Result.OnEnd.Subscribe(_ =>
        {
            watchReward = false;
            gameObject.SetActive(false);

            RewardRouletteButton.gameObject.SetActive(false);
            ContinueButton.gameObject.SetActive(false);

            // Restoring the counter lets the next match fill rows from last place again.
            confirmedTopOrder = SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum;

            foreach (var order in orders) order.Reset();
        });

        SingletonMonoBehaviour<ScoreManager>.Instance.OnAddPlayerName += player =>
        {
            // SetComfirmedOrderData has already decremented confirmedTopOrder, so the index read
            // below is the row just filled for this player.
            SetComfirmedOrderData(player);
            if (player.PlayerName == this.player.PlayerName)
            {
                playersElement = orders[confirmedTopOrder];
                playersElement.SetIsPlayer();
            }
        };

        for (int i = 0; i < SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum; i++)
        {
            var order = Instantiate(orderItemPrefab, orderListBase);
            orders.Add(order);
            // The color index is capped at 3, so fourth and later places all share orderColor[3].
            order.SetOrder(i + 1, orderColor[Mathf.Min(i, 3)]);
        }

        RewardRouletteButton.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<AdController>.Instance.ShowRewardBeforeSpineRoulette(() =>
            {
                SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.RouletteUI);
            }, () => { });
        });

        StateManager.Result.OnUpdate.Subscribe(_ =>
        {
            // Spins the icon 180 degrees per second, scaled by frame time so speed does not depend
            // on frame rate.
            RouletteButotnIcon.Rotate(0, 0, 180 * Time.deltaTime);
        });

        foreach (var order in orders) order.Reset();

        RewardRouletteButton.transform.DOMoveY(-100, 0.1f);
    }

    IEnumerator ShowButtonAnimation()
    {
        yield return new WaitForSeconds(1.7f);
        
        RewardRouletteButton.gameObject.SetActive(true);
        RewardRouletteButton.transform.localScale = Vector3.zero;
        RewardRouletteButton.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        
        // Continue appears 0.6 s after the roulette button, 2.3 s after the coroutine starts.
        yield return new WaitForSeconds(0.6f);

        ContinueButton.transform.localScale = Vector3.zero;
        ContinueButton.transform.DOScale(Vector3.one, 0.4f);
        ContinueButton.gameObject.SetActive(true);
    }

    private void SetComfirmedOrderData(BallHolderController player)
    {
        // Decrement comes before the write. With PlayerNum 4, the first call fills index 3 with
        // exp for place 4. Calls made after index 0 is filled return without writing.
        confirmedTopOrder--;
        if(confirmedTopOrder < 0)
        {
            return;
        }
        Order order = orders[confirmedTopOrder];
        order.SetName(player.PlayerName);
        order.SetIcon(player.Rank);
        // Adding 1 turns the zero-based row index into the finishing place.
        order.SetExp(ScoreManager.CalcExp(player.killCount, confirmedTopOrder + 1));
    }
    private void SetHeaderImage()
    {
        int order = SingletonMonoBehaviour<ScoreManager>.Instance.playerOrder;
        OrderHeaderText.text = NumToOrderText(order);
        // Clamping maps place 1 to color 0 and any place of 4 or more to color 3. For example,
        // place 6 gives index 3.
        OrderHeaderBase.color = orderColor[Mathf.Clamp(order - 1, 0, 3)];
        // Places 1 to 3 get the top sprite, and 4th or lower gets the other one.
        OrderHeaderBase.sprite = order >= 4 ? HeaderImageUnder4 : HeaderImageTop3;
    }

    void backToTitle()
    {
        SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Back);
    }

    IEnumerator CollectingStarsAnimation()
    {
        yield return new WaitForSeconds(0.6f);
        var animation = Instantiate(ExpStarPrefab, transform);
        animation.gameObject.SetActive(true);
        // The first star starts at the exp text in the kill-camera view, otherwise at the player's
        // row offset by the list position. That branch needs playersElement to have been set by
        // OnAddPlayerName.
        var startPos = isKillCamMode ? ExpText.transform.localPosition : playersElement.StarPos + orderListBase.localPosition;
        var goalPos = SingletonMonoBehaviour<RankGauge>.Instance.transform.localPosition;
        // One star is already shown, so the extras are currentExp minus one, capped at 30. For
        // example, exp 5 gives 4 extras, and exp 0 or 1 gives none.
        var extraStarCount = Mathf.Clamp(SingletonMonoBehaviour<ScoreManager>.Instance.currentExp - 1, 0, 30);
        animation.PlayLocal(startPos, goalPos);
        // Only the first star refreshes the rank gauge, with the total Exp, when it finishes.
        animation.OnComplete += () => SingletonMonoBehaviour<RankGauge>.Instance.OnUpdateView(SingletonMonoBehaviour<ScoreManager>.Instance.Exp);

        StartCoroutine(AddExternalStar(extraStarCount, startPos, goalPos));
    }

    IEnumerator AddExternalStar(int count, Vector3 start, Vector3 goal)
    {
        while (count-- > 0)
        {
            var animation = Instantiate(ExpStarPrefab, transform);
            animation.gameObject.SetActive(true);
            animation.PlayLocal(start, goal);
            // Waiting a frame spawns one star per frame instead of all at once.
            yield return null;
        }
    }

    public static string NumToOrderText(int order)
    {
        switch (order)
        {
            case 1:
                return "1st";
            case 2:
                return "2nd";
            case 3:
                return "3rd";
            default:
                // Every other value gets "th", so 4 gives "4th".
                return $"{order}th";
        }
    }

    /// <summary>
    /// OnClickContinueButton
    /// </summary>
    public void OnClickContinueButton()
    {
        if (watchReward)
        {
            backToTitle();
        }
        else
        {
            // Returns to the title from the ad controller's callback rather than straight away.
            SingletonMonoBehaviour<AdController>.Instance.ShowIntersticialWhenGameEnd(() =>
            {
                backToTitle();
            });
            JavaInf.ShowInterstitialAd("INTER_AD_1");
        }
    }

    /// <summary>
    /// OnClickDoubleExpButton
    /// </summary>
    public void OnClickDoubleExpButton()
    {
        // The doubled value is shown, and the extra exp granted, only in the ad's success callback.
        SingletonMonoBehaviour<AdController>.Instance.ShowRewardWhenDoubleExp(() =>
        {
            watchReward = true;
            // The doubled figure is computed from currentExp before AddExtExp runs on the next
            // line.
            ExpText.text = string.Format("+{0}exp", SingletonMonoBehaviour<ScoreManager>.Instance.currentExp * 2);
            SingletonMonoBehaviour<ScoreManager>.Instance.AddExtExp(2);
        }, () => { });
    }
}
