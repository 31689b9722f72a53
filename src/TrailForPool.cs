/*
 * Keeps a pooled trail attached to an anchor. Init sets the trail length and anchor with an
 * effectively endless timer. CastOffTrail detaches the trail and starts a countdown, and Update
 * returns it to the pool once that countdown passes. The end of the result state also clears and
 * returns it.
 */
using UniRx;
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailForPool : MonoBehaviour
{
  private ComponentPool<TrailForPool> pool;
  private TrailRenderer trail;
  private Transform target;
  private float lifetime;
  private float deleteTime;
  public float startWidth { get {return trail.startWidth;} set {trail.startWidth = value;}}
  public float time { get {return trail.time;} set {trail.time = value;} }

  private bool isFirstStart = true;
  // Use this for initialization
  void OnEnable()
  {
    // Keeps the state subscriptions from being added again each time the pooled object is
    // re-enabled.
    if (!isFirstStart) return;
    isFirstStart = false;
    trail = GetComponent<TrailRenderer>();

    StateManager.Result.OnEnd.Subscribe(_ =>
    {
      trail.time = 0;
      if (pool != null) pool.Return(this);
    });
    
    StateManager.Game.OnStart.Subscribe(_ =>
    {
      trail.time = 5f;
    });
  }

  // Update is called once per frame
  void Update()
  {
    if (lifetime > deleteTime)
    {
      // Setting time to 0 clears the drawn trail before the object goes back to the pool.
      trail.time = 0;
      if (pool != null) pool.Return(this);
    }
    lifetime += Time.deltaTime;

    if(target != null)transform.position = target.transform.position;
  }

  public void Init(float lifetime, Transform anchor, ComponentPool<TrailForPool> pool)
  {
    if (trail == null) trail = GetComponent<TrailRenderer>();
    // A huge limit so the trail is never returned while still attached; CastOffTrail replaces it
    // with the real delay.
    deleteTime = 100000000;
    trail.time = lifetime;
    this.lifetime = 0;
    this.pool = pool;
    target = anchor;
  }

  public void CastOffTrail(float deletetime)
  {
    target = null;
    deleteTime = deletetime;
    lifetime = 0;
  }
}
