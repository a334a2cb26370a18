/*
 * A string extension that replaces the receiver text inside a referenced target and leaves a null
 * or empty target unchanged.
 */
using System;
using System.Web;

namespace ralmeVio.Notifications
{
    public static class NotificationsExtensions
    {
        public static void ReplaceOnTarget(this string oldValue, ref string target, string newValue)
        {
            if (!String.IsNullOrEmpty(target))
                target = target.Replace(oldValue, newValue);
        }
    }
}
