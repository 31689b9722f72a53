/*
 * Runs one arena's shrink-or-break timeline over a round. Init collects the breakable parts once.
 * Reset runs at each match start: it restores the scale, part positions and colours, stops pending
 * breaks and works out the time per break. After that, each frame either shrinks the arena or
 * starts BreakPart coroutines, in collection order, which flash a part and then drop it.
 */
using HyperCasual;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Field : MonoBehaviour
{
    #region Spawn points
    [SerializeField]
    Transform SpawnPointParent = null;
    public Transform[] SpawnPoints
    {
        get
        {
            // Built from SpawnPointParent's children on the first read and then cached, so
            // children added later are not included.
            if (spawnPoints == null)
            {
                var c = SpawnPointParent.childCount;
                spawnPoints = new Transform[c];
                for (int i = 0; i < c; i++)
                {
                    spawnPoints[i] = SpawnPointParent.GetChild(i);
                }
            }
            return spawnPoints;
        }
    }

    Transform[] spawnPoints;
    #endregion

    #region Shrinking and breaking
    [SerializeField]
    Transform BreakablePartParent = null;
    List<Transform> BreakableParts = new List<Transform>();

    float timer;
    int currentIndex;
    float breakPerTime;
    Coroutine[] coroutines;

    public void Init()
    {
        // Walks children from the last down to index 1, so child 0 is never collected; with 5
        // children the parts are 4, 3, 2, 1.
        for (int i = BreakablePartParent.childCount - 1; i > 0; i--)
        {
            BreakableParts.Add(BreakablePartParent.GetChild(i));
        }

        // Sized by the child count, which is one more than the part count, so every part index
        // fits.
        coroutines = new Coroutine[BreakablePartParent.childCount];
    }

    public void Reset()
    {
        transform.localScale = Vector3.one;
        foreach (var t in BreakableParts)
        {
            // A fall from the previous round is stopped first, so it cannot move the part again.
            t.DOKill();
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            foreach (var mat in t.GetComponent<MeshRenderer>().materials)
            {
                mat.DOKill();
                mat.color = Color.white;
            }
        }

        timer = 0f;
        // Breaks are spread evenly over the round: 60 seconds over 4 parts gives one break every
        // 15 seconds.
        breakPerTime = SingletonMonoBehaviour<FieldManager>.Instance.TimeofOnePlay / BreakableParts.Count;
        for (int i = 0; i < coroutines.Length; i++)
        {
            if (coroutines[i] != null)
            {
                StopCoroutine(coroutines[i]);
                coroutines[i] = null;
            }
        }

        currentIndex = 0;
    }

    public void UpdateStatus()
    {
        // Shrinking stops once the x scale falls below 0.25.
        if (transform.localScale.x < 0.25f)
            return;
        // x and z lose 1/TimeofOnePlay per second, so with 60 seconds the scale falls from 1 to
        // 0.25 in 45 seconds.
        transform.localScale -= new Vector3(1f, 0f, 1f) / SingletonMonoBehaviour<FieldManager>.Instance.TimeofOnePlay * Time.deltaTime;
    }

    public void UpdateStatusForBreak()
    {
        timer += Time.deltaTime;

        // With 15 seconds per break, a timer of 31 gives index 2; the break of part 1 starts when
        // the index first reaches 2.
        var idx = Mathf.FloorToInt(timer / this.breakPerTime);

        if (idx >= BreakableParts.Count)
            return;
        // A break starts only when the index moves past currentIndex, so each part starts once,
        // and a frame long enough to skip an index leaves that part unstarted.
        if (idx > currentIndex)
        {
            this.coroutines[idx - 1] = StartCoroutine(BreakPart(idx - 1));
        }
        currentIndex = idx;
    }

    IEnumerator BreakPart(int idx)
    {
        // Sinks the part slightly at once, then flashes it red twice over 2.4 seconds before it
        // falls.
        BreakableParts[idx].position -= Vector3.up * 0.01f;
        var render = BreakableParts[idx].GetComponent<MeshRenderer>();
        render.materials[0].DOColor(Color.red + Color.gray, 0.6f);
        render.materials[1].DOColor(Color.red + Color.gray, 0.6f);
        yield return new WaitForSeconds(0.6f);
        render.materials[0].DOColor(Color.white, 0.6f);
        render.materials[1].DOColor(Color.white, 0.6f);
        yield return new WaitForSeconds(0.6f);
        render.materials[0].DOColor(Color.red + Color.gray, 0.6f);
        render.materials[1].DOColor(Color.red + Color.gray, 0.6f);
        yield return new WaitForSeconds(0.6f);
        render.materials[0].DOColor(Color.white, 0.6f);
        render.materials[1].DOColor(Color.white, 0.6f);
        yield return new WaitForSeconds(0.6f);
        // Falls to world y -20 over 4 seconds, easing in; Reset kills this tween and puts the part
        // back.
        BreakableParts[idx].DOMoveY(-20f, 4f).SetEase(Ease.InQuad);

        // Clears the slot so Reset does not try to stop a coroutine that has already finished.
        coroutines[idx] = null;
    }
    #endregion
}
