/*
 * Drives a pooled particle effect. Play restarts each listed particle system, records the owning
 * pool and an optional transform to follow, and Update hands the object back to that pool once its
 * timer passes the delete time. Entering the title state also returns it.
 */
using UniRx;
using UnityEngine;


[RequireComponent(typeof(ParticleSystem))]
public class ParticleForPool : MonoBehaviour
{
  private ComponentPool<ParticleForPool> pool;
  public  ParticleSystem[] particles;
  private Transform target;
  private float time = 0.0f;
  private float deleteTime;
  private bool isFirstStart = true;

  void OnEnable()
  {
    // OnEnable runs again each time the object is reused, so the flag stops the title subscription
    // from being added more than once.
    if (!isFirstStart) return;
    isFirstStart = false;

    if (particles[0] == null) particles[0] = GetComponent<ParticleSystem>();

    StateManager.Title.OnStart.Subscribe(_ =>
    {
      if(pool != null) pool.Return(this);
    });
  }


  // Update is called once per frame
  void Update()
  {
    // Checked before deltaTime is added; with a delete time of 2, the return happens on the first
    // frame where the accumulated time exceeds 2.
    if (time > deleteTime) if (pool != null) pool.Return(this);
    time += Time.deltaTime;

    if (target != null) transform.position = target.transform.position;

  }

  public void Play(float deleteTime, ComponentPool<ParticleForPool> pool, Transform target)
  {
    if (particles[0] == null) particles[0] = GetComponent<ParticleSystem>();
    time = 0f;
    this.deleteTime = deleteTime;
    this.pool = pool;
    this.target = target;
    foreach (var particle in particles)
    {
      particle.Stop();
      particle.Play();
    }
  }
}
