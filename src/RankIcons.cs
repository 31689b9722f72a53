/*
 * Returns a rank sprite by index, clamped to the array: with five icons, rank 7 shows the fifth
 * and -1 the first.
 */
using HyperCasual;
using UnityEngine;

public class RankIcons : SingletonMonoBehaviour<RankIcons>
{
  [SerializeField] Sprite[] rankIcons;
  
  public Sprite GetImageFromIdx(int rank)
  {
    return rankIcons[Mathf.Clamp(rank, 0, rankIcons.Length - 1)];
  }
}
