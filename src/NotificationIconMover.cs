/*
 * Pulses a notification icon. It grows to 1.4 over 0.6 seconds, bounces back to 1 over one second,
 * then pauses, repeating every 3.6 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class NotificationIconMover : MonoBehaviour {

	/// <summary>
	/// Unity stops coroutines when the object is disabled, so each enable restarts the loop from
	/// scale 1.
	/// </summary>
	private void OnEnable()	{
		transform.localScale = Vector3.one;
		StartCoroutine(Animation());

	}
	IEnumerator Animation() {
		while (true) {
			transform.DOScale(1.4f, 0.6f).SetEase(Ease.OutQuad);
			yield return new WaitForSeconds(0.6f);
			transform.DOScale(1, 1).SetEase(Ease.OutBounce);
			yield return new WaitForSeconds(3f);
		}
	}



}
