/*
 * One record of a notification send: contact, notification code and frequency, listings sent, send
 * time, error.
 */
using System;

namespace ralmeVio.Notifications
{
    public class NotificationSummary
    {
        public string WebsiteName;
        public DateTime DateSent;
        public string ContactId;
        public string ContactEmail;
        public string NotificationCode;
        public string NotificationFrequency;
        public int ListingsSent;
        public string Error;
    }
}
