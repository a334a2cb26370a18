namespace ralmeVio.Data
{
    /// <summary>
    /// What a contact did (or was sent) that a contact activity records: the form or page it came from.
    /// </summary>
    public enum ContactActivityType
    {
        AccountCreation,
        BookedAppointment,
        ConciergeBuyer,
        ConciergeGeneralInquiry,
        ConciergeSeller,
        Contact,
        ContactRequestedCMA,
        ContactRequestedSavedSearch,
        FlyerRequest,
        GeneralInquiry,
        ListingContactForm,
        ListingFavorite,
        ListingSaved,
        ListingSendToFriendForm,
        Login,
        MyAccount,
        NoResult,
        PropertyInquiry,
        PropertySearch,
        Register,
        Registered,
        SavedProperty,
        SavedPropertyEmail,
        SavedPropertySearch,
        SellerInquiry,
        SendAccountDetails,
        System,
        Unspecified,
        VISITED_WEBSITE
    }
}
