/*
 * Keeps a player's name and rank icon floating above that player on screen. Start subscribes
 * updatePos to the late-update streams of the countdown, game, lose-player and result states, so
 * the label follows only during those states. SetPlayer supplies the player and fills the name and
 * icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class NameAnchor : MonoBehaviour {
	public Camera Camera;
	[SerializeField] Text text;
	[SerializeField] Image rankIcon;
	BallHolderController Player;
	Transform Target;

	private void Start() {

		StateManager.CountDown.OnLateUpdate
			.Subscribe((_) => {
				updatePos();
			});
		StateManager.Game.OnLateUpdate
			.Subscribe((_) => {
				updatePos();
			});
		StateManager.LosePlayer.OnLateUpdate
			.Subscribe((_) => {
				updatePos();
			});
		StateManager.Result.OnLateUpdate
			.Subscribe((_) => {
				updatePos();
			});
	}

	private void updatePos() {
		// Before SetPlayer is called, or after the player dies, the label is parked far off
		// screen.
		if (Player == null || Player.isDead) {
			transform.position = Vector3.one * -10000;
			return ;
		}

		Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(Camera, Target.position);
		// The offset scales with the target's vertical scale, so the label stays above larger
		// players.
		screenPos.y += 110f * Target.localScale.y;
		transform.position = screenPos;
	}

	public void SetPlayer(BallHolderController player) {
		this.Player = player;
		this.Target = player.transform;
		this.text.text = this.Player.PlayerName;
		this.rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(player.Rank);

	}
}
