/*
 * An EffectButton that switches between on and off visuals: it shows one of two content objects
 * and swaps the cap and base colours. Init binds it to a bool reactive property that each click
 * flips.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class EffectButtonToggle : EffectButton {
	[SerializeField] GameObject ContentsOfOn;
	[SerializeField] GameObject ContentsOfOff;
	[SerializeField] Color OnColorCap;
	[SerializeField] Color OnColorBase;
	[SerializeField] Color OffColorCap;
	[SerializeField] Color OffColorBase;

	public EffectButtonToggle() {}
	public void Init(ReactiveProperty<bool> state) {

		this.onClick.AddListener(() => {
			state.Value = !state.Value;
			this.ChangeContents(state.Value);
		});

		ChangeContents(state.Value);
	}

	/// <summary>
	/// Every reference is null-checked, so a toggle may leave out any of the contents or images.
	/// ButtonTabController also calls this method directly.
	/// </summary>
	public void ChangeContents(bool state) {
		if (this.ContentsOfOn != null) {
			this.ContentsOfOn.SetActive(state);
		}
		if (this.ContentsOfOff != null) {
			this.ContentsOfOff.SetActive(!state);
		}
		if (this.Base != null) {
			this.Base.color = state == false ? OffColorBase : OnColorBase;
		}
		if (this.Cap != null) {

			this.Cap.color = state == false ? OffColorCap : OnColorCap;
		}

	}
}
