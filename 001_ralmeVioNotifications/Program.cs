using System;

namespace ralmeVio.Notifications
{
    /// <summary>
    /// The notification sender's start, run by a scheduler.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("ralmeVio.Notifications: Notifications.cs is not in the build yet (see README).");
            return 1;
        }
    }
}
