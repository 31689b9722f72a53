/*
 * Logs an error each time the GameObject it is attached to is destroyed.
 */
using UnityEngine;

public class FindDestroy : MonoBehaviour
{
  void OnDestroy()
  {
    Debug.LogError("OnDestroy!");
  }
}
