namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The kind of a lookup row of the Aux table; each lookup class (City, County, ...) keeps the rows of its own
    /// kind. The URL rewrite rules name a kind by its number.
    /// </summary>
    public enum AuxType
    {
        City = 1,
        County = 2,
        Zip = 3,
        State = 4,
        BuildingCategory = 5,
        PropertyStyle = 6,
        SchoolDistrict = 7,
        BusinessType = 8,
        TypeSale = 9,
        SaleRent = 10,
        RentalType = 11,
        CoolingType = 12,
        GasType = 13,
        HeatingType = 14,
        HeatingTypeFuel = 15,
        ElectricType = 16,
        Water = 17,
        Sewer = 18,
        Carpet = 19,
        BasementType = 20,
        FinishedBsmt = 21,
        GarageType = 22,
        PoolType = 23,
        Driveway = 24,
        DiningRoom = 25,
        DetAtt = 26,
        LevelRolling = 27,
        PavedUnpaved = 28,
        WoodedCleared = 29,
        NrOfFamilies = 30,
        OpenPrivateOrCMA = 31,
        BankPrivate = 32,
        Lease = 33,
        PropertyTypeOther = 34,
        StreetDir = 35,
        StreetSfx = 36,
        TypeOwnership = 37,
        Zoning = 38,
        Languages = 39
    }
}
