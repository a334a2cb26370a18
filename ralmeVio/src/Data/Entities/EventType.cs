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
        // The listing editor saves a listing's open houses under these names and reads them back under the ones
        // above: each pair is one value.
        ListingConsumerOpenHouse = OpenHouse,
        ListingBrokerOpenHouse = OpenHouseBroker
    }
}
