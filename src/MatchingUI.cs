/*
 * Plays the matching screen before the countdown. Start pre-builds one hidden card and one hidden
 * "joined" label per player. On matching start, the screen either resets and shows itself or, when
 * the setting disables it, skips straight to countdown. Two frames later, the player and each
 * active enemy are parented into cards in join order. A coroutine then reveals the cards one by
 * one at random intervals and finally shifts to countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class MatchingUI : MonoBehaviour
{
  [SerializeField] private BallHolderController Player = null;
  [SerializeField] private Transform matchingPlayersBase = null;
  [SerializeField] private Transform matchingPlayerObj = null;
  [SerializeField] private Transform joinedPlayerNameBase = null;
  [SerializeField] private Text joinedPlayerNameText = null;
  private List<Transform> matchingPlayerUIs = new List<Transform>();
  private List<Text> joinedPlayerNames = new List<Text>();
  /// <summary>
  /// Next free slot in matchingPlayerUIs and joinedPlayerNames; reset on each matching start and
  /// advanced by AddEnemy.
  /// </summary>
  private int joinedIndex = 0;

  [Space]
  [SerializeField] private Text textMatching = null;

  private void Start()
  {
    this.gameObject.SetActive(false);
    textMatching.text = LangLocalizer.Loc("matching.title");

    this.InitUI(GameRuleController.Instance.PlayerNum);

    StateManager.Matching.OnStart.Subscribe(_ =>
    {
      if (!SettingManager.Instance.EnableMatchingUI)
      {
        StateManager.Instance.ShiftTo(StateManager.CountDown);
        this.gameObject.SetActive(false);
        return;
      }
      joinedIndex = 0;
      this.gameObject.SetActive(true);
    });

    // Frame 待ち
    StateManager.Matching.OnStart.DelayFrame(2).Subscribe(_ =>
    {
      // Checked again because this delayed subscription still fires when the first one has already
      // skipped to countdown.
      if (!SettingManager.Instance.EnableMatchingUI) return;
      // The player is added first, so it takes slot 0, which the animation reveals without
      // waiting.
      this.AddEnemy(Player, true);
      foreach (var enemy in GameRuleController.Instance.ActiveEnemies)
      {
        this.AddEnemy(enemy);
      }

      StartCoroutine(StartMatchingAnimation());
    });

    StateManager.Matching.OnEnd.Subscribe(_ =>
    {
      this.gameObject.SetActive(false);
    });
  }

  private void InitUI(int playerNum)
  {
    for (int i = 0; i < playerNum; i++)
    {
      var playerUI = Instantiate(this.matchingPlayerObj, this.matchingPlayersBase);
      var playerName = Instantiate(this.joinedPlayerNameText, this.joinedPlayerNameBase);

      playerUI.gameObject.SetActive(false);
      playerName.gameObject.SetActive(false);
      this.matchingPlayerUIs.Add(playerUI);
      this.joinedPlayerNames.Add(playerName);
    }
  }

  private void AddEnemy(BallHolderController enemy, bool isPlayer = false)
  {
    var playerUI = this.matchingPlayerUIs[joinedIndex];
    playerUI.GetComponentInChildren<Image>().sprite = RankIcons.Instance.GetImageFromIdx(enemy.Rank);
    // Passing false makes the local position, rotation and scale set next relative to the card;
    // player and enemies get mirrored yaw (150 versus -150).
    enemy.transform.SetParent(playerUI.transform, false);
    enemy.transform.localPosition = new Vector3(0, 60, -50);
    enemy.transform.localRotation = isPlayer ? Quaternion.Euler(10f, 150f, -5f) : Quaternion.Euler(10f, -150f, 5f);
    enemy.transform.localScale = Vector3.one * 40f;
    enemy.gameObject.SetActive(true);

    // Flattened almost to nothing, and its label hidden, so the card stays unseen until the
    // animation opens it.
    playerUI.localScale = new Vector3(1, 0.001f, 0.001f);
    this.joinedPlayerNames[joinedIndex].text = LangLocalizer.Loc("matching.joined", enemy.PlayerName);
    this.joinedPlayerNames[joinedIndex].gameObject.SetActive(false);
    joinedIndex++;
  }

  private IEnumerator StartMatchingAnimation()
  {
    yield return new WaitForEndOfFrame();

    // 1人目は強制的に再生する
    this.matchingPlayerUIs[0].localScale = new Vector3(1f, 0f, 0.4f);
    this.matchingPlayerUIs[0].DOScaleY(1f, 0.2f).SetEase(Ease.OutBack);

    this.matchingPlayerUIs[0].gameObject.SetActive(true);
    this.joinedPlayerNames[0].gameObject.SetActive(true);

    int i = 1;
    // Runs over every built slot (PlayerNum), not over joinedIndex.
    while (i < this.matchingPlayerUIs.Count)
    {
      // Squaring a uniform value biases waits toward short ones: 0.5 gives 0.25 × 1.4 + 0.01 =
      // 0.36 s, within a range of 0.01 to 1.41 s.
      float f = UnityEngine.Random.value;
      f *= f;
      yield return new WaitForSeconds(f * 1.4f + 0.01f);

      this.matchingPlayerUIs[i].localScale = new Vector3(1, 0.001f, 0.4f);
      this.matchingPlayerUIs[i].DOScaleY(1f, 0.2f).SetEase(Ease.OutBack);

      this.matchingPlayerUIs[i].gameObject.SetActive(true);
      this.joinedPlayerNames[i].gameObject.SetActive(true);
      i++;
    }

    // 参加完了宣言
    yield return new WaitForSeconds(1.3f);

    // Reached 1.3 s after the last card appears.
    StateManager.Instance.ShiftTo(StateManager.CountDown);
  }
}
