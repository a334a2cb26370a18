/*
 * Serializes any derived payload to indented JSON, skipping properties that hold null or default
 * values.
 */
namespace ralmeVio.Web.Contacts
{
    using Newtonsoft.Json;

    public class FollowUpBossEntity
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });
        }
    }
}
