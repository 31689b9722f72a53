/*
 * Visual skin attached to a holder. RegisterController parents it under the controller and hooks
 * trail handling to the controller's events. One trail per anchor is rented from a pool at each
 * countdown start. A knock casts the trails off and rents fresh ones, landing sets their time, and
 * death or destroy casts all of them off. Body colour goes through a material index, and a
 * negative index turns SetColor into a no-op.
 */
using HyperCasual;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class Model : MonoBehaviour
{
    [SerializeField]
    private List<Transform> trailAnchors;

    [SerializeField]
    private int bodyMaterialIndex = 0;

    [SerializeField]
    private float trailWidth = 0.1f;

    private BallHolderController controller;

    private List<TrailForPool> trails = new List<TrailForPool>();

    private IDisposable rxEvent;

    public void SetColor(Color color)
    {
        if(bodyMaterialIndex < 0) return;

        this.GetComponent<Renderer>().materials[bodyMaterialIndex].color = color;
    }

    public Color GetColor()
    {
        // A negative index reads material 0 instead, or returns black when there is no renderer.
        if(bodyMaterialIndex < 0)
        {
            var renderer = GetComponent<Renderer>();

            if(renderer == null)
                return Color.black;

            return renderer.materials[0].color;
        }
            return this.GetComponent<Renderer>().materials[bodyMaterialIndex].color;
        }

    public void RegisterController(BallHolderController controller)
    {
        this.controller = controller;    
        base.transform.SetParent(controller.transform, false);

        controller.OnJumping += this.CastOffTrail;
        controller.OnLanding += this.ReactiveTrail;
        controller.OnDead += this.returnAllTrail;
        
        // Kept in a local so the same delegate can be removed on destroy. The width follows the
        // controller's scale x at the moment the event fires.
        Action<int> widenTrails = _ => {
            foreach (var item in trails)
            {
                item.startWidth = trailWidth * controller.transform.localScale.x;
            }
        };
        controller.OnKillPlayer += widenTrails;

        // Unhooks all four handlers when the model is destroyed, so a replaced skin stops reacting
        // to the controller.
        this.gameObject.OnDestroyAsObservable()
            .Subscribe(_ =>
            {
                controller.OnJumping -= this.CastOffTrail;
                controller.OnLanding -= this.ReactiveTrail;
                controller.OnDead -= this.returnAllTrail;
                controller.OnKillPlayer -= widenTrails;
            });

        // The previous round's trails went back to the pool when its result ended.
        rxEvent =
            StateManager.CountDown.OnStart
            .Subscribe(_=> { trails.Clear(); this.SetTrail(); });
    }

    private void SetTrail()
    {
        foreach (var item in trailAnchors)
        {
            var trail = SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool.Rent();
            trail.transform.position = item.position;
            trail.Init(0, item, SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool);
            // Multiplication binds before ??, so with no controller the whole product is null and
            // the width becomes 1, not trailWidth.
            trail.startWidth = trailWidth * controller?.transform.localScale.x ?? 1;
            trails.Add(trail);
        }
    }

    private void CastOffTrail(Vector3 blowDir)
    {
        foreach (var item in trails)
        {
            item.CastOffTrail(6);
        }

        // Emptying the list means cast-off trails are no longer widened or retimed by this model.
        trails.Clear();
        this.SetTrail();
    }
    
    private void returnAllTrail()
    {
        foreach (var item in trails)
        {
            item.CastOffTrail(6);
        }

        trails.Clear();
    }
    
    private void ReactiveTrail()
    {
        foreach (var item in trails)
        {
            // Sets the time of each current trail to 5 on landing.
            item.time = 5;
        }
    }

    private void OnDestroy()
    {
        returnAllTrail();
        // Disposes the countdown subscription, the only one stored in rxEvent.
        rxEvent?.Dispose();
    }
}
