// Stand-in for the Area730 Android local notifications plugin: there is no device notification service here, so scheduling
// and cancelling are recorded (Scheduled, Cancelled) and each prints one line to the console. A plain stand-in: it keeps one
// preset per name (ids given in order of first use, from 1); it shows nothing, keeps no delays or channels, and nothing fires.
using System;
using System.Collections.Generic;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id;
        public string Name;
    }

    public class NotificationBuilder
    {
        private readonly int id;
        private readonly string name;

        internal NotificationBuilder(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public Notification build()
        {
            return new Notification { Id = id, Name = name };
        }
    }

    public static class AndroidNotifications
    {
        private static readonly Dictionary<string, int> presetIds = new Dictionary<string, int>();

        public static List<Notification> Scheduled { get; } = new List<Notification>();
        public static List<int> Cancelled { get; } = new List<int>();

        public static NotificationBuilder GetNotificationBuilderByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (!presetIds.TryGetValue(name, out int id))
            {
                id = presetIds.Count + 1;
                presetIds[name] = id;
            }
            return new NotificationBuilder(id, name);
        }

        public static void scheduleNotification(Notification n)
        {
            Scheduled.Add(n);
            Console.WriteLine("Notification scheduled: " + n.Name + " (id " + n.Id + ")");
        }

        public static void cancelNotification(int id)
        {
            Cancelled.Add(id);
            Console.WriteLine("Notification cancelled: id " + id);
        }

        public static void Reset()
        {
            presetIds.Clear();
            Scheduled.Clear();
            Cancelled.Clear();
        }
    }
}
