namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent's e-mail as the newer agent editor's page script sends it back; Id is the e-mail's id as text
    /// ("0" or empty for a new one).
    /// </summary>
    public class BO_PersonEmail_JSON
    {
        public string Id { get; set; }

        public string EmailAddress { get; set; }

        public string PersonEmailType { get; set; }

        public bool? ShowOnline { get; set; }
    }
}
