using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The achievement of the skin page shown: its text with the goal, and the progress toward it.
/// </summary>
public class AchievementGauge : MonoBehaviour
{
    [SerializeField] Text label = null;
    [SerializeField] Text progressText = null;
    [SerializeField] Image gauge = null;

    public void UpdateStatus(SkinUI.SkinUIData data)
    {
        var achievement = data.achievement;
        // A rank goal is a rank index, named as the rank-up popup names it.
        var goal = achievement.Source == nameof(ScoreManager.OnUpdateRank)
            ? LangLocalizer.Loc("common.rank." + ScoreManager.RankNames[(int)achievement.Goal / 3])
            : achievement.Goal.ToString(CultureInfo.InvariantCulture);
        label.text = LangLocalizer.Loc(achievement.TextKey, goal);
        progressText.text = Math.Floor(Math.Min(achievement.Progress, achievement.Goal)).ToString(CultureInfo.InvariantCulture)
            + "/" + achievement.Goal.ToString(CultureInfo.InvariantCulture);
        gauge.fillAmount = Mathf.Clamp01(achievement.Progress / achievement.Goal);
    }
}
