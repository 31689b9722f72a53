/*
 * One row of a result ranking. It shows a background sprite that marks the local player, the place
 * text, the name, the rank icon and the experience. Reset blanks the row and hides the icon with a
 * transparent colour. SetIcon makes the icon visible again in opaque white.
 */
using HyperCasual;
using UnityEngine;
using UnityEngine.UI;
public class Order : MonoBehaviour {
	[SerializeField] Sprite BaseImageForPlayer;
	[SerializeField] Sprite BaseImageForEnemy;
	[SerializeField] Image Base;
	[SerializeField] Text orderText;
	[SerializeField] Image rankIcon;
	[SerializeField] Text playerName;
	[SerializeField] Text expText;


	public Vector3 StarPos {
		get {
			// Sums the exp text's local position and the row's own local position.
			return expText.transform.localPosition + transform.localPosition;
		}
	}
	public void Reset() {
		Base.sprite = BaseImageForEnemy;
		playerName.text = string.Empty;
		expText.text = string.Empty;
		// Setting alpha 0 hides the icon without clearing its sprite.
		rankIcon.color = new Color( 0, 0, 0, 0);
	}

	public void SetIsPlayer() {
		this.Base.sprite = this.BaseImageForPlayer;
		rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(ScoreManager.Instance.Rank);
	}

	public void SetOrder(int order, Color color) {
		// Fourth place and below always get white text, so the caller's colour applies only to the
		// top three.
		if (4 <= order) {
			color = Color.white;
		}
		orderText.text = ResultUI.NumToOrderText(order);
		orderText.color = color;
	}

	public void SetName(string name) {
		playerName.text = name;
	}

	public void SetIcon(int rank) {
		rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
		rankIcon.color = Color.white;
	}

	public void SetExp(int exp) {
		expText.text = exp.ToString();
	}

}
