// Stand-in for the device's local notification centre: keeps and prints what is scheduled, and cancels all.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Device
{
    public class ScheduledNotification
    {
        public string Title;
        public string Body;
        public DateTime FireTime;
    }

    public static class NotificationCenter
    {
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        public static void Schedule(string title, string body, DateTime fireTime)
        {
            Scheduled.Add(new ScheduledNotification { Title = title, Body = body, FireTime = fireTime });
            Debug.Log("Notification scheduled: " + title + " / " + body + " at " + fireTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("Notifications cancelled");
        }
    }
}
