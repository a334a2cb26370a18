/*
 * Copies the tax, contract, mortgage and participant sections of the listing editor into the
 * entity held by CurrentListing, one method per section. Each method reads controls by ID through
 * GetControlValue and writes the matching properties, so all of them change the same
 * CurrentListing instance. Tax values are set or cleared one by one on a Taxes object that is
 * created when first needed and is never dropped here. Contract and mortgage records are created
 * when any tested field has a value; otherwise they are detached from the listing and passed to
 * Remove. The three agent roles are matched by role and type, then replaced, added or, for the
 * co-listing agent only, removed to follow the dropdowns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.Data;
using ralmeVio.DataCore;
using ralmeVio.Components;
using ralmeVio.eResourceManager;
using ralmeVio.Files;
using NReco.PdfGenerator;
using ralmeVio.CMS;
using log4net;

namespace ralmeVio.Administration
{
	public partial class EditListings : AdministrationEditListings
	{
		#region Private Methods

		/// <summary>
		/// Saves the listing taxes.
		/// </summary>
		private void SaveListingTaxes()
		{
			// Every tax field follows the same pattern. A non-empty value creates the Taxes object
			// if it is missing and stores the value. An empty value only clears the property when
			// a Taxes object already exists, so an empty form on a listing without taxes creates
			// nothing.
			if (!string.IsNullOrEmpty(GetControlValue<string>("txtReserve")))
			{
				// The object is created lazily here and in every later block, so whichever field
				// is filled first creates it and the rest reuse it.
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				// Reserve is also one of the fields tested in SaveContractInformation, so a filled
				// reserve box both sets this tax value and keeps the contract record.
				CurrentListing.Taxes.Reserve = GetControlValue<string>("txtReserve");
			}
			else
			{
				// When the box is empty, the Taxes object itself stays on the listing even if all
				// its properties end up null, because this method never removes it.
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Reserve != null)
						CurrentListing.Taxes.Reserve = null;
				}
			}

			// For a nullable decimal, ToString gives an empty string only when there is no value,
			// so this test means "not null". A typed 0 gives "0", so it is stored as 0 and not
			// cleared.
			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtCommonCharges").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				// The control is read a second time here instead of reusing the value tested
				// above; both reads use the same control ID.
				CurrentListing.Taxes.CommonCharges = GetControlValue<decimal?>("txtCommonCharges");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.CommonCharges != null)
						CurrentListing.Taxes.CommonCharges = null;
				}
			}


			// Management, insurance, heating, sewer and electric are kept as strings, so whatever
			// the box returns is stored with no numeric conversion in this method.
			if (!string.IsNullOrEmpty(GetControlValue<string>("txtManagement")))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.ManagementTax = GetControlValue<string>("txtManagement");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.ManagementTax != null)
						CurrentListing.Taxes.ManagementTax = null;
				}
			}

			if (!string.IsNullOrEmpty(GetControlValue<string>("txtInsurance")))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Insurance = GetControlValue<string>("txtInsurance");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Insurance != null)
						CurrentListing.Taxes.Insurance = null;
				}
			}

			// Parking, maintenance and the expense lines below are nullable decimals and use the
			// same ToString test as common charges.
			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtParkingCharges").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.ParkingCharges = GetControlValue<decimal?>("txtParkingCharges");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.ParkingCharges != null)
						CurrentListing.Taxes.ParkingCharges = null;
				}
			}
			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtMaintenance").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Maintenance = GetControlValue<decimal?>("txtMaintenance");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Maintenance != null)
						CurrentListing.Taxes.Maintenance = null;
				}
			}

			if (!string.IsNullOrEmpty(GetControlValue<string>("txtHeating")))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Heating = GetControlValue<string>("txtHeating");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Heating != null)
						CurrentListing.Taxes.Heating = null;
				}
			}

			if (!string.IsNullOrEmpty(GetControlValue<string>("txtSewer")))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Sewer = GetControlValue<string>("txtSewer");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Sewer != null)
						CurrentListing.Taxes.Sewer = null;
				}
			}

			if (!string.IsNullOrEmpty(GetControlValue<string>("txtElectric")))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Electric = GetControlValue<string>("txtElectric");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Electric != null)
						CurrentListing.Taxes.Electric = null;
				}
			}
			// Rent, fuel and payroll come from the expense boxes and are stored on Taxes. The
			// contract record's rent amounts are read from separate boxes in
			// SaveContractInformation.
			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtRentExpense").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Rent = GetControlValue<decimal?>("txtRentExpense");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Rent != null)
						CurrentListing.Taxes.Rent = null;
				}
			}

			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtFuelExpense").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Fuel = GetControlValue<decimal?>("txtFuelExpense");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Fuel != null)
						CurrentListing.Taxes.Fuel = null;
				}
			}

			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtPayrollExpense").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Payroll = GetControlValue<decimal?>("txtPayrollExpense");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Payroll != null)
						CurrentListing.Taxes.Payroll = null;
				}
			}

			// The total is taken from its own box as entered and is not computed from the
			// individual expense fields. Changing an expense therefore leaves this total as typed.
			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtTotalExpenses").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.TotalExpenses = GetControlValue<decimal?>("txtTotalExpenses");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.TotalExpenses != null)
						CurrentListing.Taxes.TotalExpenses = null;
				}
			}

			// After this last block, the Taxes object, if it exists, mirrors the form, with blank
			// boxes stored as null.
			if (!string.IsNullOrEmpty(GetControlValue<decimal?>("txtMiscellaneousExpense").ToString()))
			{
				if (CurrentListing.Taxes == null)
					CurrentListing.Taxes = new Data.Entities.Taxes();
				CurrentListing.Taxes.Miscellaneous = GetControlValue<decimal?>("txtMiscellaneousExpense");
			}
			else
			{
				if (CurrentListing.Taxes != null)
				{
					if (CurrentListing.Taxes.Miscellaneous != null)
						CurrentListing.Taxes.Miscellaneous = null;
				}
			}
		}

		/// <summary>
		/// Saves the contract information.
		/// </summary>
		private void SaveContractInformation()
		{
			// Only the fields tested here decide whether the contract record is kept. The seasonal
			// rent, rent type and rent amount boxes are tested as well, so filling only those
			// keeps the record.
			if (GetControlValue<decimal?>("txtBrokerAgencyCompensation") != null
				|| GetControlValue<decimal?>("txtBuyerAgencyCompensation") != null
				|| GetControlValue<decimal?>("txtSellerAgencyCompensation") != null
				|| GetControlValue<decimal?>("txtRentingBrokerCompensation") != null
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtAgency"))
				|| (GetControlValue<bool?>("chkNegotiateDirect") != null && GetControlValue<bool?>("chkNegotiateDirect").Value.Equals(true))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlOwnerFinancing"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlOpenPrivateOrCMA"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtFinanceRestrictions"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtReserve"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtFees"))

				|| !string.IsNullOrEmpty(GetControlValue<string>("txtOtherFees"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtDeductiblePrc"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtPresBoardMgeAgent"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMgePhone"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlBylawsAttached"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlOwnerWillSubordinate"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlAgencyOffered"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtCompensationPaidBy"))

				|| !string.IsNullOrEmpty(GetControlValue<string>("txtTerms"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlLease"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlOptionToBuy"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtPermitExpDate"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtPermitNumber"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtSecurityDeposit"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlSeasonalOrYearRoundRental"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtOffSeasonRentDescription"))
				|| GetControlValue<decimal?>("txtOffSeasonRentAmount") != null
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtRentType1"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtRentType2"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtRentType3"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtRentType4"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtRentType5"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtRentType6"))
				|| GetControlValue<decimal?>("txtYearRentAmount") != null
				|| GetControlValue<decimal?>("txtWeeklyRentAmount") != null
				|| GetControlValue<decimal?>("txtMemorialLabourRentAmount") != null
				|| GetControlValue<decimal?>("txtJuneRentAmount") != null
				|| GetControlValue<decimal?>("txtJulyRentAmount") != null
				|| GetControlValue<decimal?>("txtJulyAugustRentAmount") != null
				|| GetControlValue<decimal?>("txtAugLabourDayRentAmount") != null)
			{
				// An existing record is reused, so every property below overwrites the stored
				// value, including with null for boxes left empty.
				if (CurrentListing.ContractInformation == null || CurrentListing.ContractInformation == null)
					CurrentListing.ContractInformation = new Data.Entities.ContractInformation();

				// All properties are assigned unconditionally once any tested field keeps the
				// record. Clearing one box while another box keeps the record alive therefore
				// writes null into that property.
				CurrentListing.ContractInformation.BrokerAgencyCompensation = GetControlValue<decimal?>("txtBrokerAgencyCompensation");
				CurrentListing.ContractInformation.BuyerAgencyCompensation = GetControlValue<decimal?>("txtBuyerAgencyCompensation");
				CurrentListing.ContractInformation.SellerAgencyCompensation = GetControlValue<decimal?>("txtSellerAgencyCompensation");
				CurrentListing.ContractInformation.RentingBrokerCompensation = GetControlValue<decimal?>("txtRentingBrokerCompensation");
				CurrentListing.ContractInformation.Agency = GetControlValue<string>("txtAgency");
				// The test above counts the checkbox only when it reads true, but its value is
				// stored here whatever it reads.
				CurrentListing.ContractInformation.NegotiateDirect = GetControlValue<bool?>("chkNegotiateDirect");
				CurrentListing.ContractInformation.OwnerFinancing = GetControlValue<string>("ddlOwnerFinancing");
				CurrentListing.ContractInformation.OpenPrivateOrCMA = GetControlValue<string>("ddlOpenPrivateOrCMA");
				CurrentListing.ContractInformation.FinanceRestrictions = GetControlValue<string>("txtFinanceRestrictions");

				CurrentListing.ContractInformation.Fees = GetControlValue<string>("txtFees");
				CurrentListing.ContractInformation.OtherFees = GetControlValue<string>("txtOtherFees");
				CurrentListing.ContractInformation.DeductiblePercent = GetControlValue<string>("txtDeductiblePrc");
				CurrentListing.ContractInformation.PresBoardMgeAgent = GetControlValue<string>("txtPresBoardMgeAgent");
				CurrentListing.ContractInformation.MgePhone = GetControlValue<string>("txtMgePhone");
				CurrentListing.ContractInformation.BylawsAttached = GetControlValue<string>("ddlBylawsAttached");
				CurrentListing.ContractInformation.OwnerWillSubordinate = GetControlValue<string>("ddlOwnerWillSubordinate");
				CurrentListing.ContractInformation.AgencyOffered = GetControlValue<string>("ddlAgencyOffered");
				CurrentListing.ContractInformation.CompensationPaidBy = GetControlValue<string>("txtCompensationPaidBy");

				CurrentListing.ContractInformation.Terms = GetControlValue<string>("txtTerms");
				CurrentListing.ContractInformation.Lease = GetControlValue<string>("ddlLease");
				CurrentListing.ContractInformation.OptionToBuy = GetControlValue<string>("ddlOptionToBuy");

				// The expiry date and permit number are tested above as non-empty strings but read
				// here as DateTime? and int?, so their conversion is left to GetControlValue.
				CurrentListing.ContractInformation.PermitExpireDate = GetControlValue<DateTime?>("txtPermitExpDate");
				CurrentListing.ContractInformation.PermitNumber = GetControlValue<int?>("txtPermitNumber");

				CurrentListing.ContractInformation.SeasonalOrYearRoundRental = GetControlValue<string>("ddlSeasonalOrYearRoundRental");
				CurrentListing.ContractInformation.OffSeasonRentDescription = GetControlValue<string>("txtOffSeasonRentDescription");
				CurrentListing.ContractInformation.OffSeasonRentAmount = GetControlValue<decimal?>("txtOffSeasonRentAmount");
				CurrentListing.ContractInformation.RentType1 = GetControlValue<string>("txtRentType1");
				CurrentListing.ContractInformation.RentType2 = GetControlValue<string>("txtRentType2");

				CurrentListing.ContractInformation.RentType3 = GetControlValue<string>("txtRentType3");
				CurrentListing.ContractInformation.RentType4 = GetControlValue<string>("txtRentType4");
				CurrentListing.ContractInformation.RentType5 = GetControlValue<string>("txtRentType5");
				CurrentListing.ContractInformation.RentType6 = GetControlValue<string>("txtRentType6");
				CurrentListing.ContractInformation.YearRentAmount = GetControlValue<decimal?>("txtYearRentAmount");

				CurrentListing.ContractInformation.WeeklyRentAmount = GetControlValue<decimal?>("txtWeeklyRentAmount");
				CurrentListing.ContractInformation.MemorialLabourRentAmount = GetControlValue<decimal?>("txtMemorialLabourRentAmount");
				CurrentListing.ContractInformation.JuneRentAmount = GetControlValue<decimal?>("txtJuneRentAmount");
				CurrentListing.ContractInformation.JulyRentAmount = GetControlValue<decimal?>("txtJulyRentAmount");
				CurrentListing.ContractInformation.JulyAugustRentAmount = GetControlValue<decimal?>("txtJulyAugustRentAmount");
				CurrentListing.ContractInformation.AugLabourDayRentAmount = GetControlValue<decimal?>("txtAugLabourDayRentAmount");
				// The security deposit is stored as a string, unlike the decimal rent amounts
				// above it.
				CurrentListing.ContractInformation.SecurityDeposit = GetControlValue<string>("txtSecurityDeposit");
			}
			else
			{
				// No tested field has a value. The existing record is detached from the listing
				// and handed to Remove; a listing without a record is left as it is.
				if (CurrentListing.ContractInformation != null)
				{
					// The local variable keeps a reference to the record so it can still be passed
					// to Remove after the listing property is cleared.
					ContractInformation contractInformation = CurrentListing.ContractInformation;

					CurrentListing.ContractInformation = null;
					Remove(contractInformation);
				}
			}
		}

		/// <summary>
		/// Saves the mortgage information.
		/// </summary>
		private void SaveMortgageInformation()
		{
			// Any one of these fifteen boxes being non-empty keeps the mortgage record. All of
			// them are tested as strings, so no numeric value is checked here.
			if (!string.IsNullOrEmpty(GetControlValue<string>("txtAssumableMtg1"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtAssumableMtg2"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtProposedMortgage"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtfirstAssumPrc"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtsecondAssumPrc"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtthirdAssumPrc"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMonthlyPayment1"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMonthlyPayment2"))

				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMonthlyPayment3"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlBankPrivate1"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlBankPrivate2"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("ddlBankPrivate3"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMaturityDate1"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMaturityDate2"))
				|| !string.IsNullOrEmpty(GetControlValue<string>("txtMaturityDate3")))
			{
				// An existing record is reused and every property below is overwritten from the
				// form, so no earlier value survives a save.
				if (CurrentListing.MortgageInformation == null)
					CurrentListing.MortgageInformation = new MortgageInformation();

				// The three mortgages are kept as parallel numbered fields; each group of amount,
				// percentage, payment, lender kind and maturity has one property per mortgage.
				CurrentListing.MortgageInformation.AssumableMtg1 = GetControlValue<string>("txtAssumableMtg1");
				CurrentListing.MortgageInformation.AssumableMtg2 = GetControlValue<string>("txtAssumableMtg2");
				CurrentListing.MortgageInformation.ProposedMortgage = GetControlValue<string>("txtProposedMortgage");
				CurrentListing.MortgageInformation.FirstAssumPrc = GetControlValue<string>("txtfirstAssumPrc");
				CurrentListing.MortgageInformation.SecondAssumPrc = GetControlValue<string>("txtsecondAssumPrc");
				CurrentListing.MortgageInformation.ThirdAssumPrc = GetControlValue<string>("txtthirdAssumPrc");
				CurrentListing.MortgageInformation.MonthlyPayment1 = GetControlValue<string>("txtMonthlyPayment1");
				CurrentListing.MortgageInformation.MonthlyPayment2 = GetControlValue<string>("txtMonthlyPayment2");
				CurrentListing.MortgageInformation.MonthlyPayment3 = GetControlValue<string>("txtMonthlyPayment3");
				CurrentListing.MortgageInformation.BankPrivate1 = GetControlValue<string>("ddlBankPrivate1");
				CurrentListing.MortgageInformation.BankPrivate2 = GetControlValue<string>("ddlBankPrivate2");
				CurrentListing.MortgageInformation.BankPrivate3 = GetControlValue<string>("ddlBankPrivate3");
				// Maturity dates are stored as strings, so no date conversion is requested here,
				// unlike the DateTime? read used for the permit expiry date.
				CurrentListing.MortgageInformation.MaturityDate1 = GetControlValue<string>("txtMaturityDate1");
				CurrentListing.MortgageInformation.MaturityDate2 = GetControlValue<string>("txtMaturityDate2");
				CurrentListing.MortgageInformation.MaturityDate3 = GetControlValue<string>("txtMaturityDate3");
			}
			else
			{
				// The record is detached and then passed to Remove, in the same order as the
				// contract record.
				if (CurrentListing.MortgageInformation != null)
				{
					MortgageInformation mortgageInformation = CurrentListing.MortgageInformation;

					CurrentListing.MortgageInformation = null;
					Remove(mortgageInformation);
				}
			}
		}

		/// <summary>
		/// Saves the participants.
		/// </summary>
		private void SaveParticipants()
		{
			// Finds the first participant with the listing-agent role and agent type. If more than
			// one matches, only the first is compared, replaced or kept.
			Participant listingParticipant = CurrentListing.ListingParticipants.Select(lp => lp)
															.Where(lp => ParticipantRole.ListingAgent == lp.ParticipantRole
																	  && ParticipantType.Agent == lp.ParticipantType)
															.FirstOrDefault();

			// An empty listing-agent dropdown leaves any existing listing agent untouched. Unlike
			// the co-listing agent below, it is not removed.
			if (GetControlValue<int?>("ddlListingAgent") != null)
			{
				if (listingParticipant != null)
				{
					// The member IDs are compared as nullable ints. An equal ID changes nothing,
					// so re-saving the same agent keeps the existing participant object.
					if (GetControlValue<int?>("ddlListingAgent") != listingParticipant.MemberId)
					{
						// A changed agent is not edited in place. The old participant is taken out
						// of the collection and handed to Remove, then a new ParticipantMember
						// with the same role and type is added.
						CurrentListing.ListingParticipants.Remove(listingParticipant);
						Remove(listingParticipant);

						// Role and type are set explicitly on the new participant so the
						// role-and-type lookup at the start of this method matches it on a later
						// save.
						CurrentListing.ListingParticipants.Add(new ParticipantMember
						{
							ParticipantRole = ParticipantRole.ListingAgent,
							ParticipantType = ParticipantType.Agent,
							MemberId = GetControlValue<int?>("ddlListingAgent")
						});
					}
				}
				else
				{
					// No listing agent exists yet, so a new participant is added with the selected
					// member ID.
					CurrentListing.ListingParticipants.Add(new ParticipantMember
					{
						ParticipantRole = ParticipantRole.ListingAgent,
						ParticipantType = ParticipantType.Agent,
						MemberId = GetControlValue<int?>("ddlListingAgent")
					});
				}
			}

			// This lookup runs after the listing-agent changes, against the updated collection.
			// Because the roles differ, those changes do not affect which co-listing participant
			// is found.
			Participant coListingParticipant = CurrentListing.ListingParticipants.Select(lp => lp)
															  .Where(lp => ParticipantRole.CoListingAgent == lp.ParticipantRole
																		&& ParticipantType.Agent == lp.ParticipantType)
															  .FirstOrDefault();

			// Example: stored co-listing member 7 and dropdown 9 removes the old participant and
			// adds a new one with 9. Dropdown 7 changes nothing. An empty dropdown removes the
			// stored participant.
			if (GetControlValue<int?>("ddlCoListingAgent") != null)
			{
				if (coListingParticipant != null)
				{
					if (GetControlValue<int?>("ddlCoListingAgent") != coListingParticipant.MemberId)
					{
						CurrentListing.ListingParticipants.Remove(coListingParticipant);
						Remove(coListingParticipant);

						CurrentListing.ListingParticipants.Add(new ParticipantMember
						{
							ParticipantRole = ParticipantRole.CoListingAgent,
							ParticipantType = ParticipantType.Agent,
							MemberId = GetControlValue<int?>("ddlCoListingAgent")
						});
					}
				}
				else
				{
					// A new co-listing participant is added with the selected member ID, since
					// none matched the role and type.
					CurrentListing.ListingParticipants.Add(new ParticipantMember
					{
						ParticipantRole = ParticipantRole.CoListingAgent,
						ParticipantType = ParticipantType.Agent,
						MemberId = GetControlValue<int?>("ddlCoListingAgent")
					});
				}
			}
			else
			{
				// Only the co-listing role is cleared when its dropdown is empty; the listing and
				// selling agents are kept in that case.
				if (coListingParticipant != null)
				{
					CurrentListing.ListingParticipants.Remove(coListingParticipant);
					Remove(coListingParticipant);
				}
			}

			// The selling agent follows the listing-agent rules: it is set when missing, replaced
			// on a different ID, and left in place when the dropdown is empty.
			Participant sellingParticipant = CurrentListing.ListingParticipants.Select(lp => lp)
															  .Where(lp => ParticipantRole.SellingAgent == lp.ParticipantRole
																		&& ParticipantType.Agent == lp.ParticipantType)
															  .FirstOrDefault();

			if (GetControlValue<int?>("ddlSellingAgent") != null)
			{
				if (sellingParticipant != null)
				{
					// Replacement uses the same order as the other roles: remove from the
					// collection, pass to Remove, then add a newly created participant object.
					if (GetControlValue<int?>("ddlSellingAgent") != sellingParticipant.MemberId)
					{
						CurrentListing.ListingParticipants.Remove(sellingParticipant);
						Remove(sellingParticipant);

						CurrentListing.ListingParticipants.Add(new ParticipantMember
						{
							ParticipantRole = ParticipantRole.SellingAgent,
							ParticipantType = ParticipantType.Agent,
							MemberId = GetControlValue<int?>("ddlSellingAgent")
						});
					}
				}
				else
				{
					CurrentListing.ListingParticipants.Add(new ParticipantMember
					{
						ParticipantRole = ParticipantRole.SellingAgent,
						ParticipantType = ParticipantType.Agent,
						MemberId = GetControlValue<int?>("ddlSellingAgent")
					});
				}
			}
		}

		#endregion Private Methods
	}
}
