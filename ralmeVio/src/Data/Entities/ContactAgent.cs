/*
 * Builds a flat view of an agent on one site from a MemberSite. For reads the member, the member's
 * person and that person's contact record for the site, then copies names, title, photo, office
 * and weights into plain properties. Phones and e-mails come only from that site's contact record.
 * It keeps only entries marked ShowOnline that have a non-empty number or address.
 */
using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent as the agent directory and the agent pickers show it (MemberSite.SiteMembers).
    /// </summary>
    public class ContactAgent
    {
        public int AgentId { get; set; }

        public string FullName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The photo's address ("~/..." or a handler's).
        /// </summary>
        public string MediaUrl { get; set; }

        /// <summary>
        /// A member whose title is "Office" stands for its office.
        /// </summary>
        public bool IsOffice { get; set; }

        public int OfficeId { get; set; }

        /// <summary>
        /// The member's weight on the site.
        /// </summary>
        public int Weight { get; set; }

        public int TitleWeight { get; set; }

        /// <summary>
        /// Only the local number of each shown phone is copied.
        /// </summary>
        public List<AgentPhone> Phones { get; set; }

        public List<BO_PersonEmail> Emails { get; set; }

        /// <summary>
        /// A missing title gives Title null, IsOffice false and TitleWeight 0, and a missing office
        /// gives OfficeId 0. A null last name becomes "". Without a contact record for the site,
        /// MediaUrl is null and both lists are empty, not null.
        /// </summary>
        internal static ContactAgent For(MemberSite memberSite)
        {
            var member = memberSite.Member;
            // Takes the first contact record whose SiteId matches the member site's; the person
            // may have records for other sites.
            var contactablePerson = member.Person.ContactablePerson.FirstOrDefault(cp => cp.SiteId == memberSite.SiteId);
            return new ContactAgent
            {
                AgentId = member.Id,
                FullName = member.Person.FullName,
                LastName = member.Person.LastName ?? string.Empty,
                Title = member.Title != null ? member.Title.TitleName : null,
                MediaUrl = contactablePerson != null && contactablePerson.Media != null ? contactablePerson.Media.MediaUrl : null,
                IsOffice = member.Title != null && member.Title.TitleName == "Office",
                OfficeId = member.OfficeId ?? 0,
                Weight = memberSite.Weight,
                TitleWeight = member.Title != null ? member.Title.Weight : 0,
                Phones = contactablePerson == null ? new List<AgentPhone>() : contactablePerson.PersonPhones
                    .Where(pp => pp.Phone != null && pp.Phone.ShowOnline == true && !string.IsNullOrEmpty(pp.Phone.LocalNumber))
                    .Select(pp => new AgentPhone { PhoneNumber = pp.Phone.LocalNumber })
                    .ToList(),
                Emails = contactablePerson == null ? new List<BO_PersonEmail>() : contactablePerson.PersonEmails
                    .Where(pe => pe.Email != null && pe.Email.ShowOnline == true && !string.IsNullOrEmpty(pe.Email.EmailAddres))
                    .Select(pe => BO_PersonEmail.PersonEmailToBO(pe))
                    .ToList()
            };
        }
    }
}
