/*
 * Shows the player's rank icon and progress through the current rank as a fill gauge plus numbers.
 * totalRequireExp is read as cumulative: entry rank is the total experience at which that rank
 * ends. Start loads the stored experience, hides the gauge at countdown and shows it at the result
 * screen. OnUpdateView animates up to a new total and ranks up as it crosses each threshold.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;

using DG.Tweening;
using UniRx;

public class RankGauge : SingletonMonoBehaviour<RankGauge> {

	[SerializeField] Image rankIcon;
	[SerializeField] Image gauge;
	[SerializeField] Text nowExpText;
	[SerializeField] Text requreExpText;

	int rank;
	float currentExp;

	void Start() {

		this.currentExp = ScoreManager.Instance.Exp;
		Init();

		StateManager.CountDown.OnStart.Subscribe((_) => {
			gameObject.SetActive(false);
		});

		StateManager.Result.OnStart
			.Subscribe((_) => {
				gameObject.SetActive(true);
			});

	}

	private void Init() {
		this.rank = ScoreManager.Instance.Rank;
		int nowRequre = ScoreManager.totalRequireExp[this.rank];
		// With totals {100, 250}, rank 1 and exp 180, prevTotal is 100, nowExp is 80, the span is
		// 150, and the fill is about 0.53.
		int prevTotal = ((this.rank - 1 >= 0) ? ScoreManager.totalRequireExp[this.rank - 1] : 0);
		int nowExp = (int)currentExp - prevTotal;
		float rate = (float)nowExp / (nowRequre - prevTotal);

		this.nowExpText.text = nowExp.ToString();
		this.requreExpText.text = (nowRequre - prevTotal).ToString();
		this.gauge.fillAmount = rate;
		rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
	}

	public void OnUpdateView(int next) {
		StartCoroutine(this.UpdateGauge(next));
	}

	IEnumerator UpdateGauge(int nextExp) {

		int nowRequre = ScoreManager.totalRequireExp[this.rank];
		int prevTotal = this.rank - 1 >= 0 ? ScoreManager.totalRequireExp[this.rank - 1] : 0;

		while (currentExp < nextExp) {
			// Growth is 40% of the current rank's span per second, so each rank takes about 2.5
			// seconds whatever its size.
			this.currentExp += Time.deltaTime * (nowRequre - prevTotal) * 0.4f;

			// At most one rank is advanced per frame.
			if (this.currentExp >= nowRequre) {
				this.rank += 1;
				nowRequre = ScoreManager.totalRequireExp[this.rank];
				prevTotal = ScoreManager.totalRequireExp[this.rank - 1];
			}

			int nowExp = (int)currentExp - prevTotal;

			this.nowExpText.text = nowExp.ToString();
			this.requreExpText.text = (nowRequre - prevTotal).ToString();

			float rate = (this.currentExp - prevTotal) / (nowRequre - prevTotal);
			this.gauge.fillAmount = rate;
			rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);

			yield return null;
		}

		// Snaps to the exact target and discards the overshoot from the last frame.
		this.currentExp = nextExp;
	}
}
