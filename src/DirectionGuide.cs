/*
 * Pins a labelled arrow to the screen edge, pointing toward a target player who is off screen.
 * Init must run before UpdatePosition. A missing or dead target parks the arrow far off screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionGuide : MonoBehaviour {
	public Camera camera;
	[SerializeField] Text nameText;
	BallHolderController target;
	public DirectionGuide() {

	}
	public void Init(BallHolderController player, Color color) {
		target = player;
		nameText.text = string.Format("▲\n{0}", player.PlayerName);
		nameText.color = color;

	}

	public void UpdatePosition() {
		if (target == null || target.isDead) {
			transform.position = Vector3.one * -10000;
			return;
		}
		Vector2 pos = RectTransformUtility.WorldToScreenPoint(camera, target.transform.position);

		// 自機からターゲットへの角度を求める
		float angle = Mathf.Atan2(-pos.x + Screen.width * 0.5f, pos.y - Screen.height * 0.5f);

		// When the target is visible no guide is needed, so the arrow is moved away. Otherwise it
		// is clamped onto the screen border.
		if (0 < pos.x && pos.x < Screen.width && 0 < pos.y && pos.y < Screen.height ) {
			pos.x = -1000;
			pos.y = -1000;
		} else {
			pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
			pos.y = Mathf.Clamp(pos.y, 0, Screen.height);
		}


		// 自機の座標をポインターの座標に設定
		transform.position = pos;

		// 自機のy軸をターゲットに向けた回転量Rが求まるのでそれを自機に反映
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle * Mathf.Rad2Deg);

	}

}
