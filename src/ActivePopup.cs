/*
 * Shows a slide-in popup holding a 3D skin model each time the achievement manager raises its
 * achieved event. Start records the popup's resting local position, subscribes to that event, and
 * hides the object. Each accepted call drops the popup from above, holds it on screen, slides it
 * back up, then hides it and destroys the model it spawned.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;

using DG.Tweening;
using UniRx;

public class ActivePopup : SingletonMonoBehaviour<ActivePopup> {

	[SerializeField] Transform skinAnchor;
	Vector3 defPos;

	void Start() {
		defPos = transform.localPosition;
		HyperCasual.User.AchievementManager.Instance.OnAchieved += OpenAchievePopup;
		gameObject.SetActive(false);
	}

	// 获得成就道具时的弹窗
	public void OpenAchievePopup(HyperCasual.User.AchievementSystem.Achievement achievement) {

		if (!this.enabled) {
			// 如果脚本被禁用，则不执行打开操作
			return;
		}
		// An achievement that arrives while the popup is still showing is dropped, not queued.
		if (this.gameObject.activeInHierarchy) {
			// 如果弹窗已经是打开状态，则不执行打开操作
			return;
		}
		// 获取对应成就的皮肤数据
		var skin = SkinUI.Instance.GetSkinFromAchievement(achievement);
		if (skin == null || skin.skinUiInstance == null) {
			// 如果皮肤数据为空或者成就UI实例为空，则不执行打开操作
			return;
		}
		// 激活弹窗对象
		this.gameObject.SetActive(true);
		// 生成成就UI实例的模型
		Model modelInstance = Instantiate(skin.skinUiInstance, skinAnchor, false);
		modelInstance.transform.localPosition = Vector3.zero;
		modelInstance.transform.localRotation = Quaternion.Euler(10f, -150f, 5f);
		modelInstance.transform.localScale = Vector3.one * 80f;
		modelInstance.gameObject.SetActive(true);
		float distance = 200;
		transform.localPosition = defPos + Vector3.up * distance;
		// Both tweens are created now, but the second waits 3.5 seconds, so the 0.6-second drop
		// has finished first. With defPos.y 0, the popup starts at 200, lands at 0, and returns to
		// 200.
		this.transform.DOLocalMoveY(defPos.y, 0.6f).SetEase(Ease.OutBack);
		this.transform.DOLocalMoveY(defPos.y + distance, 0.6f)
			.SetEase(Ease.InBack)
			.SetDelay(3.5f)
			.OnComplete(() => {
				// 弹窗关闭
				this.gameObject.SetActive(false);
				Destroy(modelInstance.gameObject);
			});
	}

}
