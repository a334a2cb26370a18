namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The kind of an event.
    /// </summary>
    public enum EventType
    {
        OpenHouse = 0,
        OpenHouseBroker = 1,
        OpenHouses = 2,
        ListingConsumerOpenHouse = 3,
        ListingBrokerOpenHouse = 4
    }
}
