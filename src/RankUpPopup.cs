/*
 * Stores the new rank when ScoreManager reports a rank change, and plays a rank-up presentation
 * the next time the title state starts. The animation fades in a blind, scales the popup up and
 * shows the previous rank. It then flicks through each rank in between and lands on the new rank
 * with a bounce. The close button shrinks the popup toward the rank gauge, then hides both
 * objects.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;

using DG.Tweening;
using UniRx;
public class RankUpPopup : SingletonMonoBehaviour<RankUpPopup> {
	[SerializeField] CanvasGroup BlindForRankUpView;

	[SerializeField] Image RankIconOfRankUp;
	[SerializeField] Text RankName;
	[Space]
	[SerializeField] Text textHeader;
	[SerializeField] Text textCloseButton;

	/// <summary>
	/// Holds the pending new rank. Zero means none, so a rank-up to rank 0 is never presented.
	/// </summary>
	int rankUpFlag = 0;

	void Start() {
		gameObject.SetActive(false);
		BlindForRankUpView.gameObject.SetActive(false);

		textHeader.text = LangLocalizer.Loc("rankup.title");
		textCloseButton.text = LangLocalizer.Loc("rankup.ok");

		StateManager.Title.OnStart.Subscribe(_ => {
			if (this.rankUpFlag > 0) {
				this.gameObject.SetActive(true);
				StartCoroutine(RankUpAnimation(this.rankUpFlag));
				// Cleared after starting, so each reported change plays once.
				this.rankUpFlag = 0;
			}
		});
		ScoreManager.Instance.OnUpdateRank.Subscribe(SetRankUpView);

		this.rankUpFlag = 0;
	}

	public void SetRankUpView(int nextRank) {
		this.rankUpFlag = nextRank;
	}

	string MakeRankName(int rank) {
		// Ranks come in groups of three. Rank 7 uses RankNames[2] with the suffix " 2".
		string name = LangLocalizer.Loc("common.rank."+ScoreManager.RankNames[rank / 3] );
		return LangLocalizer.Loc("common.rank", name) + string.Format(" {0}", (rank % 3) + 1);
	}

	IEnumerator RankUpAnimation(int nextRank) {
		int distance = 2;
		int prevRank = ScoreManager.Instance.prevRank;

		BlindForRankUpView.gameObject.SetActive(true);
		this.BlindForRankUpView.alpha = 0;
		BlindForRankUpView.DOFade(1f, 0.5f);

		transform.localScale = Vector3.one * 0.2f;
		transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack);
		transform.position = this.transform.parent.position;

		RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(prevRank);
		RankName.text = this.MakeRankName(prevRank);

		yield return new WaitForSeconds(0.5f);

		var prePos = RankIconOfRankUp.transform.position;

		RankIconOfRankUp.transform.DOMoveX(-distance, 0.25f)
			.SetRelative()
			.SetEase(Ease.InExpo);

		yield return new WaitForSeconds(0.5f);

		// Shows only the ranks strictly between prev and next. Going from 2 to 5 shows 3 and 4,
		// and a one-rank jump shows none.
		for (int step = 1; step < nextRank - prevRank; step++) {

			// Step 1 slides in 0.29 seconds and each later step 0.03 seconds faster, floored at
			// 0.1 from step 8 on. Each step still waits 0.32 seconds.
			float speed = Mathf.Max(0.32f - step * 0.03f, 0.1f);

			RankName.text = this.MakeRankName(step + prevRank);
			RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(step + prevRank);

			// The icon jumps right by twice the distance, then slides back by the same amount, so
			// each rank enters from the right.
			RankIconOfRankUp.transform.position += Vector3.right * distance * 2;
			RankIconOfRankUp.transform.DOMoveX(-distance * 2, speed).SetRelative();

			yield return new WaitForSeconds(0.32f);
		}

		yield return new WaitForSeconds(0.2f);

		RankName.text = this.MakeRankName(nextRank);
		RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(nextRank);

		// Restores the position saved before the first slide.
		RankIconOfRankUp.transform.position = prePos;
		RankIconOfRankUp.transform.localScale = Vector3.one * 1.5f;
		RankIconOfRankUp.transform.DOScale(1, 1f).SetEase(Ease.OutBounce);
	}
	public void OnClickCloseRankUp() {
		transform.DOScale(0.2f, 0.5f).SetEase(Ease.InBack);
		transform.DOMove(RankGauge.Instance.transform.position, 0.5f).SetEase(Ease.InQuint);
		// The fade lasts 0.5 seconds, like the shrink and move, so both objects are hidden as
		// those finish.
		BlindForRankUpView.DOFade(1f, 0.5f).OnComplete(() => {
			BlindForRankUpView.gameObject.SetActive(false);
			gameObject.SetActive(false);
		});
	}

}
