/*
 * Makes a list of toggle buttons act as exclusive tabs bound to an integer reactive property that
 * holds the selected index.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

using UnityEngine.UI;
public class ButtonTabController : MonoBehaviour {

	[SerializeField] List<EffectButtonToggle> buttons;
	public ButtonTabController() {}
	public void Init(ReactiveProperty<int> setting){

		int i = 0;
		foreach (EffectButtonToggle button in this.buttons) {
			// Each listener gets its own copy of the counter, so each one writes its own button's
			// index.
			int index = i;
			button.onClick.AddListener(() => {
				setting.Value = index;
				ChangeState(button);
			});
			i++;
		}

		// setting.Value must already be a valid index into buttons, or this throws.
		ChangeState(buttons[setting.Value]);
	}

	private void ChangeState(EffectButtonToggle clicked){
		foreach (var item in buttons){
			item.ChangeContents(false);
		}
		clicked.ChangeContents(true);
	}
}
