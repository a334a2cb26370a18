/*
 * Copies the values of the listing edit page's form controls onto the current listing's property,
 * address, building and income entities. Each Save method reads controls by ID through
 * GetControlValue and writes the results onto CurrentListing.Property or its child objects. It
 * creates a child entity when there is input for it, and for several children it detaches the
 * entity and passes it to Factory<calviNoDataContext>.Remove when the input is blank. SaveAddress
 * and SaveBuilding dereference CurrentListing.Property without creating it, so they depend on a
 * Property already being set; SaveProperty creates one when it is missing. None of these methods
 * submits changes itself.
 */
using ralmeVio.Administration;
using ralmeVio.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Data.Entities;
using System.Web.UI.WebControls.WebParts;
using ralmeVio.Web;
using ralmeVio.CMS;
using ralmeVio.Files;
using System.Data.Linq;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager;
using System.Drawing.Drawing2D;
using ralmeVio.Data.DataContext;
using ralmeVio.Log;
using Newtonsoft.Json;
using RestSharp;
using static ralmeVio.Web.Maps;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Fills the listing's Property from the form. It creates the Property if needed, then sets
        /// scalar fields, the pet policy string, tax, area, owner and occupant contacts, community
        /// and school data, transit text and exposure, in that order.
        /// </summary>
        private void SaveProperty()
        {
            // With no Property yet, a new one is built with key 0. It takes its type from
            // PropType, and its subtype from PropSubType only when that is nonzero.
            if (CurrentListing.Property == null || CurrentListing.Property == null)
            {
                CurrentListing.Property = Factory<calviNoDataContext>.GetEntityOrNewNotForPersistence<Property, int>(0);
                CurrentListing.Property.PropertyTypeId = PropType;

                if (PropSubType != 0)
                {
                    CurrentListing.Property.PropertySubTypeId = PropSubType;
                    CurrentListing.Property.PropertySubType = PropertySubType.GetBySubTypeID(PropSubType);
                }
            }

            // The subtype dropdown always decides the final subtype, so a subtype set just above
            // is replaced here. A non-empty value is parsed with int.Parse, which throws on
            // non-numeric text. An empty value clears both the id and the navigation property.
            string val = GetControlValue<string>("ddlPropertySubTypes");
            if (!string.IsNullOrEmpty(val))
            {
                CurrentListing.Property.PropertySubTypeId = int.Parse(val);
                CurrentListing.Property.PropertySubType = PropertySubType.GetBySubTypeID(int.Parse(val));
            }
            else
            {
                CurrentListing.Property.PropertySubTypeId = null;
                CurrentListing.Property.PropertySubType = null;
            }

            CurrentListing.Property.NumberOfFamilies = GetControlValue<int?>("ddlNrOfFamilies");
            CurrentListing.Property.DetachedAttached = GetControlValue<string>("ddlDetAtt");
            CurrentListing.Property.TypeOwnership = GetControlValue<string>("ddlTypeOwnership");
            CurrentListing.Property.ModelName = GetControlValue<string>("txtModelName");
            CurrentListing.Property.AreAnimalsPermitted = GetControlValue<bool?>("chkPets");
            CurrentListing.Property.Occupancy = GetControlValue<string>("txtOccupancy");
            CurrentListing.Property.NumberOfUnits = GetControlValue<int?>("txtNrUnits");
            CurrentListing.Property.TypeSale = GetControlValue<string>("ddlTypeSale");
            CurrentListing.Property.PresentUse = GetControlValue<string>("ddlBusinessType");
            CurrentListing.Property.PropertyTypeOther = GetControlValue<string>("ddlPropertyType");
            // Blank bath fields count as zero, so TotalBaths is never null. For example, 2 full
            // and 1 half give 3, and both blank give 0.
            int total = 0;
            int? b = GetControlValue<int?>("txtBathsFull");
            int? hb = GetControlValue<int?>("txtBathHalf");
            if (b != null)
                total += (int)b;
            if (hb != null)
                total += (int)hb;
            CurrentListing.Property.TotalBaths = total;

            CurrentListing.Property.TotalBeds = GetControlValue<int?>("txtBedrooms");

            // The stored animal policy is treated as a space-separated list of phrases. For each
            // checkbox, the phrase is appended when it is missing and the box is checked, and
            // removed when it is present and the box is unchecked. The stored value is trimmed
            // first so that the emptiness checks work.
            string pets = CurrentListing.Property.AnimalPolicyPermittedTypes;
            if (pets != null)
                pets = pets.Trim();
            // For example, a stored value of "Cats OK" with the restriction box checked becomes
            // "Cats OK Restricted Weight". The separating space is added only when something is
            // already there.
            if (string.IsNullOrEmpty(pets) || pets.IndexOf("Restricted Weight") == -1)
            {
                if (GetControlValue<bool>("chkPetsRestrictions"))
                {
                    if (!string.IsNullOrEmpty(pets))
                        pets = pets + " ";
                    pets = pets + "Restricted Weight";
                }
            }
            else
            {
                if (!GetControlValue<bool>("chkPetsRestrictions"))
                    pets = pets.Replace("Restricted Weight", "");
            }
            // Either "All Dogs" or "Dogs OK" counts as dogs already allowed, so checking the box
            // never adds a second dog phrase. Checking adds only "Dogs OK", and unchecking strips
            // both phrases.
            if (string.IsNullOrEmpty(pets) || (pets.IndexOf("All Dogs") == -1 && pets.IndexOf("Dogs OK") == -1))
            {
                if (GetControlValue<bool>("chkDogs"))
                {
                    if (!string.IsNullOrEmpty(pets))
                        pets = pets + " ";
                    pets = pets + "Dogs OK";
                }
            }
            else
            {
                if (!GetControlValue<bool>("chkDogs"))
                    pets = pets.Replace("All Dogs", "").Replace("Dogs OK", "");
            }
            // The cat phrases follow the same rule as the dog phrases: "All Cats" or "Cats OK"
            // counts as present, checking adds "Cats OK", and unchecking strips both.
            if (string.IsNullOrEmpty(pets) || (pets.IndexOf("All Cats") == -1 && pets.IndexOf("Cats OK") == -1))
            {
                if (GetControlValue<bool>("chkCats"))
                {
                    if (!string.IsNullOrEmpty(pets))
                        pets = pets + " ";
                    pets = pets + "Cats OK";
                }
            }
            else
            {
                if (!GetControlValue<bool>("chkCats"))
                    pets = pets.Replace("All Cats", "").Replace("Cats OK", "");
            }
            // The rebuilt string is written back even when every phrase has been removed and it is
            // empty.
            CurrentListing.Property.AnimalPolicyPermittedTypes = pets;
            // The annual tax takes the parsed field value, or becomes null when the field gives no
            // value.
            if (GetControlValue<decimal?>("txtTaxes") != null)
            {
                CurrentListing.Property.PriceAnnualTax = GetControlValue<decimal?>("txtTaxes");
            }
            else
            {
                if (CurrentListing.Property.PriceAnnualTax != null)
                {
                    CurrentListing.Property.PriceAnnualTax = null;
                }
            }
            // AreaTotal is created on first use and its unit is always set to "SqFt". When the
            // field is blank, the area is first detached from the Property and then passed to
            // Remove.
            if (GetControlValue<decimal?>("txtApproxIntSqFt") != null)
            {
                if (CurrentListing.Property.AreaTotal == null)
                    CurrentListing.Property.AreaTotal = new AreaTotal();
                CurrentListing.Property.AreaTotal.Value = GetControlValue<decimal?>("txtApproxIntSqFt");
                CurrentListing.Property.AreaTotal.MeasurementUnit = "SqFt";
            }
            else
            {
                if (CurrentListing.Property.AreaTotal != null)
                {
                    var at = CurrentListing.Property.AreaTotal;
                    CurrentListing.Property.AreaTotal = null;
                    Factory<calviNoDataContext>.Remove(at);
                }
            }
            // Any one of name, phone or email is enough to keep or create the owner. A new owner
            // is a ContactablePerson with a fresh Person and the current RewriteUrlHelper.SiteID,
            // and the name is stored only as FirstName.
            if (!string.IsNullOrEmpty(GetControlValue<string>("txtOwner")) || !string.IsNullOrEmpty(GetControlValue<string>("txtOwnerPhone")) || !string.IsNullOrEmpty(GetControlValue<string>("txtOwnerEmail")))
            {
                if (CurrentListing.Property.Owner == null || CurrentListing.Property.Owner == null)
                    CurrentListing.Property.Owner = new ContactablePerson() { Person = new Person(), SiteId = RewriteUrlHelper.SiteID };
                CurrentListing.Property.Owner.Person.FirstName = GetControlValue<string>("txtOwner").Trim();
                // Only the first PersonPhones entry is used. It is created with an empty Phone
                // when the list is empty, and a blank phone field removes that first entry.
                if (!string.IsNullOrEmpty(GetControlValue<string>("txtOwnerPhone")))
                {
                    if (CurrentListing.Property.Owner.PersonPhones.Count() == 0)
                        CurrentListing.Property.Owner.PersonPhones.Add(new PersonPhone() { Phone = new Phone() });
                    CurrentListing.Property.Owner.PersonPhones[0].Phone.LocalNumber = GetControlValue<string>("txtOwnerPhone");
                }
                else
                {
                    if (CurrentListing.Property.Owner != null)
                    {
                        if (CurrentListing.Property.Owner.PersonPhones.Count() != 0)
                            Factory<calviNoDataContext>.Remove(CurrentListing.Property.Owner.PersonPhones[0]);
                    }
                }
                // Email follows the phone rule: only the first PersonEmails entry is used, it is
                // created when missing, and it is removed when the email field is blank.
                if (!string.IsNullOrEmpty(GetControlValue<string>("txtOwnerEmail")))
                {
                    if (CurrentListing.Property.Owner.PersonEmails.Count() == 0)
                        CurrentListing.Property.Owner.PersonEmails.Add(new PersonEmail() { Email = new Email() });
                    CurrentListing.Property.Owner.PersonEmails[0].Email.EmailAddres = GetControlValue<string>("txtOwnerEmail");
                }
                else
                {
                    if (CurrentListing.Property.Owner != null)
                    {
                        if (CurrentListing.Property.Owner.PersonEmails.Count() != 0)
                            Factory<calviNoDataContext>.Remove(CurrentListing.Property.Owner.PersonEmails[0]);
                    }
                }
            }
            else
            {
                // This condition is the exact negation of the outer one, so it holds whenever this
                // branch runs. The owner's first phone and email are removed, Property.Owner is
                // cleared, and then the Person and the ContactablePerson are removed.
                if (string.IsNullOrEmpty(GetControlValue<string>("txtOwner")) && string.IsNullOrEmpty(GetControlValue<string>("txtOwnerPhone")) && string.IsNullOrEmpty(GetControlValue<string>("txtOwnerEmail")))
                {
                    if (CurrentListing.Property.Owner != null)
                    {
                        var owner = CurrentListing.Property.Owner;
                        if (owner.PersonPhones.Count() != 0)
                            Factory<calviNoDataContext>.Remove(owner.PersonPhones[0]);
                        if (owner.PersonEmails.Count() != 0)
                            Factory<calviNoDataContext>.Remove(owner.PersonEmails[0]);

                        CurrentListing.Property.Owner = null;
                        var p = owner.Person;
                        Factory<calviNoDataContext>.Remove(p);
                        Factory<calviNoDataContext>.Remove(owner);
                    }
                }
            }
            // Occupant handling mirrors the owner block. Any of the three fields keeps or creates
            // the ContactablePerson, only the first phone and email entries are written or
            // removed, and all three fields blank removes the whole occupant.
            if (!string.IsNullOrEmpty(GetControlValue<string>("txtOccupant")) || !string.IsNullOrEmpty(GetControlValue<string>("txtOccupantPhone")) || !string.IsNullOrEmpty(GetControlValue<string>("txtOccupantEmail")))
            {
                if (CurrentListing.Property.Occupant == null || CurrentListing.Property.Occupant == null)
                    CurrentListing.Property.Occupant = new ContactablePerson() { Person = new Person(), SiteId = RewriteUrlHelper.SiteID };
                CurrentListing.Property.Occupant.Person.FirstName = GetControlValue<string>("txtOccupant").Trim();
                if (!string.IsNullOrEmpty(GetControlValue<string>("txtOccupantPhone")))
                {
                    if (CurrentListing.Property.Occupant.PersonPhones.Count() == 0)
                        CurrentListing.Property.Occupant.PersonPhones.Add(new PersonPhone() { Phone = new Phone() });
                    CurrentListing.Property.Occupant.PersonPhones[0].Phone.LocalNumber = GetControlValue<string>("txtOccupantPhone");
                }
                else
                {
                    if (CurrentListing.Property.Occupant != null)
                    {
                        if (CurrentListing.Property.Occupant.PersonPhones.Count() != 0)
                            Factory<calviNoDataContext>.Remove(CurrentListing.Property.Occupant.PersonPhones[0]);
                    }
                }
                if (!string.IsNullOrEmpty(GetControlValue<string>("txtOccupantEmail")))
                {
                    if (CurrentListing.Property.Occupant.PersonEmails.Count() == 0)
                        CurrentListing.Property.Occupant.PersonEmails.Add(new PersonEmail() { Email = new Email() });
                    CurrentListing.Property.Occupant.PersonEmails[0].Email.EmailAddres = GetControlValue<string>("txtOccupantEmail");
                }
                else
                {
                    if (CurrentListing.Property.Occupant != null)
                    {
                        if (CurrentListing.Property.Occupant.PersonEmails.Count() != 0)
                            Factory<calviNoDataContext>.Remove(CurrentListing.Property.Occupant.PersonEmails[0]);
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(GetControlValue<string>("txtOccupant")) && string.IsNullOrEmpty(GetControlValue<string>("txtOccupantPhone")) && string.IsNullOrEmpty(GetControlValue<string>("txtOccupantEmail")))
                {
                    if (CurrentListing.Property.Occupant != null)
                    {
                        var occ = CurrentListing.Property.Occupant;
                        if (occ.PersonPhones.Count() != 0)
                            Factory<calviNoDataContext>.Remove(occ.PersonPhones[0]);
                        if (occ.PersonEmails.Count() != 0)
                            Factory<calviNoDataContext>.Remove(occ.PersonEmails[0]);

                        CurrentListing.Property.Occupant = null;
                        var p = occ.Person;
                        Factory<calviNoDataContext>.Remove(p);
                        Factory<calviNoDataContext>.Remove(occ);
                    }
                }
            }

            // Calling ToString on a null bool? returns an empty string. This branch therefore runs
            // only when the checkbox yields true or false, and the Community is created on demand
            // to hold the flag.
            if (!string.IsNullOrEmpty(GetControlValue<bool?>("chkAdultCommunity").ToString()))
            {
                if (CurrentListing.Property.Community == null ||
                    CurrentListing.Property.Community == null)
                {
                    CurrentListing.Property.Community = new ralmeVio.Data.Entities.Community();
                }

                CurrentListing.Property.Community.SeniorCommunityPresent = GetControlValue<bool?>("chkAdultCommunity");
            }

            // School data also needs a Community, so one is created here when a district name or
            // number is given even if the adult flag had no value.
            if (!string.IsNullOrEmpty(GetControlValue<string>("ddlSchoolDistrict")) || !string.IsNullOrEmpty(GetControlValue<string>("txtSchoolDistrictNr")))
            {
                if (CurrentListing.Property.Community == null)
                {
                    CurrentListing.Property.Community = new ralmeVio.Data.Entities.Community();
                }

                // A new CommunitySchool is added when a school district or number is given and no
                // school exists yet. Only the first school at index 0 is then written below.
                if (CurrentListing.Property.Community.CommunitySchools.Count == 0)
                    CurrentListing.Property.Community.CommunitySchools.Add(new CommunitySchool());
            }

            // The school at index 0 is always marked Elementary and gets the district number and
            // name from the controls. The adult flag is also written through the school's
            // Community reference.
            if (CurrentListing.Property.Community != null)
            {
                if (CurrentListing.Property.Community.CommunitySchools.Count > 0)
                {
                    CurrentListing.Property.Community.CommunitySchools[0].SchoolCategory = SchoolCategory.Elementary;
                    CurrentListing.Property.Community.CommunitySchools[0].DistrictNumber = GetControlValue<int?>("txtSchoolDistrictNr");
                    CurrentListing.Property.Community.CommunitySchools[0].SchoolName = GetControlValue<string>("ddlSchoolDistrict");
                    CurrentListing.Property.Community.CommunitySchools[0].Community.SeniorCommunityPresent = GetControlValue<bool?>("chkAdultCommunity");
                }
            }

            // The transit fields are plain text copies of their controls.
            CurrentListing.Property.SubwayStations = GetControlValue<string>("txtSubwatStation");
            CurrentListing.Property.SubwayLines = GetControlValue<string>("txtSubwayLine");
            CurrentListing.Property.BusStops = GetControlValue<string>("txtBusStop");

            // An Undefined exposure is stored as null; any other exposure enum value is stored as
            // its int value.
            ExposureType exposureType = GetControlValue<ralmeVio.Data.ExposureType>("ddlExposure");
            if (exposureType != ExposureType.Undefined)
                CurrentListing.Property.GeographicDataExposure = (int)exposureType;
            else
                CurrentListing.Property.GeographicDataExposure = null;
        }

        /// <summary>
        /// Creates the Address when it is missing and copies every address control onto it, always
        /// with the PropertyAddress category. MapCoordinate is called last, so it sees the values
        /// just written, including the latitude, longitude and the flag for mapping by them.
        /// </summary>
        private void SaveAddress()
        {
            if (CurrentListing.Property.Address == null || CurrentListing.Property.Address == null)
            {
                CurrentListing.Property.Address = new Address();
            }

            CurrentListing.Property.Address.DisplayAddress = GetControlValue<bool?>("chkDisplayAddressOnline");
            CurrentListing.Property.Address.AddressCategory = AddressType.PropertyAddress;
            CurrentListing.Property.Address.StreetNumber = GetControlValue<string>("txtStreetNumber");
            CurrentListing.Property.Address.StreetName = GetControlValue<string>("txtStreetName");
            CurrentListing.Property.Address.StreetSuffix = GetControlValue<string>("ddlStreetSfx");
            CurrentListing.Property.Address.StreetDirPrefix = GetControlValue<string>("ddlStreetDir");
            CurrentListing.Property.Address.UnitNumber = GetControlValue<string>("txtUnitApt");
            CurrentListing.Property.Address.StateOrProvince = GetControlValue<string>("ddlState");
            CurrentListing.Property.Address.County = GetControlValue<string>("ddlRegion");
            CurrentListing.Property.Address.City = GetControlValue<string>("ddlTown");
            CurrentListing.Property.Address.Zip = GetControlValue<string>("txtZipCode");
            CurrentListing.Property.Address.StreetAdditionalInfo = GetControlValue<string>("txtCrossSt");
            CurrentListing.Property.Address.Zip4 = GetControlValue<string>("txtZip4");
            CurrentListing.Property.Address.SecArea = GetControlValue<string>("txtSecArea");
            CurrentListing.Property.Address.Zoning = GetControlValue<string>("ddlZoning");
            CurrentListing.Property.Address.District = GetControlValue<string>("txtDistrict");
            CurrentListing.Property.Address.Section = GetControlValue<string>("txtSection");
            CurrentListing.Property.Address.CompassPoints = GetControlValue<string>("txtCompassPoints");
            CurrentListing.Property.Address.Latitude = GetControlValue<double?>("txtLatitude");
            CurrentListing.Property.Address.Longitude = GetControlValue<double?>("txtLongitude");
            CurrentListing.Property.Address.UseLatLongForMapping = GetControlValue<bool?>("chkUseLatLongForMapping");

            MapCoordinate(CurrentListing.Property.Address);
        }

        /// <summary>
        /// Creates the Building when it is missing and copies every building and interior control
        /// onto it through the cb alias. The pool and tennis dropdowns are packed into one field at
        /// the end.
        /// </summary>
        private void SaveBuilding()
        {
            if (CurrentListing.Property.Building == null)
            {
                CurrentListing.Property.Building = new Building();
            }

            Building cb = CurrentListing.Property.Building;
            cb.Bulkhead = GetControlValue<string>("ddlBulkhead");
            cb.Amenities = GetControlValue<string>("txtAmenities");
            cb.YearBuild = GetControlValue<int?>("txtApproxYrBuilt");
            cb.BuildingDesignStyle = GetControlValue<string>("ddlStyle");
            cb.BuildingDesignIsDisabilityAccessible = GetControlValue<bool?>("chkHandicapAccess");
            cb.BuildingDesignDisabilityFeatures = GetControlValue<string>("txtHandicapAccessDesc");
            cb.BuildingName = GetControlValue<string>("txtBuilding");
            cb.TaxUnitNumber = GetControlValue<int?>("txtTaxUnitNr");
            cb.Cable = GetControlValue<string>("ddlCable");
            cb.OfficePerc = GetControlValue<int?>("txtOfficePrc");
            cb.VacancyPerc = GetControlValue<int?>("txtVacancyPrc");
            cb.FloorLoad = GetControlValue<string>("txtFloorLoad");
            cb.Amps = GetControlValue<string>("txtAmps");
            cb.BuildingConstructionDeckDescription = GetControlValue<string>("ddlDeck");
            cb.BuildingConstructionPorchDescription = GetControlValue<string>("ddlPorch");
            cb.BuildingConstructionConstructionMaterials = GetControlValue<string>("txtConstruction");
            cb.BuildingConstructionDevelopment = GetControlValue<string>("txtDevelopment");
            cb.BuildingDescriptionWoodFloors = GetControlValue<bool?>("chkWoodFloors");
            cb.BuildingDescriptionNewConstruction = GetControlValue<bool?>("chkNewConstruction");
            cb.BuildingDescriptionIngroundSprinklers = GetControlValue<string>("ddlIngroundSprinklers");
            cb.BuildingDescriptionEatInKitchen = GetControlValue<bool?>("chkEatInKitchen");
            cb.BuildingDescriptionPoolDescription = GetControlValue<string>("txtPoolDesc");
            cb.BuildingDescriptionTennisCourtDescription = GetControlValue<string>("txtTennisCourtDesc");
            cb.BuildingDescriptionPropertyCondition = GetControlValue<string>("txtAppearance");
            cb.BuildingDescriptionBuildingSize = GetControlValue<string>("txtBuildingSize");
            cb.BuildingDescriptionFloorsInBuilding = GetControlValue<int?>("txtFloorsInBldg");
            cb.BuildingDescriptionUnitOnFloorNr = GetControlValue<int?>("txtUnitOnFloorNR");
            cb.BuildingDescriptionFloorsInUnit = GetControlValue<int?>("txtNrFloorsInUnit");
            cb.BuildingDescriptionElevator = GetControlValue<string>("ddlElevator");
            cb.BuildingDescriptionStories = GetControlValue<decimal?>("txtStories");
            cb.BuildingDescriptionLoadingDock = GetControlValue<string>("ddlLoadingDock");
            cb.BuildingDescriptionFurnished = GetControlValue<bool?>("chkFurnished");
            cb.BuildingDescriptionPrivateEntrance = GetControlValue<bool?>("chkPrivateEntrance");
            cb.InteriorWWCarpet = GetControlValue<string>("ddlWWCarpet");
            cb.InteriorCarpet = GetControlValue<string>("ddlCarpet");
            cb.InteriorSkylight = GetControlValue<string>("ddlSkylight");
            cb.InteriorFireplaceNumber = GetControlValue<int?>("txtFireplaces");
            cb.InteriorFinishedBasement = GetControlValue<string>("ddlFinishedBsmt");
            cb.InteriorSmoking = GetControlValue<bool?>("chkSmoking");
            cb.InteriorBuildingDescriptionCeilingHeight = GetControlValue<decimal?>("txtCeilingHeight");
            cb.InteriorKitchenType = GetControlValue<string>("txtKitchenType");
            cb.InteriorInteriorFeatures = GetControlValue<string>("txtInteriorFeatures");
            cb.Amenities = GetControlValue<string>("txtAmenities");

            // Pool and tennis are stored as "|pool|tennis|". For example, pool "Yes" with tennis
            // blank gives "|Yes||", and both blank give null instead of "|||".
            if (string.IsNullOrEmpty(GetControlValue<string>("ddlPool")) && string.IsNullOrEmpty(GetControlValue<string>("ddlTennisCourt")))
            {
                cb.BuildingDescriptionExistingStructures = null;
            }
            else
            {
                cb.BuildingDescriptionExistingStructures = string.Format("|{0}|{1}|", GetControlValue<string>("ddlPool"), GetControlValue<string>("ddlTennisCourt"));
            }
        }

        /// <summary>
        /// Income rows are addressed by their order number: slots 1 to 8 are line items, slot 9 is
        /// the total and slot 10 is the net. Each slot is fetched with GetIncomeByIncomeOrder and
        /// either filled and linked to the listing, or removed when its inputs are blank.
        /// </summary>
        private void SaveIncomes()
        {
            for (int i = 1; i <= 8; i++)
            {
                // A line item is kept when it has a description or an amount. For example, "Rent"
                // with a blank amount keeps the slot with a null IncomeAmount.
                if (!string.IsNullOrEmpty(GetControlValue<string>("txtDescription" + i.ToString())) || GetControlValue<decimal?>("txtIncome" + i.ToString()) != null)
                {
                    Income ig = Income.GetIncomeByIncomeOrder(CurrentListing, i);
                    ig.Listing = CurrentListing;
                    ig.IncomeDescription = GetControlValue<string>("txtDescription" + i.ToString());
                    ig.IncomeAmount = GetControlValue<decimal?>("txtIncome" + i.ToString());
                }
                else
                {
                    // A blank slot is removed only when the fetched Income has a nonzero
                    // ListingId; an Income with ListingId 0 is left alone.
                    Income ig = Income.GetIncomeByIncomeOrder(CurrentListing, i);
                    if (ig.ListingId != 0)
                        Factory<calviNoDataContext>.Remove(ig);
                }
            }

            // The total occupies slot 9 and stores only an amount, with no description. A blank
            // field removes the slot by the same ListingId rule as the line items.
            if (GetControlValue<decimal?>("txtTotalIncome") != null)
            {
                Income ig = Income.GetIncomeByIncomeOrder(CurrentListing, 9);
                ig.Listing = CurrentListing;
                ig.IncomeAmount = GetControlValue<decimal?>("txtTotalIncome");
            }
            else
            {
                Income ig = Income.GetIncomeByIncomeOrder(CurrentListing, 9);
                if (ig.ListingId != 0)
                    Factory<calviNoDataContext>.Remove(ig);
            }

            // The net income occupies slot 10 and is handled like the total: it is filled when
            // given and removed when blank under the same ListingId rule.
            if (GetControlValue<decimal?>("txtNetIncome") != null)
            {
                Income ig = Income.GetIncomeByIncomeOrder(CurrentListing, 10);
                ig.Listing = CurrentListing;
                ig.IncomeAmount = GetControlValue<decimal?>("txtNetIncome");
            }
            else
            {
                Income ig = Income.GetIncomeByIncomeOrder(CurrentListing, 10);
                if (ig.ListingId != 0)
                    Factory<calviNoDataContext>.Remove(ig);
            }
        }
    }
}
