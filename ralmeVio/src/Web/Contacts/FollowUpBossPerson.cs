/*
 * Represents a Follow Up Boss person: id, names, email and phone lists, tags, source link and
 * assigned agent, each mapped to its JSON name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossPerson : FollowUpBossEntity
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// The service reads Emails[0].Value as the lookup key for updates and notes, so callers
        /// must supply at least one entry.
        /// </summary>
        [JsonProperty(PropertyName = "emails")]
        public List<FollowUpBossPair> Emails { get; set; }

        [JsonProperty(PropertyName = "phones")]
        public List<FollowUpBossPair> Phones { get; set; }

        /// <summary>
        /// UpdateTags reads this list from a fetched person and sends back a merged whole list, so
        /// it must be non-null on people returned by the search.
        /// </summary>
        [JsonProperty(PropertyName = "tags")]
        public List<string> Tags { get; set; }

        [JsonProperty(PropertyName = "sourceUrl")]
        public string SourceUrl { get; set; }

        [JsonProperty(PropertyName = "assignedTo")]
        public string AssignedTo { get; set; }
    }
}
