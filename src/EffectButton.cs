/*
 * A Button whose cap image drops toward its base while pressed and springs back on release or when
 * the pointer leaves, which gives a physical press look. SetColor tints the cap and derives a
 * darker base colour from it.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;
using DG.Tweening;

public class EffectButton : Button {
	[SerializeField] protected Image Base;
	[SerializeField] protected Image Cap;
	[SerializeField] float Depth = 50f;

	Vector3 CapDefaultPos;
	Vector3 CapDownedPos;

	protected override void Start() {
		base.Start();
		// Depth sets the raised cap height. The pressed height is fixed at 10.
		this.CapDefaultPos = new Vector3(0, Depth, 0);
		this.CapDownedPos = new Vector3(0, 10f, 0);
	}

	/// <summary>
	/// ボタンを押したときの処理
	/// </summary>
	public override void OnPointerDown(PointerEventData eventData) {
		base.OnPointerDown(eventData);
		Cap.transform.localPosition = CapDownedPos;
	}

	/// <summary>
	/// ボタンを話したときの処理
	/// </summary>
	public override void OnPointerUp(PointerEventData eventData) {
		base.OnPointerUp(eventData);
		Cap.transform.localPosition = CapDefaultPos;
	}

	public override void OnPointerExit(PointerEventData eventData) {
		base.OnPointerExit(eventData);
		Cap.transform.localPosition = CapDefaultPos;
	}

	public void SetColor(Color color) {
		this.Cap.color = color;
		// White (1,1,1,1) gives (0.8, 0.8, 0.93, 0.93). The alpha changes too, because both
		// subtracted and added colours carry alpha.
		this.Base.color = color - Color.white * 0.2f + Color.blue * 0.13f;
	}

}
