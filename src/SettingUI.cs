/*
 * Shows the settings panel only while the SettingUI state is active and sends the back button to
 * the Title state. It also hands the vibration toggle and the quality tab their values from
 * SettingManager, so both controls work on those shared settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using DG.Tweening;
using HyperCasual;

public class SettingUI : MonoBehaviour
{
    [SerializeField] Button BackButton = null;
    [SerializeField] EffectButtonToggle VibrationButton = null;
    [SerializeField] ButtonTabController QualityTab = null;

    void Start()
    {
        base.gameObject.SetActive(false);
        StateManager.SettingUI.OnStart.Subscribe(_ => { base.gameObject.SetActive(true);  });
        StateManager.SettingUI.OnEnd  .Subscribe(_ => { base.gameObject.SetActive(false); });

        BackButton.onClick.AddListener(() => { StateManager.Instance.ShiftTo(StateManager.Title); });

        VibrationButton.Init(SettingManager.Instance.RPEnableVibration);
        QualityTab     .Init(SettingManager.Instance.RPRenderQuality);
    }
}
