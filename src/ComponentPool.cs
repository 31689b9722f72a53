/*
 * Pools Unity components by cloning one prefab whenever UniRx's ObjectPool needs a new instance,
 * and parents each clone under a fixed transform.
 */
using UniRx.Toolkit;
using UnityEngine;

public class ComponentPool<T> : ObjectPool<T> where T : Component
{
  private readonly T prefab;
  private readonly Transform parentTransform;

  public ComponentPool(Transform parentTransform, T prefab)
  {
    this.parentTransform = parentTransform;
    this.prefab = prefab;
  }

  protected override T CreateInstance()
  {
    var instance = Object.Instantiate(prefab);
    instance.transform.SetParent(parentTransform);
    return instance;
  }
}
