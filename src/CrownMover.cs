/*
 * Shows a crown on success. It is hidden at start and when the back state ends, pops in with an
 * elastic scale tween when success begins, and spins on fixed updates during the success, result
 * and roulette states.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

public class CrownMover : MonoBehaviour
{
    void Start()
    {
        this.gameObject.SetActive(false);
        
        StateManager.Back.OnEnd
            .Subscribe(_ => this.gameObject.SetActive(false));
            
        StateManager.Success.OnStart
            .Subscribe(_ => {
                this.gameObject.SetActive(true);
                this.transform.localScale = Vector3.zero;
                this.transform.DOScale(1, 1f).SetEase(Ease.OutElastic);
            });
            
        
        StateManager.Success.OnFixedUpdate
            .Subscribe(_ => this.Move());
            
        StateManager.Result.OnFixedUpdate
            .Subscribe(_ => this.Move());
            
        StateManager.RouletteUI.OnFixedUpdate
            .Subscribe(_ => this.Move());
    }

    private void Move()
    {
        // Time.deltaTime read inside a fixed update gives the fixed step length, so the spin stays
        // at 90 degrees per second.
        this.transform.Rotate(0, 90f * Time.deltaTime, 0);
    }
}
