/*
 * Plays the success screen. When the Success state starts, it fires the confetti, shows the panel
 * and brings the header in over 0.4 s, fading it from transparent while shrinking it from three
 * times its size. A second subscription on the same start stream moves to the Result state three
 * seconds later. The panel hides when Success ends, but the confetti keeps playing until the Title
 * state starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UniRx;
using HyperCasual;

public class SuccessUI : MonoBehaviour
{
    [SerializeField] ParticleSystem Confetti = null;
    [SerializeField] CanvasGroup    HeaderCanvasGroup  = null;
    [SerializeField] Transform      HeaderTransform    = null;

    void Start()
    {
        base.gameObject.SetActive(false);
        StateManager.Success.OnStart
            .Subscribe(_ =>
            {
                Confetti.Play();

                base.gameObject.SetActive(true);

                HeaderCanvasGroup.alpha = 0f;
                HeaderTransform.localScale = Vector3.one * 3f;
                HeaderCanvasGroup
                    .DOFade(1f, 0.4f)
                    .SetEase(Ease.OutCubic);
                HeaderTransform
                    .DOScale(1f, 0.4f)
                    .SetEase(Ease.OutQuad);
            });
        StateManager.Success.OnStart
            .Delay(TimeSpan.FromSeconds(3f))
            .Subscribe(_ =>
            {
                StateManager.Instance.ShiftTo(StateManager.Result);
            });
        StateManager.Success.OnEnd
            .Subscribe(_ =>
            {
                base.gameObject.SetActive(false);
            });
        StateManager.Title.OnStart
            .Subscribe(_ =>
            {
                Confetti.Stop();
            });
    }
}
