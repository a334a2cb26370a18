/*
 * Listing details (address, MLS number, price, rent flag, link and type) mapped to their JSON
 * field names.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossProperty
    {
        [JsonProperty(PropertyName = "street")]
        public string Street { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        /// <summary>
        /// The postal code is read and written under the JSON name "code".
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Zip { get; set; }

        [JsonProperty(PropertyName = "mlsNumber")]
        public string MLSNumber { get; set; }

        /// <summary>
        /// Nullable, so an absent price stays null rather than 0.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public decimal? Price { get; set; }

        /// <summary>
        /// Non-nullable, so a missing field deserializes as false.
        /// </summary>
        [JsonProperty(PropertyName = "forRent")]
        public bool ForRent { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string URL { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
