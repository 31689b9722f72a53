/*
 * Points this transform along the swipe direction every frame during countdown and game, and
 * resets it to 135 degrees on title, matching the holder's starting rotation.
 */
using UnityEngine;
using UniRx;

public class InputDirector : MonoBehaviour
{
    [SerializeField]
    private Transform target;

    [SerializeField]
    private SwipeController input;

    void Start()
    {
        StateManager.Title.OnStart
            .Subscribe(_=>{
                this.transform.rotation = Quaternion.Euler(0, 135f, 0);
            });

        Observable.Merge(StateManager.CountDown.OnUpdate, StateManager.Game.OnUpdate)
            .Subscribe(_=>{
                this.transform.LookAt(this.transform.position + input.Direction);
            });
    }
}
