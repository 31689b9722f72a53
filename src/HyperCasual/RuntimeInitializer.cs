/*
 * Initializes the game's managers before the first scene loads, in a fixed order: consent,
 * notifications if configured, re-engagement notifications only when notifications exist,
 * achievements, then user login.
 */
using UnityEngine;

using HyperCasual.Consent;
using HyperCasual.Notification;
using HyperCasual.User;

namespace HyperCasual
{
    public class RuntimeInitializer
    {
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void InitializeBeforeSceneLoad()
		{
			SettingsObject<ConsentManager>.Instance.Init();

			if(SettingsObject<NotificationManager>.Exists())
			{
				SettingsObject<NotificationManager>.Instance.Init();
			
				if(SettingsObject<ReengagementNotificationManager>.Exists())
				{	
					SettingsObject<ReengagementNotificationManager>.Instance.Init();
				}
			}
			
			SettingsObject<AchievementManager>.Instance.Init();
			SettingsObject<UserDataManager>.Instance.Login();
		}
	}
}
