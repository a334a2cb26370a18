namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent's phone as the newer agent editor's page script sends it back; Id is the phone's id as text
    /// ("0" or empty for a new one).
    /// </summary>
    public class BO_PersonPhone_JSON
    {
        public string Id { get; set; }

        public string LocalNumber { get; set; }

        public string PersonPhoneType { get; set; }

        public bool? ShowOnline { get; set; }
    }
}
