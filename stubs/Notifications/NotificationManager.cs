// Stand-in of the device's local notification service: it keeps the notifications scheduled while the
// game is in the background (when each was scheduled); nothing is delivered.
using System;
using System.Collections.Generic;

public static class NotificationManager
{
    public static bool Initialized;
    public static readonly List<DateTime> Scheduled = new List<DateTime>();

    public static void Initialize()
    {
        Initialized = true;
    }

    public static void addLocalNotification()
    {
        Scheduled.Add(DateTime.UtcNow);
    }

    public static void cancelLocalNotification()
    {
        Scheduled.Clear();
    }
}
