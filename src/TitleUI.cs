/*
 * Runs the title screen: it localizes its labels, loads the saved player name, and shows or hides
 * the title objects as StateManager changes state. When the title state starts, it shows a
 * life-saver indicator if the player already has a life. Otherwise it may show a button that plays
 * a rewarded ad to grant one. The buttons shift the state machine to matching, skins or settings.
 */
using System;
using DG.Tweening;
using HyperCasual;
using HyperCasual.Storages;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TitleUI : SingletonMonoBehaviour<TitleUI>
{
  [SerializeField] BallHolderController Player;
  [SerializeField] InputField PlayerNameField;
  [SerializeField] Image Blind;
  [SerializeField] GameObject TitleScene;
  [SerializeField] GameObject hasNewSkinIcon;
  [SerializeField] Button OpenSettingButton;
  [SerializeField] Button PreviousRewardButton;
  [SerializeField] GameObject ExtendLifeViewer;

  [Space]
  [SerializeField] Text textGetLifeSaver;

  [SerializeField] Text textStartButton;
  [SerializeField] Text textSkinButton;
  [SerializeField] Text textNameFieldPlaceHolder;
  
  /// <summary>
  /// Set in Start and reused by OnChangedName, so OnChangedName must not run before Start.
  /// </summary>
  private KeyValueStore dataStore;
  
  void Start()
  {
    
    // The blind stays up until the title state starts, where it is hidden.
    Blind.gameObject.SetActive(true);
    TitleScene.SetActive(true);
    textGetLifeSaver.text = LangLocalizer.Loc("title.getlifesaver");
    textGetLifeSaver.enabled = false;
    textStartButton.text = LangLocalizer.Loc("title.start");
    textSkinButton.text = LangLocalizer.Loc("title.selectskin");
    textNameFieldPlaceHolder.text = LangLocalizer.Loc("title.nickname");

    // The stored name is copied into both the player and the input field, so the two start out
    // matching.
    dataStore = KeyValueStore.Get("DefaultKVS");
    Player.PlayerName = dataStore.Get<string>("PlayerName");
    PlayerNameField.text = Player.PlayerName;
      StateManager.Title.OnStart.Subscribe(_ =>
    {
      TitleScene.SetActive(true);
      Blind.gameObject.SetActive(false);
      gameObject.SetActive(true);
      hasNewSkinIcon.SetActive(SingletonMonoBehaviour<SkinUI>.Instance.HasUnusedSkin);
      bool hasLifeSaver = Player.LifeCount > 0;
      // The ad button appears only when the player has no life saver and the setting allows it, so
      // it is never shown together with the life viewer.
      PreviousRewardButton.gameObject.SetActive(!hasLifeSaver && SingletonMonoBehaviour<SettingManager>.Instance.EnablePrevLifeSaverReward);
      ExtendLifeViewer.SetActive(hasLifeSaver);

      if (hasLifeSaver)
      {
        // Starts the viewer one unit above its resting spot and eases it back down with a slight
        // overshoot.
        var goal = ExtendLifeViewer.transform.position;
        ExtendLifeViewer.transform.position = goal + Vector3.up;
        ExtendLifeViewer.transform.DOMoveY(goal.y, 1.2f).SetEase(Ease.OutBack);
      }
    });

    StateManager.Matching.OnStart.Subscribe(_ =>
    {
      gameObject.SetActive(false);
    });

    StateManager.CountDown.OnStart.Subscribe(_ =>
    {
      TitleScene.SetActive(false);
    });

    OpenSettingButton.onClick.AddListener(() =>
    {
      SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.SettingUI);
    });
    
    PreviousRewardButton.onClick.AddListener(() =>
    {
      SingletonMonoBehaviour<AdController>.Instance.ShowRewardWhenGetExtendLife(() =>
      {
        // Checked again inside the reward callback, so a life is added only if the player still
        // has none.
        if (Player.LifeCount == 0)
        {
          var goal = ExtendLifeViewer.transform.position;
          ExtendLifeViewer.transform.position = goal + Vector3.up;
          ExtendLifeViewer.SetActive(true);
          ExtendLifeViewer.transform.DOMoveY(goal.y, 1.2f).SetEase(Ease.OutBack);

          Player.LifeCount++;
          PreviousRewardButton.gameObject.SetActive(false);
        }
      }, () =>
      {
        //nothnig to do.
      });
    });

    PreviousRewardButton.transform.DOMoveY(-100f, 0.1f);
  }

  public void OnClickStartButton()
  {
    SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Matching);
  }


  /// <summary>
  /// Saves every name change at once to the key-value store and, when the setting allows, also
  /// sends it as an event.
  /// </summary>
  public void OnChangedName()
  {
    Player.PlayerName = PlayerNameField.text;
    dataStore.Set("PlayerName", Player.PlayerName);

    // 닉네임 수집
    if (SingletonMonoBehaviour<SettingManager>.Instance.EnableCollectName)
      SnowballEventManager.SendEventCollectPlayerName(PlayerNameField.text);    
  }


  public void OnClickSkinButton()
  {
    SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.SkinUI);
  }


}
