/*
 * Drives the Ready/Go overlay across the move from countdown into the game, using StateManager
 * event streams. When the countdown starts, it resets the panel, shows it and the tutorial viewer,
 * and pops in the Ready text. A second subscription to the same stream shifts the state machine to
 * Game two seconds later. When the game starts, Ready is swapped for a popping Go text, and a
 * one-second delayed subscription then hides Go and the whole panel.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CountDownUI : MonoBehaviour
{

  [SerializeField] private Transform ReadyText;
  [SerializeField] private GameObject GoText;
  [SerializeField] private GameObject TutorialViewer;

  [Space]
  [SerializeField] private Text textReady = null;
  [SerializeField] private Text textGo = null;

  //フラグカウント
  private int flagcount = 0;

  private void Start()
  {
    // Hidden at startup; the countdown subscription below shows it again.
    this.gameObject.SetActive(false);

    textReady.text = LangLocalizer.Loc("countdown.ready");
    textGo.text = LangLocalizer.Loc("countdown.go");
    //ゲームがタイトルから遷移したらReadyを表示する
    StateManager.CountDown.OnStart.Subscribe(_ =>
    {
      flagcount = 0;

      gameObject.SetActive(true);
      TutorialViewer.SetActive(true);

      GoText.SetActive(false);
      ReadyText.gameObject.SetActive(true);
      ReadyText.localScale = Vector3.one * 0.1f;

      // Starting at a tenth of full size, the text grows to 1 over 0.7 s, with OutBack
      // overshooting slightly before it settles.
      ReadyText.DOScale(1, 0.7f)
        .SetEase(Ease.OutBack);
    });

    //2秒後ゲーム開始
    StateManager.CountDown.OnStart.Delay(TimeSpan.FromSeconds(2))
        .Subscribe(_ =>
        {
          // The delay runs from the countdown start, so Go replaces Ready about two seconds after
          // Ready appears.
          StateManager.Instance.ShiftTo(StateManager.Game);
        });

    //ゲーム開始時にGoを表示する
    StateManager.Game.OnStart
      .Subscribe(_ =>
      {
        ReadyText.gameObject.SetActive(false);
        GoText.SetActive(true);
        GoText.transform.localScale = Vector3.one * 0.1f;

        GoText.transform.DOScale(1, 0.3f)
          .SetEase(Ease.OutBack);
      });

    //1秒後GOを消す
    StateManager.Game.OnStart.Delay(TimeSpan.FromSeconds(1))
    .Subscribe(_ =>
    {
      GoText.SetActive(false);
      this.gameObject.SetActive(false);
    });


  }
}
