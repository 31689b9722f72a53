/*
 * Builds the rating dialog from bare GameObjects at runtime. ShowRateDialog creates the question
 * and five score buttons, and each button calls OnRate with its own score. OnRate reports the
 * score, replaces the dialog with a follow-up message and adds a close button. The dialog field is
 * shared by CreateDialog and AddPart, so AddPart attaches parts to the dialog created last.
 */
using System;
using HyperCasual.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Store.Rate
{
    /// <summary>
    /// Asks the player for a score of 1 to 5 (the buttons "RateScore1".."RateScore5") under the
    /// rate.question text. The score is sent as PostRateScoreKey; 4 or more opens the store page.
    /// </summary>
    public class RateManager : SettingsObject<RateManager>
    {
        //--------------------------------
        //定数
        //--------------------------------
        private const int MaxScore = 5;
        /// <summary>
        /// Scores 4 and 5 open the store page; a 3 shows rate.pleasetellus instead.
        /// </summary>
        private const int MinScoreToOpenStore = 4;

        //--------------------------------
        //実行時に使用する値
        //--------------------------------
        [NonSerialized]
        private GameObject dialog;

        public void ShowRateDialog()
        {
            // A destroyed dialog compares equal to null in Unity, so the dialog can be shown again
            // once it has been closed.
            if (dialog != null)
            {
                return;
            }
            CreateDialog("rate.question");
            for (var score = 1; score <= MaxScore; score++)
            {
                // The copy is needed because a for-loop variable is shared by every lambda;
                // without it, every button would report 6.
                var given = score;
                AddPart<Button>("RateScore" + score).onClick.AddListener(() => OnRate(given));
            }
        }

        private void OnRate(int score)
        {
            AnalyticsManager.Instance.SendEvent(DefaultEventKeys.PostRateScoreKey, score);

            // The question goes first; CreateDialog then points dialog at the follow-up.
            Destroy(dialog);
            if (score >= MinScoreToOpenStore)
            {
                CreateDialog("rate.pleaserate");
                Application.OpenURL("market://details?id=" + Application.identifier);
            }
            else
            {
                CreateDialog("rate.pleasetellus");
            }
            // The close button captures this follow-up itself, so it still destroys the right
            // object if dialog is replaced later.
            var shown = dialog;
            AddPart<Button>("RateClose").onClick.AddListener(() => Destroy(shown));
        }

        private void CreateDialog(string textKey)
        {
            dialog = new GameObject("RateDialog");
            AddPart<Text>("RateText").text = LangLocalizer.Loc(textKey);
        }

        private T AddPart<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            // Parenting to dialog makes Destroy(dialog) remove its parts too; CreateDialog must
            // therefore run before any AddPart.
            go.transform.SetParent(dialog.transform);
            return go.AddComponent<T>();
        }
    }
}
