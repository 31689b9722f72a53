// Stand-in for the device's local notification centre: prints what is scheduled, and cancels all.
using System;
using UnityEngine;

namespace Device
{
    public static class NotificationCenter
    {
        public static void Schedule(string title, string body, DateTime fireTime)
        {
            Debug.Log("Notification scheduled: " + title + " / " + body + " at " + fireTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public static void CancelAll()
        {
            Debug.Log("Notifications cancelled");
        }
    }
}
