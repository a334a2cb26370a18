/*
 * Works out figures for an administration page that edits one property listing, and decides
 * whether its controls may be edited. TotalExpenses and TotalIncome both read from CurrentListing.
 * The listing type and subtype come from the query string and are kept in ViewState. LoadValues
 * sets up a new listing with that type and subtype, then fills the page controls from the listing
 * and its property. ControlsEnabled and CanEditField decide whether those controls may be changed.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Data.DataContext;
using ralmeVio.Data;
using ralmeVio.eResourceManager;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Gives null when the listing is unsaved (Id 0) or has no Taxes record. Otherwise it
        /// starts at 0 and adds each amount that is present. For example, Rent 100, Electric "abc"
        /// and Payroll 50 give 150, because Electric does not parse as a number.
        /// </summary>
        private decimal? TotalExpenses
        {
            get
            {
                decimal? TotalExpenses = null;
                if (CurrentListing != null && CurrentListing.Id != 0)
                {
                    if (CurrentListing.Taxes != null)
                    {
                        TotalExpenses = 0;
                        if (CurrentListing.Taxes.Rent != null && CurrentListing.Taxes.Rent != null)
                            TotalExpenses += CurrentListing.Taxes.Rent;

                        if (CurrentListing.Taxes.Fuel != null && CurrentListing.Taxes.Fuel != null )
                            TotalExpenses += CurrentListing.Taxes.Fuel;

                        decimal ElectricAmt = 0;
                        // Electric is stored as text, so an entry that is not a number is skipped
                        // instead of stopping the whole total.
                        if (!string.IsNullOrEmpty(CurrentListing.Taxes.Electric ) && decimal.TryParse(CurrentListing.Taxes.Electric, out ElectricAmt))
                            TotalExpenses += ElectricAmt;

                        if (CurrentListing.Taxes.Maintenance != null && CurrentListing.Taxes.Maintenance != null)
                            TotalExpenses += CurrentListing.Taxes.Maintenance;

                        decimal InsuranceAmt = 0;
                        // Insurance is handled like Electric: it is added only when its text
                        // parses as a decimal.
                        if (!string.IsNullOrEmpty(CurrentListing.Taxes.Insurance) && decimal.TryParse(CurrentListing.Taxes.Insurance, out InsuranceAmt))
                            TotalExpenses += InsuranceAmt;

                        if (CurrentListing.Taxes.Payroll != null && CurrentListing.Taxes.Payroll != null)
                            TotalExpenses += CurrentListing.Taxes.Payroll;

                        if (CurrentListing.Property.PriceAnnualTax != null && CurrentListing.Property.PriceAnnualTax != null)
                            TotalExpenses += CurrentListing.Property.PriceAnnualTax;

                        if (CurrentListing.ContractInformationAdditionalTaxes != null && CurrentListing.ContractInformationAdditionalTaxes != null)
                            TotalExpenses += CurrentListing.ContractInformationAdditionalTaxes;

                        if (CurrentListing.Taxes.Miscellaneous != null && CurrentListing.Taxes.Miscellaneous != null)
                            TotalExpenses += CurrentListing.Taxes.Miscellaneous;

                        return TotalExpenses;
                    }
                }

                return null;
            }
        }
        private decimal? TotalIncome
        {
            get
            {
                // Summing nullable decimals skips null amounts, and a listing with no incomes
                // gives 0 rather than null.
                decimal? TotalIncome = CurrentListing.Incomes.Sum(income => income.IncomeAmount);
                return TotalIncome;
            }
        }
        /// <summary>
        /// The type is kept in ViewState so it lasts across postbacks; when it was never set, it
        /// reads as 0.
        /// </summary>
        private int PropType
        {
            get
            {
                if (ViewState["PropType"] == null)
                    ViewState["PropType"] = 0;
                return (int)ViewState["PropType"];
            }
            set
            {
                ViewState["PropType"] = value;
            }
        }

        private int PropSubType
        {
            get
            {
                if (ViewState["PropSubType"] == null)
                    ViewState["PropSubType"] = 0;
                return (int)ViewState["PropSubType"];
            }
            set
            {
                ViewState["PropSubType"] = value;
            }
        }

        /// <summary>
        /// Query-string values, when present, replace the stored type and subtype. int.Parse throws
        /// if a value is not an integer. These values are set before the new-listing block below,
        /// which reads them.
        /// </summary>
        private void LoadValues()
        {
            if (!string.IsNullOrEmpty(Request.QueryString["rblListingType"]))
                PropType = int.Parse(Request.QueryString["rblListingType"]);

            if (!string.IsNullOrEmpty(Request.QueryString["rblListingSubType"]))
                PropSubType = int.Parse(Request.QueryString["rblListingSubType"]);

            // Only a new listing (ListingId 0) is given the site, type and MyListings source. Its
            // property is created as not for persistence when missing. An existing listing keeps
            // its saved values.
            if (ListingId == 0)
            {
                if (CurrentListing.Property == null)
                    CurrentListing.Property = Factory<calviNoDataContext>.GetEntityOrNewNotForPersistence<Property, int>(0);

                CurrentListing.SiteId = SiteId;
                CurrentListing.Property.PropertyTypeId = PropType;
                
                // A subtype of 0 means none was chosen, so the property's subtype is left alone.
                if (PropSubType != 0)
                {   
                    CurrentListing.Property.PropertySubTypeId = PropSubType;
                    CurrentListing.Property.PropertySubType = PropertySubType.GetBySubTypeID(PropSubType);
                }
                CurrentListing.ListingSource = ListingSource.MyListings;                
            }

            LoadListingValues(CurrentListing);
            LoadPropertyValues(CurrentListing.Property);

            // The date control is checked after the listing has been loaded, so a saved date is
            // kept and only a blank one becomes now.
            if (string.IsNullOrEmpty(GetControlValue<string>("txtListingDate")))
                SetControlValue<DateTime>("txtListingDate", DateTime.Now);


            if (PropSubType == 13)
                RemoveSingleFamilyinMultifamily();
        }

        #region Properties

        private bool ControlsEnabled
        {
            get
            {
                // Editing is allowed when the listing came from MyListings and CanEdit holds, or
                // when the user has Write permission, whatever the listing's source.
                return (CurrentListing.ListingSource.Equals(ListingSource.MyListings) && CanEdit) || HasAccess(PermissionLevel.Write);
            }
        }
        private bool CanEditField
        {
            get
            {
                // Unlike ControlsEnabled, this ignores the listing source and Write permission.
                return CanEdit;
            }
        }
        #endregion
    }
}
