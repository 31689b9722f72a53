/*
 * Schedules and cancels device notifications for the rest of the game. Init runs once: it creates
 * the OnOpenedNotification event and, when setsCallbacksOnInit is on, calls SetCallbacks.
 * SetCallbacks saves an encrypted flag, which HasRequestedNotificationPermission reads back. Every
 * ScheduleLocalNotification overload funnels into the six-argument ScheduleLocalNotifications.
 * That method refuses to schedule until the flag is set, then hands each occurrence to
 * Device.NotificationCenter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace HyperCasual.Notification
{
    public class NotificationManager : SettingsObject<NotificationManager>, IInitializable
    {
        /// <summary>
        /// 通知
        /// </summary>
        public class Notification
        {
            public enum Sender
            {
                Local, //ローカル
                Remote, //リモート
            }
            public Sender LocalOrRemote { get; private set; }
            public string Title { get; private set; }
            public string Body { get; private set; }
            public DateTime Schedule { get; private set; }
            public int Badge { get; private set; }
            /// <summary>
            /// Kept by reference. Data returns a new copy on each read, so edits to that copy leave
            /// this dictionary unchanged.
            /// </summary>
            public Dictionary<string, string> data;
            public Dictionary<string, string> Data { get { return new Dictionary<string, string>(data); } }

            /// <summary>
            /// LocalOrRemote is not set here and keeps the enum default, Local; data is stored as
            /// given, without copying.
            /// </summary>
            public static Notification CreateLocalNotification(
                string title, string body, DateTime schedule, int badge, Dictionary<string, string> data)
            {
                var notification = new Notification();
                notification.Title = title;
                notification.Body = body;
                notification.Schedule = schedule;
                notification.Badge = badge;
                notification.data = data;
                return notification;
            }
        }
        /// <summary>
        /// Concrete subclass of the generic UnityEvent so that Unity can serialize it.
        /// </summary>
        [Serializable]
        public class ReceivedNotificationUnityEvent : UnityEvent<Notification> { }

        //--------------------------------
        //設定値
        //--------------------------------
        [Header("iOS")]
        [SerializeField]
        private bool setsCallbacksOnInit;

        //--------------------------------
        //定数
        //--------------------------------
        private const string RequestNotificationKey = "request_notification";

        //--------------------------------
        //内部状態
        //--------------------------------
        [NonSerialized]
        private bool isCallbacksSet;

        //--------------------------------
        //ゲッタ
        //--------------------------------
        public bool HasRequestedNotificationPermission { get { return IOUtility.PlayerPrefs.LoadEncryptedBool(RequestNotificationKey, false); } }

        /// <summary>
        /// Null until Init creates it, so listeners can only be added after Init.
        /// </summary>
        public ReceivedNotificationUnityEvent OnOpenedNotification { get; private set;}

        //================================
        //          Init
        //================================
        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            // Set before the rest of the work, so repeated calls return at once.
            IsInitialized = true;

            OnOpenedNotification = new ReceivedNotificationUnityEvent();

            if (setsCallbacksOnInit)
            {
                SetCallbacks();
            }
        }

        public void SetCallbacks()
        {
            if (isCallbacksSet)
            {
                return;
            }
            // Runs once per session because isCallbacksSet is not serialized. The saved flag
            // survives restarts, so after the first call HasRequestedNotificationPermission stays
            // true on later launches.
            isCallbacksSet = true;
            
            IOUtility.PlayerPrefs.SaveEncryptedBool(RequestNotificationKey, true);
        }

        //--------------------------------
        //通知の予約
        //--------------------------------
        public void ScheduleLocalNotification(Notification notification)
        {
            ScheduleLocalNotification(notification.Title, notification.Body, notification.Schedule, notification.Badge);
        }
        public void ScheduleLocalNotification(string body, DateTime time, int badge = -1)
        {
            ScheduleLocalNotification(null, body, time, badge);
        }
        /// <summary>
        /// A single notification is a run of one occurrence with a zero interval.
        /// </summary>
        public void ScheduleLocalNotification(string title, string body, DateTime time, int badge = -1)
        {
            ScheduleLocalNotifications(title, body, time, 1, TimeSpan.Zero, badge);
        }
        public void ScheduleLocalNotifications(Notification notification, int repeatCount, TimeSpan repeatInterval)
        {
            ScheduleLocalNotifications(notification.Title, notification.Body, notification.Schedule, repeatCount, repeatInterval, notification.Badge);
        }
        public void ScheduleLocalNotifications(string body, DateTime time, int repeatCount, TimeSpan repeatInterval, int badge = -1)
        {
            ScheduleLocalNotifications(null, body, time, repeatCount, repeatInterval, badge);
        }
        public void ScheduleLocalNotifications(string title, string body, DateTime time, int repeatCount, TimeSpan repeatInterval, int badge = -1)
        {
            // Until SetCallbacks has stored the flag, scheduling is skipped with only a warning.
            if (HasRequestedNotificationPermission == false)
            {
                Debug.LogWarning("Not requested notification permission yet.");
                return;
            }
            // Occurrence i lands at time + i × repeatInterval, computed in ticks. For example,
            // 09:00 with a one-day interval and count 3 gives 09:00 on that day, the next day and
            // the day after. A count of 0 or less schedules nothing.
            for (var i = 0; i < repeatCount; i++)
            {
                Device.NotificationCenter.Schedule(title, body, time.Add(TimeSpan.FromTicks(repeatInterval.Ticks * i)));
            }
        }
        //--------------------------------
        //通知の解除
        //--------------------------------
        public void ResetLocalNotifications()
        {
            Device.NotificationCenter.CancelAll();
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
