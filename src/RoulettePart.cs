/*
 * Draws one wedge of a roulette wheel from reward data. A radial fill covers the reward's
 * probability share and is rotated to start at its accumulated probability. The labels and icon
 * are rotated to the middle of the wedge.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulettePart : MonoBehaviour {

	[SerializeField] Image Base ;
	[SerializeField] Text message;
	[SerializeField] Image icon;
	[SerializeField] Text subText;

	public void Set(RouletteUI.RewardData reward) {
		var startAngle = - reward.accumulationProb * 360f;
		var endAngle = - (reward.accumulationProb + reward.probability) * 360f;
		// This is half the wedge's sweep, equal to -probability × 180. A probability of 0.25 gives
		// -45°.
		var rot = (endAngle - startAngle) * 0.5f;

		this.Base.fillAmount = reward.probability;
		// An accumulated probability of 0.5 rotates the wedge start by -180°.
		this.Base.transform.localRotation = Quaternion.Euler(0,0,-reward.accumulationProb * 360);
		this.Base.color = reward.baseColor;
		this.icon.sprite = reward.icon;
		this.message.text = string.IsNullOrEmpty(reward.text) ? string.Empty : LangLocalizer.Loc(reward.text);
		this.subText.text = string.IsNullOrEmpty(reward.subText) ? string.Empty : LangLocalizer.Loc(reward.subText);
		this.message.color = reward.textColor;
		this.subText.color = reward.textColor;
		this.icon.color = reward.textColor;

		this.message.transform.localRotation = Quaternion.Euler(0,0, rot);
		this.subText.transform.localRotation = Quaternion.Euler(0,0, rot);
		this.icon.transform.localRotation = Quaternion.Euler(0, 0, rot);
	}

}
