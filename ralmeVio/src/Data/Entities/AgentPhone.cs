namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A phone number of an agent in the agent directory.
    /// </summary>
    public class AgentPhone
    {
        public string PhoneNumber { get; set; }
    }
}
