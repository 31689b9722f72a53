/*
 * Runs the in-game HUD: name labels over every player, direction guides toward enemies, a kill
 * counter and a rising "+N" pop-up on each kill. Start creates one name anchor per player and one
 * fewer direction guide. The HUD shows from countdown until title, loss or success. One frame
 * after the countdown begins, anchors and guides are bound to the player and the active enemies,
 * and guides are repositioned on every fixed update during countdown and game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class InGameUI : HyperCasual.SingletonMonoBehaviour<InGameUI>
{
  [SerializeField] private NameAnchor nameAnchorPrefab;
  [SerializeField] private DirectionGuide directionGuidePrefab;
  [SerializeField] private BallHolderController player = null;
  [SerializeField] private Camera Camera = null;
  [SerializeField] private Text scaleUpText = null;
  [SerializeField] private Text killCountText = null;
  /// <summary>
  /// Rest position of the pop-up, captured in Start; each kill snaps the text back here before
  /// animating it.
  /// </summary>
  private Vector3 scaleupTextDefPos;

  private List<NameAnchor> enemyNameList = new List<NameAnchor>();
  private List<DirectionGuide> dirGuideList = new List<DirectionGuide>();

  private void Start()
  {
    gameObject.SetActive(false);
    scaleupTextDefPos = scaleUpText.transform.position;

    StateManager.Title.OnStart.Subscribe(_ => {
      gameObject.SetActive(false);
    });

    //ゲームがタイトルから遷移したら表示する
    StateManager.CountDown.OnStart.Subscribe(_ =>
    {
      gameObject.SetActive(true);
    });

    // Index 0 goes to the player, so enemy k uses anchor k+1 and guide k; with PlayerNum 4 and
    // three enemies, anchors 0–3 and guides 0–2 are filled.
    StateManager.CountDown.OnStart.DelayFrame(1).Subscribe(_ => {
      int i = 0;

      enemyNameList[i].Camera = Camera;
      enemyNameList[i++].SetPlayer(player);
      foreach(var enemy in GameRuleController.Instance.ActiveEnemies) {
        enemyNameList[i].SetPlayer(enemy);
        dirGuideList[i-1].Init(enemy, UnityEngine.Random.ColorHSV());
        i++;
      }
    });

    StateManager.CountDown.OnFixedUpdate.Subscribe(_ => {
      foreach (var d in dirGuideList) {
        d.UpdatePosition();
      }
    });

    StateManager.Game.OnFixedUpdate.Subscribe(_ => {
      foreach (var d in dirGuideList) {
        d.UpdatePosition();
      }
    });

    //死亡時UI非表示
    StateManager.LosePlayer.OnStart.Subscribe(_ => {
      gameObject.SetActive(false);
    });

    StateManager.Success.OnStart.Subscribe(_ => {
      gameObject.SetActive(false);
    });

    //生成
    for (int i = 0; i < GameRuleController.Instance.PlayerNum; i++) {
      var name = Instantiate(nameAnchorPrefab, transform);
      name.Camera = Camera;
      enemyNameList.Add(name);
    }

    for (int i = 0; i < GameRuleController.Instance.PlayerNum - 1; i++) {
      var dir = Instantiate(directionGuidePrefab, transform);
      dir.camera = Camera;
      dirGuideList.Add(dir);
    }

    // scale up の表示を死ぬたびに行う
    player.OnKillPlayer += (count) =>
    {
      // The previous kill's rise and delayed hide are stopped first.
      scaleUpText.transform.DOKill();
      scaleUpText.transform.position = scaleupTextDefPos;
      scaleUpText.gameObject.SetActive(true);
      // The count is shown plus one, so a count of 0 displays "+1".
      scaleUpText.text = "+" + (count + 1);

      // Rises 30 units in world Y over 0.2 s, since the rest position was read from
      // transform.position.
      scaleUpText.transform.DOMoveY(scaleupTextDefPos.y + 30, 0.2f).SetEase(Ease.OutExpo).OnComplete(()=>
      {
          // Targeting the delayed call at the transform is what lets the DOKill above reach it, so
          // an old hide cannot fire partway through a new pop-up.
          DOVirtual.DelayedCall(1f, () =>
        {
          scaleUpText.transform.position = scaleupTextDefPos;
          scaleUpText.gameObject.SetActive(false);
        }).SetTarget(scaleUpText.transform);
      });
    };

    ScoreManager.Instance.OnUpdateKillPerOneGame.Subscribe(count =>
    {
      killCountText.text = "Kill:" + count;
    });
  }
}
