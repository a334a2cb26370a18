/*
 * Describes the listing held in an event's "property" field: its address, MLS number, price, rent
 * marker, link and type. Each is bound to its JSON name.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossEventProperty
    {
        [JsonProperty(PropertyName = "street")]
        public string Street { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        /// <summary>
        /// Bound to the JSON field "code", so the postal code is read and written under that name
        /// rather than "Zip".
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Zip { get; set; }

        [JsonProperty(PropertyName = "mlsNumber")]
        public string MLSNumber { get; set; }

        /// <summary>
        /// Nullable, so a missing or null price in the JSON stays null instead of becoming 0.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public decimal? Price { get; set; }

        [JsonProperty(PropertyName = "forRent")]
        public string ForRent { get; set; } 

        [JsonProperty(PropertyName = "url")]
        public string URL { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
