/*
 * A typed value pair, used for each email and phone entry of a person, with its JSON names.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossPair
    {
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
