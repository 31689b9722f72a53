/*
 * Shows ads at set moments in the game and hands control back to the game through the caller's
 * callbacks. Each interstitial runs the given action on both of its callbacks. The game-end
 * interstitial is skipped when too few seconds have passed since the last one. Each rewarded video
 * sets ShowReward before calling success, and while that flag is set, the roulette-cancel
 * interstitial is skipped.
 */
using HyperCasual;
using HyperCasual.Ads;
using System;
using UnityEngine;
using UniRx;


public class AdController :SingletonMonoBehaviour<AdController>
{
    bool ShowReward;

    // ゲームオーバー時に
    public void ShowIntersticialWhenGameEnd(Action action) {
        // For example, with 60 seconds configured, an interstitial shown 45 seconds ago skips the
        // ad and runs the action at once.
        bool show = (SettingsObject<AdManager>.Instance.GetTimeSpanFromLastInterstitial().TotalSeconds >= SingletonMonoBehaviour<SettingManager>.Instance.IntersticialSec);
        if (show) {
            SettingsObject<AdManager>.Instance.ShowInterstitialWithKey(
                "ad_of_continue",
                () => action(),
                _=>action()
            );
        }
        else {
            // 表示しない
            action();
        }
    }

    // ルーレットキャンセルの広告
    public void ShowInterstisialWhenCancelRewardInRoulette(Action action) {

        // After any successful rewarded video, this path skips the interstitial and runs the
        // action directly.
        if(!ShowReward)
        {
            ShowReward = false;
            {                     
                SettingsObject<AdManager>.Instance.ShowInterstitialWithKey(
                "ad_of_cancel_reward_roulette",
                () => action(),
                _ => action()
                );
            }
        }
        else
        {
             action();
        }

        
    }

    // ライフ延長の広告
    public void ShowRewardWhenGetExtendLife(Action success, Action failure) {
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey(
            "extend_life",
            _ => { 
                // Records the earned reward, which the roulette-cancel method checks.
                ShowReward = true;
                success(); },
            _ => failure()
        );
    }

    // ルーレットを回す前の広告
    public void ShowRewardBeforeSpineRoulette(Action success , Action failure)
    {
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey(
            "spin_roulette",
            _ =>
            {
                ShowReward = true;
                success();
            },
            _ => failure()
            );
    }

    // double exp の広告
    public void ShowRewardWhenDoubleExp(Action success, Action failure)
    {
        SettingsObject<AdManager>.Instance.ShowRewardBasedVideoWithKey(
            "double_exp",
            _ =>
            {
                ShowReward = true;
                success();
            },
            _ => failure()
        );
    }
}
