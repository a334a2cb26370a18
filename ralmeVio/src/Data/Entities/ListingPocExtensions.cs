using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What a property website's page tells of its points of contact.
    /// </summary>
    public static class ListingPocExtensions
    {
        /// <summary>
        /// The member ids of the agents among the contacts, in their order, comma-separated ("2001,2002"); the
        /// office's own contacts (AgentId 0) are left out.
        /// </summary>
        public static string AgentIds(this List<ListingPoc> pocs)
        {
            return string.Join(",", pocs.Where(p => p.AgentId != 0).Select(p => p.AgentId).Distinct());
        }
    }
}
