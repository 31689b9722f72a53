/*
 * Drives a prize wheel panel: it builds wheel segments and divider lines from the serialized
 * reward list, spins the wheel to a randomly drawn reward, then runs that reward's event and
 * reveals the respin and end buttons. Visibility follows the RouletteUI state's start and end
 * streams, and each time the state starts the start button appears after a short delay. A spin
 * comes from the start button or, after a rewarded ad callback, from the respin button. Starting a
 * spin stops any pending button-reveal coroutine, so its late reveals do not land during the next
 * spin.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using DG.Tweening;
using HyperCasual;

public class RouletteUI : MonoBehaviour
{
    [SerializeField] BallHolderController player = null;
    [SerializeField] Button StartSpinButton = null;
    [SerializeField] Button ReSpinButton = null;
    [SerializeField] Button EndButton = null;
    [SerializeField] Transform rouletteRotaterBase = null;
    [SerializeField] Image roulettePartitionPrefab = null;
    [SerializeField] Transform RewardViewBase = null;
    [SerializeField] Transform RewardViewLight = null;
    [SerializeField] Image RewardViewIcon = null;
    [SerializeField] Text RewardViewName = null;
    [Space, SerializeField] Text textStartSpinButton = null;
    [SerializeField] Text textReSpinButton = null;
    [SerializeField] Text textNoThanksButton = null;

    [SerializeField] UnityAction test;

    /// <summary>
    /// One wheel segment. probability is its share of the circle, multiplied by 360 to get degrees.
    /// accumulationProb is filled in Start with the sum of the probabilities of all earlier
    /// entries, which gives the segment's starting fraction.
    /// </summary>
    [Serializable] public class RewardData
    {
        public float probability;
        public string text;
        public string subText;
        public Sprite icon;
        public Color baseColor;
        public Color textColor;
        public RoulettePart PartBasePrefab;
        public UnityEvent action;
        [NonSerialized] public float accumulationProb;
    }
    [SerializeField] RewardData[] rewards = null;

    /// <summary>
    /// Handle of the running ShowButtonAnimation, set when a spin ends and cleared when that
    /// coroutine finishes.
    /// </summary>
    Coroutine buttonAnimationCoroutine = null;

    void Start()
    {
        base.gameObject.SetActive(false);

        // 多言語化
        textStartSpinButton.text = LangLocalizer.Loc("roulette.startspin");
        textReSpinButton.text    = LangLocalizer.Loc("roulette.respin");
        textNoThanksButton.text  = LangLocalizer.Loc("roulette.nothanks");

        // Each entry into the state resets to a bare wheel: every button and the reward panel stay
        // hidden until the start button's delayed entrance.
        StateManager.RouletteUI.OnStart.Subscribe(_ =>
        {
            base.gameObject.SetActive(true);
            EndButton      .gameObject.SetActive(false);
            ReSpinButton   .gameObject.SetActive(false);
            StartSpinButton.gameObject.SetActive(false);
            RewardViewBase .gameObject.SetActive(false);
            StartCoroutine(ShowStartButtonAnimation());
        });
        StateManager.RouletteUI.OnEnd.Subscribe(_ =>
        {
            base.gameObject.SetActive(false);
        });
        StateManager.RouletteUI.OnFixedUpdate.Subscribe(_ =>
        {
            // Turns the reward light clockwise at 100 degrees per second, scaled by the frame's
            // delta time.
            RewardViewLight.Rotate(0f, 0f, -100f * Time.deltaTime);
        });

        StartSpinButton.onClick.AddListener(() =>
        {
            StartSpinRoulette();
        });
        EndButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.Back);
        });
        ReSpinButton.onClick.AddListener(() =>
        {
            // Only the first callback spins again; the second does nothing, so the buttons stay as
            // they are.
            AdController.Instance.ShowRewardBeforeSpineRoulette(() =>
            {
                StartSpinRoulette();
            },
            () =>
            {});
        });

        // 初期化
        var accumulation = 0f;
        // Running sum: probabilities 0.5, 0.3 and 0.2 give starts of 0, 0.5 and 0.8. These starts
        // must be set before the dividers below and before any spin reads them.
        for (int i = 0; i < rewards.Length; i++)
        {
            rewards[i].accumulationProb = accumulation;
            accumulation += rewards[i].probability;
        }
        foreach (var reward in rewards)
        {
            var part = Instantiate(reward.PartBasePrefab, rouletteRotaterBase);
            part.gameObject.SetActive(true);
            part.Set(reward);
        }
        foreach (var reward in rewards)
        {
            var partition = Instantiate(roulettePartitionPrefab, rouletteRotaterBase);
            partition.gameObject.SetActive(true);
            // Each divider sits at its reward's starting fraction, turned negative: starts 0, 0.5
            // and 0.8 give 0, -180 and -288 degrees.
            partition.transform.localRotation = Quaternion.Euler(0f, 0f, -reward.accumulationProb * 360f);
        }
    }

    void StartSpinRoulette()
    {
        if (buttonAnimationCoroutine != null)
        {
            StopCoroutine(buttonAnimationCoroutine);
        }
        ReSpinButton   .gameObject.SetActive(false);
        EndButton      .gameObject.SetActive(false);
        RewardViewBase .gameObject.SetActive(false);
        // The start button drops 600 units over 0.8 s, then is moved back up and hidden, so
        // ShowStartButtonAnimation later starts from its resting place.
        StartSpinButton.transform
            .DOLocalMoveY(-600f, 0.8f)
            .SetRelative()
            .SetEase(Ease.InBack)
            .OnComplete(() =>
            {
                StartSpinButton.transform.localPosition += Vector3.up * 600f;
                StartSpinButton.gameObject.SetActive(false);
            });

        SpinRoulette();
    }

    void SpinRoulette()
    {
        var probability = UnityEngine.Random.value;
        // Picks the first reward whose end fraction reaches the draw. With the example above, a
        // draw of 0.6 skips the first reward (ends at 0.5) and picks the second (ends at 0.8). If
        // the probabilities sum to less than the draw, nothing matches and the first reward is
        // used.
        var reward = rewards.FirstOrDefault(r => (r.accumulationProb + r.probability) >= probability) ?? rewards[0];

        var baseAngle   = reward.accumulationProb * 360f;
        var intervalAngle = reward.probability * 360f;
        var fullRotate = UnityEngine.Random.Range(12, 18);
        // The target is 12 to 17 whole turns plus a point between 10% and 90% of the way through
        // the chosen segment, which keeps it clear of the edges. For a segment starting at 180
        // with width 108, the offset falls between 190.8 and 277.2 degrees.
        var endAngle = fullRotate * 360 + UnityEngine.Mathf.Lerp(baseAngle, baseAngle + intervalAngle, UnityEngine.Random.value * 0.8f + 0.1f);

        var angle = rouletteRotaterBase.localRotation.eulerAngles.z;
        // The first phase accelerates from the current angle to 40% of the target in 1.4 s. Both
        // tweens write the shared local angle, so the second phase picks up from where the first
        // stopped.
        DOTween.To(() => angle, (n) =>
        {
            angle = n;
            rouletteRotaterBase.localRotation = Quaternion.Euler(0f, 0f, n);
        }, endAngle * 0.4f, 1.4f)
        .SetEase(Ease.InQuad);

        // The second phase waits out the first phase's 1.4 s, then eases out to the full target
        // over 7 s. Only its completion shows the result and fires the reward's event.
        DOTween.To(() => angle, (n) =>
        {
            angle = n;
            rouletteRotaterBase.localRotation = Quaternion.Euler(0f, 0f, n);
        }, endAngle, 7f)
        .SetDelay(1.4f)
        .SetEase(Ease.OutExpo)
        .OnComplete(() =>
        {
            buttonAnimationCoroutine = StartCoroutine(ShowButtonAnimation(reward));
            reward.action.Invoke();
        });
    }

    IEnumerator ShowStartButtonAnimation()
    {
        yield return new WaitForSeconds(0.4f);
        StartSpinButton.gameObject.SetActive(true);
        // The button is pushed down 80 units and tweened up 80, ending at its resting position.
        StartSpinButton.transform.localPosition -= Vector3.up * 80f;
        StartSpinButton.transform
            .DOLocalMoveY(80f, 0.8f)
            .SetRelative()
            .SetEase(Ease.OutBack);
    }
    IEnumerator ShowButtonAnimation(RewardData reward)
    {
        RewardViewIcon.sprite = reward.icon;
        RewardViewIcon.gameObject.SetActive(false);
        // The name reads localized subText, a space, then localized text; the space is added only
        // when subText is non-empty.
        RewardViewName.text = LangLocalizer.Loc(reward.subText) + (string.IsNullOrEmpty(reward.subText) ? string.Empty : " ") + LangLocalizer.Loc(reward.text);
        RewardViewBase.gameObject.SetActive(true);
        RewardViewBase.localScale = Vector3.zero;
        // The panel grows from zero over 0.7 s, and the icon's grow starts 0.45 s later.
        RewardViewBase.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack);
        RewardViewIcon.gameObject.SetActive(true);
        RewardViewIcon.transform
            .DOScale(Vector3.one, 0.7f)
            .SetDelay(0.45f)
            .SetEase(Ease.OutBack);

        // The respin button appears 2.2 s after the result panel, and the end button one second
        // after that.
        yield return new WaitForSeconds(2.2f);

        ReSpinButton.transform.localScale = Vector3.zero;
        ReSpinButton.transform.DOScale(Vector3.one, 0.4f);
        ReSpinButton.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        EndButton.transform.localScale = Vector3.zero;
        EndButton.transform.DOScale(Vector3.one, 0.4f);
        EndButton.gameObject.SetActive(true);

        buttonAnimationCoroutine = null;
    }

    // roulette reward actions
    public void RewardOfAddLife()
    {
        player.LifeCount += 1;
        Debug.Log("roulette add life : " + player.LifeCount);
    }
    /// <summary>
    /// Reward action for experience: passes the multiplier to ScoreManager, then refreshes the rank
    /// gauge with the resulting Exp.
    /// </summary>
    public void RewardOfAddExp(float mul)
    {
        ScoreManager.Instance.AddExtExp(mul);
        RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp);
        Debug.Log("roulette add exp : " + ScoreManager.Instance.currentExp + "x" + mul);
    }
}
