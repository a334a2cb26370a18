/*
 * Body of a note sent to the notes resource. AddNote fills PersonId from the person it looked up,
 * and the subject, body and HTML flag from its own arguments.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossNote : FollowUpBossEntity
    {
        [JsonProperty(PropertyName = "personId")]
        public int PersonId { get; set; }

        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }

        [JsonProperty(PropertyName = "body")]
        public string Body { get; set; }

        [JsonProperty(PropertyName = "isHtml")]
        public bool IsHtml { get; set; }
    }
}
