/*
 * Models one event record exchanged with the Follow Up Boss API. Newtonsoft attributes bind each
 * property to its JSON field name.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossEvent
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "personId")]
        public int PersonId { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// The setter is private, so only code in this class or Json.NET can assign it. Json.NET
        /// can do so because [JsonProperty] lets it use non-public setters.
        /// </summary>
        [JsonProperty(PropertyName = "property")]
        public FollowUpBossEventProperty Property { get; private set; }
    }
}
