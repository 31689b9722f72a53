/*
 * Flies an object in two tweens: a quick eased burst to a random point within startCircleDistance
 * of the start, then a straight move to the goal. After that OnComplete fires and the object
 * destroys itself.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class StarAnimation : MonoBehaviour
{
  
  public event Action OnComplete;

  [SerializeField] float startCircleDistance = 100.0f;
  
  public void Play(Vector3 start, Vector3 goal)
  {
    transform.position = start;
    var offset = UnityEngine.Random.insideUnitCircle * startCircleDistance;
    transform.DOMove(start + new Vector3(offset.x, offset.y), 0.35f)
    .SetEase(Ease.OutExpo)
    .OnComplete(() =>
    {
      transform.DOMove(goal, 0.25f)
      .OnComplete(() =>
      {
         OnComplete?.Invoke();
         Destroy(gameObject);
      });
    });
  }

    public void PlayLocal(Vector3 start, Vector3 goal)
  {
    transform.localPosition  = start;
    var offset = UnityEngine.Random.insideUnitCircle * startCircleDistance;
    // SetRelative makes the random offset a shift from the current local position, matching the
    // world-space version; the move to the goal is absolute in local space.
    transform.DOLocalMove(new Vector3(offset.x, offset.y), 0.35f)
    .SetEase(Ease.OutExpo)
    .SetRelative()
    .OnComplete(() =>
    {
      transform.DOLocalMove(goal, 0.25f)
      .OnComplete(() =>
      {
         OnComplete?.Invoke();
         Destroy(gameObject);
      });
    });
  }
}
