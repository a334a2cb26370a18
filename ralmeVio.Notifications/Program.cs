using System;
using System.Collections.Generic;
using System.Linq;
using ralmeVio.Data.Entities;

namespace ralmeVio.Notifications
{
    /// <summary>
    /// The notification sender's start, run by a scheduler: with no arguments it does the scheduled run (the
    /// saved-search notifications that are due, then the due campaign mails); with arguments, a manual run for every
    /// active notification, for contacts or for given notification ids, "--ignore-period" sending whatever the
    /// frequency says.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool ignorePeriod = args.Contains("--ignore-period");
            List<string> rest = args.Where(a => a != "--ignore-period").ToList();
            int contactId;
            if (rest.Count == 0)
            {
                Notifications.SendAll();
                Notifications.SendCampaignEmails();
            }
            else if (rest.Count == 1 && rest[0] == "all")
            {
                Notifications.SendAll(ignorePeriod, string.Empty);
            }
            else if (rest.Count == 2 && rest[0] == "contact" && int.TryParse(rest[1], out contactId))
            {
                Notifications.SendToContact(contactId, ignorePeriod, string.Empty);
            }
            else if (rest.Count > 1 && rest[0] == "contacts" && rest.Skip(1).All(id => int.TryParse(id, out contactId)))
            {
                Notifications.SendToContacts(rest.Skip(1).Select(id => Contact.GetContactById(int.Parse(id))).Where(c => c != null).ToList(), ignorePeriod);
            }
            else if (rest.Count > 1 && rest[0] == "notifications")
            {
                Notifications.SendNotifications(rest.Skip(1).ToList(), ignorePeriod);
            }
            else
            {
                Console.Error.WriteLine("usage: ralmeVio.Notifications.exe [all | contact <contactId> | contacts <contactId>... | notifications <notificationId>...] [--ignore-period]");
                return 2;
            }
            return 0;
        }
    }
}
