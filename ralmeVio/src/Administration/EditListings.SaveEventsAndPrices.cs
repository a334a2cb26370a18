/*
 * Copies the open-house events and the price fields from the edit form's controls onto
 * CurrentListing. SaveEvents handles two event kinds, consumer and broker open house, in the same
 * way. If either date box for a kind has text, it finds or creates the listing's event of that
 * type and overwrites its fields. If both boxes are empty, it hands the existing link and event to
 * the data context factory for removal. SavePrices reads each nullable decimal box and either
 * copies its value or clears the stored one. For an already saved listing (nonzero Id), it stamps
 * PriceChangedDate when the list, low, high or rental price differs from the form.
 */
namespace ralmeVio.Administration
{
    using ralmeVio.Data;
    using ralmeVio.Data.DataContext;
    using ralmeVio.Data.Entities;
    using ralmeVio.DataCore;
    using System;
    using System.Linq;

    public partial class EditListings : AdministrationEditListings
    {
       private void SaveEvents()
        {
            // A kind is kept when either date box is non-empty; it is removed only when both
            // return exactly string.Empty, so a null return also keeps the event.
            if (GetControlValue<string>("txtConsumerOpenHouseStartDate") != string.Empty || GetControlValue<string>("txtConsumerOpenHouseEndDate") != string.Empty)
            {
                // The event is created only when none of this type exists, so the lookup that
                // follows always finds one and consumerOpenHouse is not null there.
                if (CurrentListing.ListingEvents.Select(le => le.Event).Where(e => e.Type.Equals(EventType.ListingConsumerOpenHouse)).Count() == 0)
                {
                    CurrentListing.ListingEvents.Add(new ListingEvent() { Event = new Event() { Type = EventType.ListingConsumerOpenHouse } });
                }
                Event consumerOpenHouse = CurrentListing.ListingEvents.Select(le => le.Event).Where(e => e.Type.Equals(EventType.ListingConsumerOpenHouse)).FirstOrDefault();
                // Every field is overwritten on each save, so blank boxes clear the stored time,
                // notes or location. Location comes from txtDirections, which the broker event
                // also reads.
                consumerOpenHouse.StartDate = GetControlValue<DateTime?>("txtConsumerOpenHouseStartDate");
                consumerOpenHouse.EndDate = GetControlValue<DateTime?>("txtConsumerOpenHouseEndDate");
                consumerOpenHouse.Time = GetControlValue<string>("txtConsumerOpenHouseTime");
                consumerOpenHouse.Description = GetControlValue<string>("txtConsumerOpenHouseNotes");
                consumerOpenHouse.Location = GetControlValue<string>("txtDirections");
            }
            else
            {
                if (CurrentListing.ListingEvents.Count() != 0)
                {
                    // FirstOrDefault gives null when the listing has events but no consumer open
                    // house, and then nothing is removed.
                    ListingEvent listingEvents = CurrentListing.ListingEvents.Select(le => le).Where(e => e.Event.Type.Equals(EventType.ListingConsumerOpenHouse)).FirstOrDefault();
                    if (listingEvents != null)
                    {
                        // The event is captured before its link is removed so that both can be
                        // passed to Remove, link first. Removal goes through the context factory
                        // rather than taking the link out of CurrentListing.ListingEvents here.
                        Event @event = listingEvents.Event;

                        if (listingEvents != null) Factory<calviNoDataContext>.Remove(listingEvents);
                        if (@event != null) Factory<calviNoDataContext>.Remove(@event);
                    }
                }
            }


            // Same rules as the consumer block, with the broker boxes and
            // EventType.ListingBrokerOpenHouse; a missing broker event is created here as well.
            if (GetControlValue<string>("txtBrokerOpenHouseStartDate") != string.Empty || GetControlValue<string>("txtBrokerOpenHouseEndDate") != string.Empty)
            {
                if (CurrentListing.ListingEvents.Select(le => le.Event).Where(e => e.Type.Equals(EventType.ListingBrokerOpenHouse)).Count() == 0)
                {
                    CurrentListing.ListingEvents.Add(new ListingEvent() { Event = new Event() { Type = EventType.ListingBrokerOpenHouse } });
                }
                Event brokerOpenHouse = CurrentListing.ListingEvents.Select(le => le.Event).Where(e => e.Type.Equals(EventType.ListingBrokerOpenHouse)).FirstOrDefault();
                brokerOpenHouse.StartDate = GetControlValue<DateTime?>("txtBrokerOpenHouseStartDate");
                brokerOpenHouse.EndDate = GetControlValue<DateTime?>("txtBrokerOpenHouseEndDate");
                brokerOpenHouse.Time = GetControlValue<string>("txtBrokerOpenHouseTime");
                brokerOpenHouse.Description = GetControlValue<string>("txtBrokerOpenHouseNotes");
                brokerOpenHouse.Location = GetControlValue<string>("txtDirections");
            }
            else
            {
                // Removes only the first broker open-house link and its event, in the same order
                // as for the consumer kind.
                if (CurrentListing.ListingEvents.Count() != 0)
                {
                    ListingEvent listingEvents = CurrentListing.ListingEvents.Select(le => le).Where(e => e.Event.Type.Equals(EventType.ListingBrokerOpenHouse)).FirstOrDefault();
                    if (listingEvents != null)
                    {
                        Event @event = listingEvents.Event;

                        if (listingEvents != null) Factory<calviNoDataContext>.Remove(listingEvents);
                        if (@event != null) Factory<calviNoDataContext>.Remove(@event);
                    }
                }
            }
        }


        private void SavePrices()
        {
            decimal? listingPriceDec = GetControlValue<decimal?>("txtListingPrice");
            if (listingPriceDec != null)
            {
                // The nullable != is lifted, so a stored null versus a typed value counts as a
                // change. Example: a saved listing at 250000 edited to 240000 gets
                // PriceChangedDate set to now, old price 250000, new price 240000. A new listing
                // (Id 0) just takes the value, with no history.
                if (CurrentListing.Id != 0 && CurrentListing.ListingPricingListPrice != GetControlValue<decimal?>("txtListingPrice"))
                {
                    CurrentListing.PriceChangedDate = DateTime.Now;
                    CurrentListing.ListingPricingOldListPrice = CurrentListing.ListingPricingListPrice;
                }
                CurrentListing.ListingPricingListPrice = GetControlValue<decimal?>("txtListingPrice");
            }
            else
            {
                // Clearing the list price on a saved listing also counts as a price change and
                // keeps the previous value as the old list price.
                if (CurrentListing.ListingPricingListPrice != null)
                {
                    if (CurrentListing.Id != 0)
                    {
                        CurrentListing.PriceChangedDate = DateTime.Now;
                        CurrentListing.ListingPricingOldListPrice = CurrentListing.ListingPricingListPrice;
                    }
                    CurrentListing.ListingPricingListPrice = null;
                }
            }

            decimal? listingLowPriceDec = GetControlValue<decimal?>("txtListingLowPrice");
            if (listingLowPriceDec != null)
            {
                // Unlike the list price, low, high and rental price changes only stamp the date;
                // no earlier value is kept.
                if (CurrentListing.Id != 0 && CurrentListing.ListingPricingListPriceLow != GetControlValue<decimal?>("txtListingLowPrice"))
                    CurrentListing.PriceChangedDate = DateTime.Now;
                CurrentListing.ListingPricingListPriceLow = GetControlValue<decimal?>("txtListingLowPrice");
            }
            else
            {
                // Clearing the low price does not touch PriceChangedDate; the same holds for high
                // and rental price below.
                if (CurrentListing.ListingPricingListPriceLow != null)
                    CurrentListing.ListingPricingListPriceLow = null;
            }

            decimal? listingHighPriceDec = GetControlValue<decimal?>("txtListingHighPrice");
            if (listingHighPriceDec != null)
            {
                if (CurrentListing.Id != 0 && CurrentListing.ListingPricingListPriceHigh != GetControlValue<decimal?>("txtListingHighPrice"))
                    CurrentListing.PriceChangedDate = DateTime.Now;
                CurrentListing.ListingPricingListPriceHigh = GetControlValue<decimal?>("txtListingHighPrice");
            }
            else
            {
                if (CurrentListing.ListingPricingListPriceHigh != null)
                    CurrentListing.ListingPricingListPriceHigh = null;
            }

            decimal? rantalPriceDec = GetControlValue<decimal?>("txtRentalPrice");
            if (rantalPriceDec != null)
            {
                if (CurrentListing.Id != 0 && CurrentListing.ListingPriceRentalPrice != GetControlValue<decimal?>("txtRentalPrice"))
                    CurrentListing.PriceChangedDate = DateTime.Now;
                CurrentListing.ListingPriceRentalPrice = GetControlValue<decimal?>("txtRentalPrice");
            }
            else
            {
                if (CurrentListing.ListingPriceRentalPrice != null)
                    CurrentListing.ListingPriceRentalPrice = null;
            }

            decimal? additionalTaxesDec = GetControlValue<decimal?>("txtAdditionalTaxes");
            if (additionalTaxesDec != null)
            {
                // Additional taxes, rent income and close price are copied or cleared without
                // affecting PriceChangedDate.
                CurrentListing.ContractInformationAdditionalTaxes = GetControlValue<decimal?>("txtAdditionalTaxes");
            }
            else
            {
                if (CurrentListing.ContractInformationAdditionalTaxes != null)
                    CurrentListing.ContractInformationAdditionalTaxes = null;
            }

            decimal? rentIncomeDec = GetControlValue<decimal?>("txtRentIncome");
            if (rentIncomeDec != null)
            {
                CurrentListing.ListRentIncome = GetControlValue<decimal?>("txtRentIncome");
            }
            else
            {
                if (CurrentListing.ListRentIncome != null)
                    CurrentListing.ListRentIncome = null;
            }

            decimal? pricingClosePriceDec = GetControlValue<decimal?>("txtListingPricingClosePrice");
            if (pricingClosePriceDec != null)
            {
                CurrentListing.ListingPricingClosePrice = GetControlValue<decimal?>("txtListingPricingClosePrice");
            }
            else
            {
                if (CurrentListing.ListingPricingClosePrice != null)
                    CurrentListing.ListingPricingClosePrice = null;
            }

            // This runs last, so for call-for-price listings it overrides any list, high or low
            // value typed into the form, and it also zeroes the per-unit price, which is not read
            // from a box here. PriceChangedDate and the old list price set above still reflect the
            // typed values.
            if (CurrentListing.CallForPrice)
            {
                CurrentListing.ListingPricingListPrice = 0;
                CurrentListing.ListingPricingListPriceHigh = 0;
                CurrentListing.ListingPricingListPriceLow = 0;
                CurrentListing.ListingPricingListPricePerUnit = 0;
            }
        }


    }
}
