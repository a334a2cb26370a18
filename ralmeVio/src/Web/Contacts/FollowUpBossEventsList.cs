/*
 * A page of events from the API. The inherited Collection is bound to the JSON array "events".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossEventsList : FollowUpBossList<FollowUpBossEvent>
    {
        [JsonProperty(PropertyName = "events")]
        public override List<FollowUpBossEvent> Collection { get; set; }
    }
}
