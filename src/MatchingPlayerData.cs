/*
 * Holds a player model on a matching screen and animates the panel's appearance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class MatchingPlayerData : MonoBehaviour {

	[SerializeField] Image rankIcon;

	public MatchingPlayerData() {

	}


	public void SetModel(Model modelInstance) {
		modelInstance.transform.SetParent(this.transform);
		// The model's world position is set after parenting, not its local position.
		modelInstance.transform.position = new Vector3(0, 80f, -50);
		modelInstance.transform.rotation = Quaternion.Euler(4f, 145f, -4f);
		modelInstance.transform.localScale = new Vector3(60f, 60f, 60f);
	}

	public void Open() {

		// The panel collapses to zero height, then grows back with a slight overshoot over 0.2
		// seconds.
		transform.localScale = new Vector3(1f, 0f, 1f);
		transform.DOScaleY(1f, 0.2f).SetEase(Ease.OutBack);
	}
}
