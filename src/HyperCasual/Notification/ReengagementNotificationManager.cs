/*
 * Turns a JSON list of reminder definitions into local notifications that are scheduled each time
 * the app is suspended. Init loads the list only if notification permission was already requested.
 * In debug builds set to DefaultJson, LoadReengagementNotifications takes the JSON from the
 * inspector field. Otherwise it fetches the remote config key and falls back to the inspector JSON
 * when that key yields null. ValidateReengagementRemoteConfig keeps the entries that pass
 * validation, calls NotificationManager.SetCallbacks and subscribes
 * ScheduleReengagementNotifications to ApplicationStatusDetector's OnSuspend. Each entry validates
 * itself lazily and only once, and its schedule is recomputed from the current time on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HyperCasual.RemoteConfig;
using UnityEngine;
using UnityEngine.Events;

namespace HyperCasual.Notification
{
    public class ReengagementNotificationManager : SettingsObject<ReengagementNotificationManager>, IInitializable
    {
        /// <summary>
        /// Only consulted in debug builds; release builds always use the remote config path.
        /// </summary>
        private enum Mode
        {
            DefaultJson,
            RemoteConfig,
        }

        /// <summary>
        /// JSON shape of the config: one array of notification entries under the field name
        /// notifications.
        /// </summary>
        [Serializable]
        private class ReengagementRemoteConfig : RemoteConfig.RemoteConfigJson
        {
            [SerializeField]
            ReengagementNotification[] notifications;

            /// <summary>
            /// A missing array gives an empty list; null entries and entries whose Validate returns
            /// false are dropped.
            /// </summary>
            public List<ReengagementNotification> GetValidNotifications()
            {
                if (notifications == null)
                {
                    return new List<ReengagementNotification>();
                }

                return notifications
                    .Where(n => (n != null) && n.Validate())
                    .ToList();
            }

            /// <summary>
            /// Lists every entry, valid or not; it is only logged after GetValidNotifications found
            /// at least one, so the array is non-null there.
            /// </summary>
            public override string ToString()
            {
                var builder = new StringBuilder();
                builder.AppendLine("ReengagementNotifications: ");
                foreach (var n in notifications)
                {
                    builder.AppendFormat("  {0}", n);
                    builder.AppendLine();
                }
                return builder.ToString();
            }
        }
        [Serializable]
        private class ReengagementNotification
        {
            /// <summary>
            /// Undefined is -1, so Delayed is 0 and Timed is 1; _type therefore reads as Delayed
            /// until ValidateSchedule sets it.
            /// </summary>
            public enum NotificationType
            {
                Undefined = -1,
                Delayed,
                Timed,
            }

            //--------------------------------
            //設定値
            //--------------------------------

            [SerializeField]
            private string title;

            [SerializeField]
            private string body;

            [SerializeField]
            private int badge = -1;

            /// <summary>
            /// Optional offset parsed with UnityTimeSpan.TryParse; it must not be negative, and
            /// _delay stays zero when this is empty.
            /// </summary>
            [SerializeField]
            private string delay;
            private TimeSpan _delay;

            /// <summary>
            /// Optional time of day parsed with TimeSpan.TryParse; when it is present the entry
            /// becomes Timed.
            /// </summary>
            [SerializeField]
            private string time;
            private TimeSpan _time;

            /// <summary>
            /// Interval and count separated by RepeatSplitter, as in "1x3": split[0] is "1", the
            /// interval text, and split[1] is "3", the count.
            /// </summary>
            [SerializeField]
            private string repeat;

            private TimeSpan _repeatInterval;
            private int _repeatCount;

            private const char RepeatSplitter = 'x'; //ex) "1x3"


            //--------------------------------
            //ゲッタ
            //--------------------------------
            public string Title { get { return title; } }
            public string Body { get { return body; } }
            public int Badge { get { return badge; } }
            /// <summary>
            /// Recomputed from DateTime.Now on each read. Delayed means now + delay. Timed means
            /// the date of now + delay, plus the time of day, moved one day later if that moment
            /// has passed. For example, at 22:00 with no delay and time 09:00, today's 09:00 is
            /// past, so the result is tomorrow at 09:00. Undefined returns new DateTime().
            /// </summary>
            public DateTime Schedule
            {
                get
                {
                    Validate();
                    if (Type == NotificationType.Delayed)
                    {
                        //相対的
                        return DateTime.Now.Add(_delay);
                    }
                    else if (Type == NotificationType.Timed)
                    {
                        //絶対的
                        var date = DateTime.Now.Add(_delay).Date.Add(_time);
                        if (date < DateTime.Now)
                        {
                            date = date.AddDays(1);
                        }
                        return date;
                    }
                    else
                    {
                        return new DateTime();
                    }
                }
            }
            /// <summary>
            /// These getters run Validate first, so the parsed values are filled in before they are
            /// returned.
            /// </summary>
            public TimeSpan RepeatInterval { get { Validate(); return _repeatInterval; } }
            public int RepeatCount { get { Validate(); return _repeatCount; } }
            private NotificationType _type;
            public NotificationType Type { get { Validate(); return _type; } }

            //--------------------------------
            //状態
            //--------------------------------
            private bool isValid;
            /// <summary>
            /// Beyond passing validation, the entry's computed Schedule must lie after the current
            /// time.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    Validate();
                    return isValid && (Schedule > DateTime.Now); }
            }
            private bool isValidated;


            //================================
            //      Validate()
            //================================
            public bool Validate()
            {
                // The result is cached, so parsing and trimming happen only once per entry.
                if (isValidated)
                {
                    return isValid;
                }

                // The checks run in the order body, schedule, repeat, and the first failure stops
                // the rest and is cached as invalid.
                if (ValidateBody() == false)
                {
                    isValid = false;
                    isValidated = true;
                    return isValid;
                }
                if (ValidateSchedule() == false)
                {
                    isValid = false;
                    isValidated = true;
                    return isValid;
                }
                if (ValidateRepeat() == false)
                {
                    isValid = false;
                    isValidated = true;
                    return isValid;
                }
                isValid = true;
                isValidated = true;
                return isValid;
            }

            private bool ValidateBody()
            {
                if (body == null) return false;
                // Trims the stored body in place, so a body of only whitespace is rejected and a
                // valid one is kept trimmed.
                body = body.Trim();
                if (body.Length == 0) return false;
                return true;
            }

            private bool ValidateSchedule()
            {
                // 表示するタイミング
                if (!String.IsNullOrEmpty(delay))
                {
                    var parsedTimeSpan = UnityTimeSpan.Zero;
                    // An unparsable or negative delay rejects the whole entry and leaves _type
                    // unchanged.
                    if (!UnityTimeSpan.TryParse(delay, out parsedTimeSpan) || (parsedTimeSpan.Value < 0f))
                    {
                        Debug.LogWarning("Fail to parse delay for " + delay);
                        return false;
                    }
                    this._delay = parsedTimeSpan.ToTimeSpan();
                }

                // With no time given the entry is Delayed, relative to the moment of scheduling.
                if (String.IsNullOrEmpty(time))
                {
                    _type = NotificationType.Delayed;
                    return true;
                }
                
                TimeSpan timeSpan;
                if (TimeSpan.TryParse(time, out timeSpan))
                {
                    this._time = timeSpan;
                    _type = NotificationType.Timed;
                    return true;
                }
                else
                {
                    Debug.LogWarning("Fail to parse time for " + time);
                    _type = NotificationType.Undefined;
                    return false;
                }
            }

            private bool ValidateRepeat()
            {
                // No repeat text means one occurrence with a zero interval.
                if (String.IsNullOrEmpty(repeat))
                {
                    _repeatCount = 1;
                    return true;
                }

                // Lower-casing lets an upper-case X also split; any parts after the second are
                // ignored.
                var split = repeat.ToLower().Split(RepeatSplitter);

                //1x3の時など
                var parsedTimeSpan = UnityTimeSpan.Zero;
                // The interval must parse and be strictly positive, so a zero interval is rejected
                // rather than stacking every occurrence on one moment.
                if (UnityTimeSpan.TryParse(split[0], out parsedTimeSpan) && (parsedTimeSpan.Value > 0f))
                {
                    this._repeatInterval = parsedTimeSpan.ToTimeSpan();
                }
                else
                {
                    Debug.LogWarning("Fail to parse repeat interval for " + repeat);
                    return false;
                }
                
                //x3の時など
                if (2 <= split.Length)
                {
                    var count = 0;
                    if (Int32.TryParse(split[1].Trim(), out count) && (count > 0))
                    {
                        _repeatCount = count;
                    }
                    else if(count <= 0)
                    {
                        Debug.LogWarningFormat("The repeat count [{0}]is invalid", count);
                        return false;
                    }
                    else
                    {
                        Debug.LogWarning("Fail to parse repeat count for " + repeat);
                        return false;
                    }
                }
                //回数の指定がない時は100回
                else
                {
                    // An interval without a count repeats 100 times, and a warning is logged for
                    // it.
                    _repeatCount = 100;
                    
                    Debug.LogWarningFormat("Repeat Count {0}(MaxRepeatCount) is not recomended", 100);
                }

                return true;
            }

            public override string ToString()
            {
                // Reading Type and RepeatCount triggers Validate. Undefined entries, and counts
                // below 1, fall through to the Undefined text.
                switch (Type)
                {
                    case NotificationType.Delayed:
                        if (RepeatCount == 1)
                        {
                            return string.Format("[Reengagement: Delayed({0}) - {1}]", delay, body);
                        }
                        else if(RepeatCount >= 2)
                        {
                            return string.Format("[Reengagement: Delayed({0} {1}) - {2}]", delay, repeat, body);
                        }
                        break;
                    case NotificationType.Timed:
                        if (RepeatCount == 1)
                        {
                            return string.Format("[Reengagement: Timed({0}+{1}) - {2}]", delay, time, body);
                        }
                        else if (RepeatCount >= 2)
                        {
                            return string.Format("[Reengagement: Timed({0}+{1} {2}) - {3}]", delay, time, repeat, body);
                        }
                        break;
                }
                return string.Format("[Reengagement: Undefined]");
            }
        }

        //================================
        //      設定値
        //================================
        [SerializeField, Multiline(10)]
        private string defaultReengagementRemoteConfigJson;

        [Header("Debug")]
        [SerializeField]
        private bool showsDebugLog;
        /// <summary>
        /// Chooses between the inspector JSON and the remote config, and only in debug builds.
        /// </summary>
        [SerializeField]
        private Mode modeInDevelopmentBuild;
        //================================
        //      定数
        //================================


        private const string ReengagementRemoteConfigKey = "reengagement";

        //================================
        //      実行時に使用する値
        //================================
        [NonSerialized]
        private List<ReengagementNotification> notifications = new List<ReengagementNotification>();


        //================================
        //      Init()
        //================================
        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            // Without a previous permission request nothing is loaded, and nothing is scheduled
            // until LoadReengagementNotifications is called some other way.
            if (NotificationManager.Instance.HasRequestedNotificationPermission)
            {
                LoadReengagementNotifications();
            }
        }


        //================================
        //      再入稿リマインダーを登録
        //================================
        public void LoadReengagementNotifications()
        {
            // Clears the list and removes the suspend listener first, so repeated loads neither
            // keep old entries nor register the handler twice.
            notifications.Clear();
            ApplicationStatusDetector.Instance.OnSuspend.RemoveListener(ScheduleReengagementNotifications);

            // Debug builds in DefaultJson mode skip the remote fetch and apply the inspector JSON
            // right away.
            if (Debug.isDebugBuild && modeInDevelopmentBuild == Mode.DefaultJson)
            {
                var defaultConfig = JsonUtility.FromJson<ReengagementRemoteConfig>(defaultReengagementRemoteConfigJson);
                ValidateReengagementRemoteConfig(defaultConfig);
                return;
            }

            // The config is read inside the fetch callback; the callback's argument is not
            // consulted, and a null result falls back to the inspector JSON.
            RemoteConfigManager.Instance.FetchAsyncAndActivateFetched((b) =>
            {
                var config = RemoteConfigManager.Instance.GetJson<ReengagementRemoteConfig>(ReengagementRemoteConfigKey, null);
                if (config == null)
                {
                    config = JsonUtility.FromJson<ReengagementRemoteConfig>(defaultReengagementRemoteConfigJson);
                }
                ValidateReengagementRemoteConfig(config);
            });
        }
        /// <summary>
        /// With isForCheck true the config is only checked and logged, and no state changes;
        /// otherwise the valid entries replace the current list.
        /// </summary>
        private bool ValidateReengagementRemoteConfig(ReengagementRemoteConfig config, bool isForCheck = false)
        {
            if (config == null)
            {
                ShowLogFormat("NO reengagement notifications.");
                return false;
            }
            var validNotifications = config.GetValidNotifications();
            if (validNotifications.Count == 0)
            {
                ShowLogFormat("NO valid reengagement notifications. The config may be wrong.");
                return false;
            }

            if (!isForCheck)
            {
                notifications = validNotifications;

                // Marks permission as requested before subscribing, so the later
                // ScheduleLocalNotifications calls pass NotificationManager's permission check.
                NotificationManager.Instance.SetCallbacks();
                ApplicationStatusDetector.Instance.OnSuspend.AddListener(ScheduleReengagementNotifications);
            }

            ShowLogFormat("{0} valid reengagement notifications. {1}", validNotifications.Count, config);
            return true;
        }

        //================================
        //      再入稿リマインダーを登録
        //================================
        private void ScheduleReengagementNotifications()
        {
            // Runs on each suspend. Entries whose Schedule is no longer in the future are skipped,
            // and Schedule is read again here, so it reflects the suspend time.
            var count = 0;
            foreach (var n in notifications)
            {
                if (!n.IsValid)
                {
                    continue;
                }
                if (n.RepeatCount == 1)
                {
                    NotificationManager.Instance.ScheduleLocalNotification(n.Title, n.Body, n.Schedule, n.Badge);
                }
				else
				{
					NotificationManager.Instance.ScheduleLocalNotifications(n.Title, n.Body, n.Schedule, n.RepeatCount, n.RepeatInterval, n.Badge);
				}
                count++;
            }
            ShowLogFormat("Schedule {0} reengagement notifications.", count);
        }

        private void ShowLog(string message)
        {
            ShowLogFormat(message);
        }
        /// <summary>
        /// Logs only when the inspector flag is on and the build is a debug build.
        /// </summary>
        private void ShowLogFormat(string message, params object[] args)
        {
            if (showsDebugLog == false) return;
            if (Debug.isDebugBuild == false) return;
            Debug.LogFormat(message, args);
        }

        //--------------------------------
        //Debug用
        //--------------------------------
        public bool DecodeDefaultReengagementRemoteConfigJson()
        {
            // Checks the inspector JSON without touching the active list or listeners; it returns
            // true when at least one entry is valid.
            var defaultConfig = JsonUtility.FromJson<ReengagementRemoteConfig>(defaultReengagementRemoteConfigJson);
            return ValidateReengagementRemoteConfig(defaultConfig, true);
        }

        bool IInitializable.IsInitialized
        {
            get
            {
                return IsInitialized;
            }
        }
    }
}
