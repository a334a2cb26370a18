<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.EditListings" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.Data" TagPrefix="rv" %>
<%@ Register Assembly="stubs" Namespace="AjaxControlToolkit" TagPrefix="act" %>
<%@ Register TagPrefix="el" TagName="Pictures" Src="EditListingPictures.ascx" %>
<div class="edit-listing">
<fieldset id="tabGeneral"><legend>General</legend>
  <div>MLS ID <asp:Label ID="lblMlsID" runat="server" /></div>
  <div>Web ID <asp:TextBox ID="txtWebID" runat="server" /></div>
  <div>Status <asp:DropDownList ID="ddlStatus" runat="server" /></div>
  <div>Listing type <asp:RadioButtonList ID="rblListingType" runat="server" RepeatLayout="Flow" /></div>
  <div>Listing subtype <asp:RadioButtonList ID="rblListingSubType" runat="server" RepeatLayout="Flow" /></div>
  <div>Property subtype <asp:DropDownList ID="ddlPropertySubTypes" runat="server" /></div>
  <div>Property type <asp:DropDownList ID="ddlPropertyType" runat="server" /></div>
  <div>Listing agent <asp:DropDownList ID="ddlListingAgent" runat="server" /></div>
  <div>Co-listing agent <asp:DropDownList ID="ddlCoListingAgent" runat="server" /></div>
  <div>Selling agent <asp:DropDownList ID="ddlSellingAgent" runat="server" /></div>
  <div>Listing office <asp:DropDownList ID="ddlListingOffice" runat="server" /></div>
  <div>Show listing online <asp:CheckBox ID="chkShowListingOnline" runat="server" /></div>
  <div>Hide from Zillow <asp:CheckBox ID="chkHideFromZillow" runat="server" /></div>
  <div>Listing date <rv:DateBox ID="txtListingDate" runat="server" /></div>
  <div>Expiration date <rv:DateBox ID="txtExpDate" runat="server" /></div>
  <div>Closing date <rv:DateBox ID="txtListingDatesCloseDateTime" runat="server" /></div>
  <div>Days on market <asp:TextBox ID="txtDaysOnMarket" runat="server" /></div>
</fieldset>
<fieldset id="tabPrice"><legend>Price</legend>
  <div>Also for rent <asp:CheckBox ID="chkAlsoForRent" runat="server" /></div>
  <div>Call for price <asp:CheckBox ID="chkCallForPrice" runat="server" AutoPostBack="true" OnCheckedChanged="chkCallForPrice_CheckChanged" /></div>
  <div>Display price online <asp:CheckBox ID="chkDisplayPriceOnline" runat="server" /></div>
  <div>Price range listing <asp:CheckBox ID="chkPriceRangeListing" runat="server" AutoPostBack="true" OnCheckedChanged="chkPriceRangeListing_CheckedChanged" /></div>
  <div>Rental type <asp:CheckBoxList ID="chkRentalType" runat="server" RepeatLayout="Flow" /></div>
  <div>Sale or rent <asp:DropDownList ID="ddlSaleOrRent" runat="server" /></div>
  <div>Low price <asp:Literal ID="litListingLowPrice" runat="server" /></div>
  <div>Listing price <asp:Literal ID="litListingPrice" runat="server" /></div>
  <div>High price <asp:Literal ID="litListingPriceHigh" runat="server" /></div>
  <div>Additional taxes <asp:TextBox ID="txtAdditionalTaxes" runat="server" /></div>
  <div>Cash down <asp:TextBox ID="txtCashDown" runat="server" /></div>
  <div>High price <rv:PriceBox ID="txtListingHighPrice" runat="server" /></div>
  <div>Low price <rv:PriceBox ID="txtListingLowPrice" runat="server" /></div>
  <div>Listing price <rv:PriceBox ID="txtListingPrice" runat="server" /></div>
  <div>Closing price <rv:PriceBox ID="txtListingPricingClosePrice" runat="server" /></div>
  <div>Rent income <asp:TextBox ID="txtRentIncome" runat="server" /></div>
  <div>Rent per sq ft <asp:TextBox ID="txtRentPerSquareFoot" runat="server" /></div>
  <div>Rental price <rv:PriceBox ID="txtRentalPrice" runat="server" /></div>
  <div>Income 1 <asp:TextBox ID="txtDescription1" runat="server" /> <asp:TextBox ID="txtIncome1" runat="server" /></div>
  <div>Income 2 <asp:TextBox ID="txtDescription2" runat="server" /> <asp:TextBox ID="txtIncome2" runat="server" /></div>
  <div>Income 3 <asp:TextBox ID="txtDescription3" runat="server" /> <asp:TextBox ID="txtIncome3" runat="server" /></div>
  <div>Income 4 <asp:TextBox ID="txtDescription4" runat="server" /> <asp:TextBox ID="txtIncome4" runat="server" /></div>
  <div>Income 5 <asp:TextBox ID="txtDescription5" runat="server" /> <asp:TextBox ID="txtIncome5" runat="server" /></div>
  <div>Income 6 <asp:TextBox ID="txtDescription6" runat="server" /> <asp:TextBox ID="txtIncome6" runat="server" /></div>
  <div>Income 7 <asp:TextBox ID="txtDescription7" runat="server" /> <asp:TextBox ID="txtIncome7" runat="server" /></div>
  <div>Income 8 <asp:TextBox ID="txtDescription8" runat="server" /> <asp:TextBox ID="txtIncome8" runat="server" /></div>
</fieldset>
<fieldset id="tabAddress"><legend>Address</legend>
  <div>Display address online <asp:CheckBox ID="chkDisplayAddressOnline" runat="server" /></div>
  <div>Street number <asp:TextBox ID="txtStreetNumber" runat="server" /></div>
  <div>Street direction <asp:DropDownList ID="ddlStreetDir" runat="server" /></div>
  <div>Street name <asp:TextBox ID="txtStreetName" runat="server" /></div>
  <div>Street suffix <asp:DropDownList ID="ddlStreetSfx" runat="server" /></div>
  <div>Unit/Apt. <asp:TextBox ID="txtUnitApt" runat="server" /></div>
  <div>State <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" /></div>
  <div>Region <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" /></div>
  <div>Town <asp:DropDownList ID="ddlTown" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTown_SelectedIndexChanged" /></div>
  <div>Zip <asp:DropDownList ID="ddlZip" runat="server" /></div>
  <div>Zip code <asp:TextBox ID="txtZipCode" runat="server" /></div>
  <div>Zip <asp:RadioButtonList ID="chkZip" runat="server" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="chkZip_OnSelectedIndexChanged" /></div>
  <div>Zip4 <asp:TextBox ID="txtZip4" runat="server" /></div>
  <div>Cross street <asp:TextBox ID="txtCrossSt" runat="server" /></div>
  <div>Area <asp:TextBox ID="txtSecArea" runat="server" /></div>
  <div>Zoning <asp:DropDownList ID="ddlZoning" runat="server" /></div>
  <div>District <asp:TextBox ID="txtDistrict" runat="server" /></div>
  <div>Section <asp:TextBox ID="txtSection" runat="server" /></div>
  <div>Compass points <asp:TextBox ID="txtCompassPoints" runat="server" /></div>
  <div>Latitude <asp:TextBox ID="txtLatitude" runat="server" /></div>
  <div>Longitude <asp:TextBox ID="txtLongitude" runat="server" /></div>
  <div>Use latitude and longitude for the map <asp:CheckBox ID="chkUseLatLongForMapping" runat="server" /></div>
  <div>Private address <asp:TextBox ID="txtPrivateAddress" runat="server" /></div>
  <div>Subway station <asp:TextBox ID="txtSubwatStation" runat="server" /></div>
  <div>Subway line <asp:TextBox ID="txtSubwayLine" runat="server" /></div>
  <div>Bus stop <asp:TextBox ID="txtBusStop" runat="server" /></div>
  <div>Exposure <asp:DropDownList ID="ddlExposure" runat="server" /></div>
</fieldset>
<fieldset id="tabRooms"><legend>Rooms</legend>
  <div>Total rooms <asp:TextBox ID="txtTotalRooms" runat="server" /></div>
  <div>Bedrooms <asp:TextBox ID="txtBedrooms" runat="server" /></div>
  <div>Full baths <asp:TextBox ID="txtBathsFull" runat="server" /></div>
  <div>Half baths <asp:TextBox ID="txtBathHalf" runat="server" /></div>
  <div>Kitchens <asp:TextBox ID="txtKitchens" runat="server" /></div>
  <div>Eat-in kitchen <asp:CheckBox ID="chkEatInKitchen" runat="server" /></div>
  <div>Auxiliary rooms <asp:TextBox ID="txtAuxiliaryRooms" runat="server" /></div>
  <div>Dining room <asp:DropDownList ID="ddlDiningRoom" runat="server" /></div>
  <div>Den/family room <asp:DropDownList ID="ddlDenFamilyRoom" runat="server" /></div>
  <div>Office <asp:DropDownList ID="ddlOffice" runat="server" /></div>
  <div>Basement <asp:DropDownList ID="ddlBasement" runat="server" /></div>
  <div>Attic <asp:DropDownList ID="ddlAttic" runat="server" /></div>
  <div>Basement subfloor <asp:TextBox ID="txtBsmtSubfloorDesc" runat="server" /></div>
  <div>First floor <asp:TextBox ID="txtfirstFloorDesc" runat="server" /></div>
  <div>Second floor <asp:TextBox ID="txtsecondFloorDesc" runat="server" /></div>
  <div>Third floor <asp:TextBox ID="txtthirdFloorDesc" runat="server" /></div>
</fieldset>
<fieldset id="tabRemarks"><legend>Remarks</legend>
  <div>Description <asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" /></div>
  <div>Enhanced description <asp:TextBox ID="txtEnhancedDescription" runat="server" TextMode="MultiLine" /></div>
  <div>Title tag <asp:TextBox ID="txtTitleTag" runat="server" /></div>
  <div>Advertising tag <asp:TextBox ID="txtAdvertisingTag" runat="server" /></div>
  <div>Show instructions <asp:TextBox ID="txtShowInstructions" runat="server" TextMode="MultiLine" /></div>
</fieldset>
<fieldset id="tabDetails"><legend>Details</legend>
  <div>Adult community <asp:CheckBox ID="chkAdultCommunity" runat="server" /></div>
  <div>Beach rights <asp:CheckBox ID="chkBeachRights" runat="server" /></div>
  <div>Cats <asp:CheckBox ID="chkCats" runat="server" /></div>
  <div>Cul-de-sac <asp:CheckBox ID="chkCulDeSac" runat="server" /></div>
  <div>Docking rights <asp:CheckBox ID="chkDockingRights" runat="server" /></div>
  <div>Dogs <asp:CheckBox ID="chkDogs" runat="server" /></div>
  <div>Furnished <asp:CheckBox ID="chkFurnished" runat="server" /></div>
  <div>Garage <asp:CheckBox ID="chkGarage" runat="server" /></div>
  <div>Handicap access <asp:CheckBox ID="chkHandicapAccess" runat="server" /></div>
  <div>Foreclosure <asp:CheckBox ID="chkIsForeclose" runat="server" /></div>
  <div>Short sale <asp:CheckBox ID="chkIsShortSale" runat="server" /></div>
  <div>Show the video online <asp:CheckBox ID="chkListingVideoShowOnline" runat="server" /></div>
  <div>Negotiate direct <asp:CheckBox ID="chkNegotiateDirect" runat="server" /></div>
  <div>New construction <asp:CheckBox ID="chkNewConstruction" runat="server" /></div>
  <div>Pets <asp:CheckBox ID="chkPets" runat="server" /></div>
  <div>Pet restrictions <asp:CheckBox ID="chkPetsRestrictions" runat="server" /></div>
  <div>Private entrance <asp:CheckBox ID="chkPrivateEntrance" runat="server" /></div>
  <div>Show3DVirtualTourOnline <asp:CheckBox ID="chkShow3DVirtualTourOnline" runat="server" /></div>
  <div>ShowVirtualTourOnline1 <asp:CheckBox ID="chkShowVirtualTourOnline1" runat="server" /></div>
  <div>ShowVirtualTourOnline2 <asp:CheckBox ID="chkShowVirtualTourOnline2" runat="server" /></div>
  <div>ShowVirtualTourOnline3 <asp:CheckBox ID="chkShowVirtualTourOnline3" runat="server" /></div>
  <div>ShowVirtualTourOnline4 <asp:CheckBox ID="chkShowVirtualTourOnline4" runat="server" /></div>
  <div>Smoking <asp:CheckBox ID="chkSmoking" runat="server" /></div>
  <div>Supersedes <asp:CheckBox ID="chkSupersedes" runat="server" /></div>
  <div>Waterfront <asp:CheckBox ID="chkWaterfront" runat="server" /></div>
  <div>Waterview <asp:CheckBox ID="chkWaterview" runat="server" /></div>
  <div>Wood floors <asp:CheckBox ID="chkWoodFloors" runat="server" /></div>
  <div>A/C <asp:DropDownList ID="ddlAC" runat="server" /></div>
  <div>Agency offered <asp:DropDownList ID="ddlAgencyOffered" runat="server" /></div>
  <div>BankPrivate1 <asp:DropDownList ID="ddlBankPrivate1" runat="server" /></div>
  <div>BankPrivate2 <asp:DropDownList ID="ddlBankPrivate2" runat="server" /></div>
  <div>BankPrivate3 <asp:DropDownList ID="ddlBankPrivate3" runat="server" /></div>
  <div>Beach rights <asp:DropDownList ID="ddlBeachRights" runat="server" /></div>
  <div>Board health approved <asp:DropDownList ID="ddlBoardHealthApproved" runat="server" /></div>
  <div>Building permit <asp:DropDownList ID="ddlBuildingPermit" runat="server" /></div>
  <div>Bulkhead <asp:DropDownList ID="ddlBulkhead" runat="server" /></div>
  <div>Business type <asp:ListBox ID="ddlBusinessType" runat="server" SelectionMode="Multiple" /></div>
  <div>Bylaws attached <asp:DropDownList ID="ddlBylawsAttached" runat="server" /></div>
  <div>Cable <asp:DropDownList ID="ddlCable" runat="server" /></div>
  <div>Carpet <asp:DropDownList ID="ddlCarpet" runat="server" /></div>
  <div>Deck <asp:DropDownList ID="ddlDeck" runat="server" /></div>
  <div>Detached/attached <asp:DropDownList ID="ddlDetAtt" runat="server" /></div>
  <div>Dishwasher <asp:DropDownList ID="ddlDishWasher" runat="server" /></div>
  <div>Docking rights <asp:DropDownList ID="ddlDockingRights" runat="server" /></div>
  <div>Driveway <asp:DropDownList ID="ddlDriveway" runat="server" /></div>
  <div>Dryer <asp:DropDownList ID="ddlDryer" runat="server" /></div>
  <div>Eat-in kitchen <asp:DropDownList ID="ddlEatInKitchen" runat="server" /></div>
  <div>Electric <asp:DropDownList ID="ddlElectric" runat="server" /></div>
  <div>Elevator <asp:DropDownList ID="ddlElevator" runat="server" /></div>
  <div>Exclusions <asp:DropDownList ID="ddlExclusions" runat="server" /></div>
  <div>Fence <asp:DropDownList ID="ddlFence" runat="server" /></div>
  <div>Finished basement <asp:DropDownList ID="ddlFinishedBsmt" runat="server" /></div>
  <div>Foreclosure <asp:DropDownList ID="ddlForeclosure" runat="server" /></div>
  <div>Fuel <asp:DropDownList ID="ddlFuel" runat="server" /></div>
  <div>Furnished <asp:DropDownList ID="ddlFurnished" runat="server" /></div>
  <div>Garage type <asp:DropDownList ID="ddlGarageType" runat="server" /></div>
  <div>Garbage removal <asp:DropDownList ID="ddlGarbageRemoval" runat="server" /></div>
  <div>Gas <asp:DropDownList ID="ddlGas" runat="server" /></div>
  <div>Government approval pending <asp:DropDownList ID="ddlGovernmentApprovalPending" runat="server" /></div>
  <div>Ground care <asp:DropDownList ID="ddlGroundCare" runat="server" /></div>
  <div>Heat <asp:DropDownList ID="ddlHeat" runat="server" /></div>
  <div>Inground sprinklers <asp:DropDownList ID="ddlIngroundSprinklers" runat="server" /></div>
  <div>Inventory included <asp:DropDownList ID="ddlInventoryIncluded" runat="server" /></div>
  <div>Land city water <asp:DropDownList ID="ddlLandCityWater" runat="server" /></div>
  <div>Land electric <asp:DropDownList ID="ddlLandElectric" runat="server" /></div>
  <div>Land gas <asp:DropDownList ID="ddlLandGas" runat="server" /></div>
  <div>Land sewer <asp:DropDownList ID="ddlLandSewer" runat="server" /></div>
  <div>Lease <asp:DropDownList ID="ddlLease" runat="server" /></div>
  <div>Level/rolling <asp:DropDownList ID="ddlLevelRolling" runat="server" /></div>
  <div>Loading dock <asp:DropDownList ID="ddlLoadingDock" runat="server" /></div>
  <div>Lockbox <asp:DropDownList ID="ddlLockbox" runat="server" /></div>
  <div>Number of families <asp:DropDownList ID="ddlNrOfFamilies" runat="server" /></div>
  <div>Open, private or CMA <asp:DropDownList ID="ddlOpenPrivateOrCMA" runat="server" /></div>
  <div>Option to buy <asp:DropDownList ID="ddlOptionToBuy" runat="server" /></div>
  <div>Owner financing <asp:DropDownList ID="ddlOwnerFinancing" runat="server" /></div>
  <div>Owner will subordinate <asp:DropDownList ID="ddlOwnerWillSubordinate" runat="server" /></div>
  <div>Patio <asp:DropDownList ID="ddlPatio" runat="server" /></div>
  <div>Paved/unpaved <asp:DropDownList ID="ddlPavedUnpaved" runat="server" /></div>
  <div>Planning board approved <asp:DropDownList ID="ddlPlanningBoardApproved" runat="server" /></div>
  <div>Pool <asp:DropDownList ID="ddlPool" runat="server" /></div>
  <div>Pool care <asp:DropDownList ID="ddlPoolCare" runat="server" /></div>
  <div>Porch <asp:DropDownList ID="ddlPorch" runat="server" /></div>
  <div>Possible subdivisions <asp:DropDownList ID="ddlPossibleSubdivisions" runat="server" /></div>
  <div>Private entrance <asp:DropDownList ID="ddlPrivateEntrance" runat="server" /></div>
  <div>Refrigerator <asp:DropDownList ID="ddlRefrigerator" runat="server" /></div>
  <div>School district <asp:DropDownList ID="ddlSchoolDistrict" runat="server" /></div>
  <div>Seasonal or year-round rental <asp:DropDownList ID="ddlSeasonalOrYearRoundRental" runat="server" /></div>
  <div>Separate hot water heater <asp:DropDownList ID="ddlSepHotWaterHeater" runat="server" /></div>
  <div>Separate thermostat <asp:DropDownList ID="ddlSeparateThermostat" runat="server" /></div>
  <div>Sewer <asp:DropDownList ID="ddlSewer" runat="server" /></div>
  <div>Skylight <asp:DropDownList ID="ddlSkylight" runat="server" /></div>
  <div>Stoves <asp:DropDownList ID="ddlStoves" runat="server" /></div>
  <div>Style <asp:DropDownList ID="ddlStyle" runat="server" /></div>
  <div>Survey <asp:DropDownList ID="ddlSurvey" runat="server" /></div>
  <div>Tennis court <asp:DropDownList ID="ddlTennisCourt" runat="server" /></div>
  <div>Type of ownership <asp:DropDownList ID="ddlTypeOwnership" runat="server" /></div>
  <div>Type of sale <asp:ListBox ID="ddlTypeSale" runat="server" SelectionMode="Multiple" /></div>
  <div>Variance needed <asp:DropDownList ID="ddlVarianceNeeded" runat="server" /></div>
  <div>Wall-to-wall carpet <asp:DropDownList ID="ddlWWCarpet" runat="server" /></div>
  <div>Washer <asp:DropDownList ID="ddlWasher" runat="server" /></div>
  <div>Water <asp:DropDownList ID="ddlWater" runat="server" /></div>
  <div>Waterfront <asp:DropDownList ID="ddlWaterfront" runat="server" /></div>
  <div>Waterview <asp:DropDownList ID="ddlWaterview" runat="server" /></div>
  <div>Well <asp:DropDownList ID="ddlWell" runat="server" /></div>
  <div>Wooded/cleared <asp:DropDownList ID="ddlWoodedCleared" runat="server" /></div>
  <div>3DVirtualTourURL <asp:TextBox ID="txt3DVirtualTourURL" runat="server" /></div>
  <div>Acres <asp:TextBox ID="txtAcres" runat="server" /></div>
  <div>Agency <asp:TextBox ID="txtAgency" runat="server" /></div>
  <div>Amenities <asp:TextBox ID="txtAmenities" runat="server" /></div>
  <div>Amps <asp:TextBox ID="txtAmps" runat="server" /></div>
  <div>Appearance <asp:TextBox ID="txtAppearance" runat="server" /></div>
  <div>Approx. interior sq ft <asp:TextBox ID="txtApproxIntSqFt" runat="server" /></div>
  <div>Approx. year built <asp:TextBox ID="txtApproxYrBuilt" runat="server" /></div>
  <div>AssumableMtg1 <asp:TextBox ID="txtAssumableMtg1" runat="server" /></div>
  <div>AssumableMtg2 <asp:TextBox ID="txtAssumableMtg2" runat="server" /></div>
  <div>August to Labor Day rent <asp:TextBox ID="txtAugLabourDayRentAmount" runat="server" /></div>
  <div>Block <asp:TextBox ID="txtBlock" runat="server" /></div>
  <div>Broker agency compensation <asp:TextBox ID="txtBrokerAgencyCompensation" runat="server" /></div>
  <div>Broker open house end date <rv:DateBox ID="txtBrokerOpenHouseEndDate" runat="server" /></div>
  <div>Broker open house notes <asp:TextBox ID="txtBrokerOpenHouseNotes" runat="server" /></div>
  <div>Broker open house start date <rv:DateBox ID="txtBrokerOpenHouseStartDate" runat="server" /></div>
  <div>Broker open house time <asp:TextBox ID="txtBrokerOpenHouseTime" runat="server" /></div>
  <div>Building <asp:TextBox ID="txtBuilding" runat="server" /></div>
  <div>Building size <asp:TextBox ID="txtBuildingSize" runat="server" /></div>
  <div>Business age <asp:TextBox ID="txtBusinessAge" runat="server" /></div>
  <div>Buyer agency compensation <asp:TextBox ID="txtBuyerAgencyCompensation" runat="server" /></div>
  <div>Ceiling height <asp:TextBox ID="txtCeilingHeight" runat="server" /></div>
  <div>Common charges <asp:TextBox ID="txtCommonCharges" runat="server" /></div>
  <div>Compensation paid by <asp:TextBox ID="txtCompensationPaidBy" runat="server" /></div>
  <div>Construction <asp:TextBox ID="txtConstruction" runat="server" /></div>
  <div>Consumer open house end date <rv:DateBox ID="txtConsumerOpenHouseEndDate" runat="server" /></div>
  <div>Consumer open house notes <asp:TextBox ID="txtConsumerOpenHouseNotes" runat="server" /></div>
  <div>Consumer open house start date <rv:DateBox ID="txtConsumerOpenHouseStartDate" runat="server" /></div>
  <div>Consumer open house time <asp:TextBox ID="txtConsumerOpenHouseTime" runat="server" /></div>
  <div>Doing business as <asp:TextBox ID="txtDBA" runat="server" /></div>
  <div>Deductible % <asp:TextBox ID="txtDeductiblePrc" runat="server" /></div>
  <div>Development <asp:TextBox ID="txtDevelopment" runat="server" /></div>
  <div>Directions <asp:TextBox ID="txtDirections" runat="server" TextMode="MultiLine" /></div>
  <div>Electric <asp:TextBox ID="txtElectric" runat="server" /></div>
  <div>Fees <asp:TextBox ID="txtFees" runat="server" /></div>
  <div>Finance restrictions <asp:TextBox ID="txtFinanceRestrictions" runat="server" /></div>
  <div>Fireplaces <asp:TextBox ID="txtFireplaces" runat="server" /></div>
  <div>Fixtures equipment <asp:TextBox ID="txtFixturesEquipment" runat="server" /></div>
  <div>Floor load <asp:TextBox ID="txtFloorLoad" runat="server" /></div>
  <div>Floors in the building <asp:TextBox ID="txtFloorsInBldg" runat="server" /></div>
  <div>Frontage feet <asp:TextBox ID="txtFrontageFeet" runat="server" /></div>
  <div>Fuel expense <asp:TextBox ID="txtFuelExpense" runat="server" /></div>
  <div>Gross profit <asp:TextBox ID="txtGrossProfit" runat="server" /></div>
  <div>Handicap access details <asp:TextBox ID="txtHandicapAccessDesc" runat="server" /></div>
  <div>Heating <asp:TextBox ID="txtHeating" runat="server" /></div>
  <div>Heating zone <asp:TextBox ID="txtHeatingZone" runat="server" /></div>
  <div>Insurance <asp:TextBox ID="txtInsurance" runat="server" /></div>
  <div>Interior features <asp:TextBox ID="txtInteriorFeatures" runat="server" /></div>
  <div>Inventory <asp:TextBox ID="txtInventory" runat="server" /></div>
  <div>Items excluded in sale <asp:TextBox ID="txtItemsExcludedInSale" runat="server" /></div>
  <div>July and August rent <asp:TextBox ID="txtJulyAugustRentAmount" runat="server" /></div>
  <div>July rent <asp:TextBox ID="txtJulyRentAmount" runat="server" /></div>
  <div>June rent <asp:TextBox ID="txtJuneRentAmount" runat="server" /></div>
  <div>Kitchen type <asp:TextBox ID="txtKitchenType" runat="server" /></div>
  <div>Lease years <asp:TextBox ID="txtLeaseYears" runat="server" /></div>
  <div>Leasehold improvements <asp:TextBox ID="txtLeaseholdImprovements" runat="server" /></div>
  <div>Listing video <asp:TextBox ID="txtListingVideo" runat="server" /></div>
  <div>Lot <asp:TextBox ID="txtLot" runat="server" /></div>
  <div>Lot size <asp:TextBox ID="txtLotSize" runat="server" /></div>
  <div>Lot sq ft <asp:TextBox ID="txtLotSqFt" runat="server" /></div>
  <div>Maintenance <asp:TextBox ID="txtMaintenance" runat="server" /></div>
  <div>Management <asp:TextBox ID="txtManagement" runat="server" /></div>
  <div>MaturityDate1 <asp:TextBox ID="txtMaturityDate1" runat="server" /></div>
  <div>MaturityDate2 <asp:TextBox ID="txtMaturityDate2" runat="server" /></div>
  <div>MaturityDate3 <asp:TextBox ID="txtMaturityDate3" runat="server" /></div>
  <div>Memorial Day to Labor Day rent <asp:TextBox ID="txtMemorialLabourRentAmount" runat="server" /></div>
  <div>Management phone <asp:TextBox ID="txtMgePhone" runat="server" /></div>
  <div>Minimum plot size <asp:TextBox ID="txtMinimumPlotSize" runat="server" /></div>
  <div>Miscellaneous expense <asp:TextBox ID="txtMiscellaneousExpense" runat="server" /></div>
  <div>Model name <asp:TextBox ID="txtModelName" runat="server" /></div>
  <div>MonthlyPayment1 <asp:TextBox ID="txtMonthlyPayment1" runat="server" /></div>
  <div>MonthlyPayment2 <asp:TextBox ID="txtMonthlyPayment2" runat="server" /></div>
  <div>MonthlyPayment3 <asp:TextBox ID="txtMonthlyPayment3" runat="server" /></div>
  <div>Net income <asp:TextBox ID="txtNetIncome" runat="server" /></div>
  <div>Floors in the unit <asp:TextBox ID="txtNrFloorsInUnit" runat="server" /></div>
  <div>Number of units <asp:TextBox ID="txtNrUnits" runat="server" /></div>
  <div>Occupancy <asp:TextBox ID="txtOccupancy" runat="server" /></div>
  <div>Occupant <asp:TextBox ID="txtOccupant" runat="server" /></div>
  <div>Occupant email <asp:TextBox ID="txtOccupantEmail" runat="server" /></div>
  <div>Occupant phone <asp:TextBox ID="txtOccupantPhone" runat="server" /></div>
  <div>Off-season rent <asp:TextBox ID="txtOffSeasonRentAmount" runat="server" /></div>
  <div>Off-season rent details <asp:TextBox ID="txtOffSeasonRentDescription" runat="server" /></div>
  <div>Office % <asp:TextBox ID="txtOfficePrc" runat="server" /></div>
  <div>Other approval necessary <asp:TextBox ID="txtOtherApprovalNecessary" runat="server" /></div>
  <div>Other fees <asp:TextBox ID="txtOtherFees" runat="server" /></div>
  <div>Owner <asp:TextBox ID="txtOwner" runat="server" /></div>
  <div>Owner email <asp:TextBox ID="txtOwnerEmail" runat="server" /></div>
  <div>Owner phone <asp:TextBox ID="txtOwnerPhone" runat="server" /></div>
  <div>Parking charges <asp:TextBox ID="txtParkingCharges" runat="server" /></div>
  <div>Parking facilities <asp:TextBox ID="txtParkingFacilities" runat="server" /></div>
  <div>Parking spaces <asp:TextBox ID="txtParkingSpaces" runat="server" /></div>
  <div>Parking spaces at building <asp:TextBox ID="txtParkingSpacesAtBuilding" runat="server" /></div>
  <div>Payroll expense <asp:TextBox ID="txtPayrollExpense" runat="server" /></div>
  <div>Permit expiration date <rv:DateBox ID="txtPermitExpDate" runat="server" /></div>
  <div>Permit number <asp:TextBox ID="txtPermitNumber" runat="server" /></div>
  <div>Plots <asp:TextBox ID="txtPlots" runat="server" /></div>
  <div>Pool details <asp:TextBox ID="txtPoolDesc" runat="server" /></div>
  <div>Board president or management agent <asp:TextBox ID="txtPresBoardMgeAgent" runat="server" /></div>
  <div>Proposed mortgage <asp:TextBox ID="txtProposedMortgage" runat="server" /></div>
  <div>Rent expense <asp:TextBox ID="txtRentExpense" runat="server" /></div>
  <div>RentType1 <asp:TextBox ID="txtRentType1" runat="server" /></div>
  <div>RentType2 <asp:TextBox ID="txtRentType2" runat="server" /></div>
  <div>RentType3 <asp:TextBox ID="txtRentType3" runat="server" /></div>
  <div>RentType4 <asp:TextBox ID="txtRentType4" runat="server" /></div>
  <div>RentType5 <asp:TextBox ID="txtRentType5" runat="server" /></div>
  <div>RentType6 <asp:TextBox ID="txtRentType6" runat="server" /></div>
  <div>Renting broker compensation <asp:TextBox ID="txtRentingBrokerCompensation" runat="server" /></div>
  <div>Reserve <asp:TextBox ID="txtReserve" runat="server" /></div>
  <div>Road surface <asp:TextBox ID="txtRoadSurface" runat="server" /></div>
  <div>School district number <asp:TextBox ID="txtSchoolDistrictNr" runat="server" /></div>
  <div>Seats <asp:TextBox ID="txtSeats" runat="server" /></div>
  <div>Security deposit <asp:TextBox ID="txtSecurityDeposit" runat="server" /></div>
  <div>Seller agency compensation <asp:TextBox ID="txtSellerAgencyCompensation" runat="server" /></div>
  <div>Sewer <asp:TextBox ID="txtSewer" runat="server" /></div>
  <div>Special conditions <asp:TextBox ID="txtSpecialConditions" runat="server" /></div>
  <div>Stories <asp:TextBox ID="txtStories" runat="server" /></div>
  <div>Supersedes ML# <asp:TextBox ID="txtSupersedesMLnr" runat="server" /></div>
  <div>Tax unit number <asp:TextBox ID="txtTaxUnitNr" runat="server" /></div>
  <div>Taxes <asp:TextBox ID="txtTaxes" runat="server" /></div>
  <div>Tennis court details <asp:TextBox ID="txtTennisCourtDesc" runat="server" /></div>
  <div>Terms <asp:TextBox ID="txtTerms" runat="server" /></div>
  <div>Total expenses <asp:TextBox ID="txtTotalExpenses" runat="server" /></div>
  <div>Total income <asp:TextBox ID="txtTotalIncome" runat="server" /></div>
  <div>Unit on floor <asp:TextBox ID="txtUnitOnFloorNR" runat="server" /></div>
  <div>Vacancy % <asp:TextBox ID="txtVacancyPrc" runat="server" /></div>
  <div>VirtualTourURL1 <asp:TextBox ID="txtVirtualTourURL1" runat="server" /></div>
  <div>VirtualTourURL2 <asp:TextBox ID="txtVirtualTourURL2" runat="server" /></div>
  <div>VirtualTourURL3 <asp:TextBox ID="txtVirtualTourURL3" runat="server" /></div>
  <div>VirtualTourURL4 <asp:TextBox ID="txtVirtualTourURL4" runat="server" /></div>
  <div>Water frontage <asp:TextBox ID="txtWaterFrontage" runat="server" /></div>
  <div>Waterfront details <asp:TextBox ID="txtWaterfrontDesc" runat="server" /></div>
  <div>Weekly rent <asp:TextBox ID="txtWeeklyRentAmount" runat="server" /></div>
  <div>Yearly rent <asp:TextBox ID="txtYearRentAmount" runat="server" /></div>
  <div>First assumable % <asp:TextBox ID="txtfirstAssumPrc" runat="server" /></div>
  <div>Second assumable % <asp:TextBox ID="txtsecondAssumPrc" runat="server" /></div>
  <div>Third assumable % <asp:TextBox ID="txtthirdAssumPrc" runat="server" /></div>
</fieldset>
<fieldset id="tabMedia"><legend>Media</legend>
  <asp:Repeater ID="rptEnhancedVirtualTours" runat="server"><ItemTemplate><div><asp:HiddenField ID="hidEnhancedVirtualTourId" runat="server" Value='<%# Eval("Id") %>' /><asp:TextBox ID="txtEnhancedVirtualTourLink" runat="server" Text='<%# Eval("Media.MediaUrl") %>' /><asp:CheckBox ID="chkShowEnhancedVirtualTourOnline" runat="server" Checked='<%# Eval("ShowOnline") %>' /></div></ItemTemplate></asp:Repeater>
  <asp:LinkButton ID="lnkAddEnhancedVirtualTour" runat="server" Text="Add a virtual tour" OnClick="lnkAddEnhancedVirtualTour_Click" />
  <asp:Repeater ID="rptEnhancedVideoListings" runat="server"><ItemTemplate><div><asp:HiddenField ID="hidEnhancedVideoListingId" runat="server" Value='<%# Eval("Id") %>' /><asp:TextBox ID="txtEnhancedVideoListingLink" runat="server" Text='<%# Eval("Media.MediaUrl") %>' /><asp:CheckBox ID="chkShowEnhancedVideoListingOnline" runat="server" Checked='<%# Eval("ShowOnline") %>' /></div></ItemTemplate></asp:Repeater>
  <asp:LinkButton ID="lnkAddEnhancedVideoListing" runat="server" Text="Add a video" OnClick="lnkAddEnhancedVideoListing_Click" />
</fieldset>
<fieldset id="tabPhotos"><legend>Photos</legend><el:Pictures ID="lp" runat="server" OnSubmit="lp_OnSubmit" /></fieldset>
<asp:PlaceHolder ID="trState" runat="server" Visible="false" />
<asp:PlaceHolder ID="trForecloseShortSale" runat="server" />
<asp:LinkButton ID="lnkAddNewTowns" runat="server" Text="Add new towns" OnClick="lnkAddNewTowns_Click" />
<asp:Panel ID="pnlPopupNewTowns" runat="server" style="display:none">
  <asp:UpdatePanel ID="upPopupNewTowns" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Literal ID="ltPopupNewTownsTitle" runat="server" />
    <asp:Panel ID="pnlNewTowns_TownsList" runat="server"><asp:Repeater ID="rptPopupNewTowns" runat="server"><ItemTemplate><div><asp:CheckBox ID="chkNewTown" runat="server" Text='<%# Container.DataItem %>' /></div></ItemTemplate></asp:Repeater></asp:Panel>
    <asp:Panel ID="pnlNewTowns_NoTownsFound" runat="server" Visible="false">No towns found</asp:Panel>
    <asp:LinkButton ID="lnkAddSelectedTowns" runat="server" Text="Add selected towns" OnClick="lnkAddSelectedTowns_Click" />
    <asp:LinkButton ID="lnkPopupNewTownsClose" runat="server" Text="Close" OnClick="lnkPopupNewTownsClose_Click" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Panel>
<%-- The popup opens from the server (lnkAddNewTowns posts back for the region's towns), so its target is never clicked. --%>
<asp:HiddenField ID="hidNewTownsTarget" runat="server" />
<act:ModalPopupExtender ID="mpeNewTowns" runat="server" TargetControlID="hidNewTownsTarget" PopupControlID="pnlPopupNewTowns" />
<asp:Panel ID="pnlRequestNewTown" runat="server" style="display:none">
  <asp:TextBox ID="txtRequestNewTown_TownName" runat="server" />
  <asp:LinkButton ID="lnkRequestNewTown_SendRequest" runat="server" Text="Send request" OnClick="lnkRequestNewTown_SendRequest_Click" />
</asp:Panel>
<asp:HyperLink ID="lnkRequestNewTown" runat="server" NavigateUrl="#" Text="Request a new town" />
<act:ModalPopupExtender ID="mpeRequestNewTown" runat="server" TargetControlID="lnkRequestNewTown" PopupControlID="pnlRequestNewTown" />
<act:PopupControlExtender ID="popupExt" runat="server" TargetControlID="txtZipCode" PopupControlID="pnlRequestNewTown" />
<asp:LinkButton ID="lnkCoordinates" runat="server" Text="Coordinates" OnClick="lnkCoordinates_Click" />
<div class="actions">
  <asp:LinkButton ID="lnkAddListing" runat="server" Text="Save" OnClick="lnkAddListing_Click" />
  <asp:LinkButton ID="lnkSaveDraft" runat="server" Text="Save draft" OnClick="lnkSaveDraft_Click" />
  <asp:LinkButton ID="lnkGeneralSaveAndAddPhotos" runat="server" Text="Save and add photos" OnClick="lnkSaveAndAddPhotos_Click" />
  <asp:LinkButton ID="lnkGeneralSaveAndAddFiles" runat="server" Text="Save and add files" OnClick="lnkSaveAndAddFiles_Click" />
  <asp:LinkButton ID="lnkGeneralSaveAndAddFloorplans" runat="server" Text="Save and add floorplans" OnClick="lnkSaveAndAddFloorplans_Click" />
  <a id="aGeneralPhotos" runat="server" href="#tabPhotos">Photos</a>
  <a id="aGeneralFiles" runat="server" href="#">Files</a>
  <a id="aGeneralFloorplans" runat="server" href="#">Floorplans</a>
  <% if (ListingId != 0) { %><a class="listing-advertising" href="EditListingAdvertising.aspx?SiteId=<%= SiteId %>&amp;ListingId=<%= ListingId %>">Advertising</a><% } %>
</div>
</div>
<script type="text/javascript">function ShowListingScreen(tab) { var t = document.getElementById('tab' + tab); if (t) t.scrollIntoView(); }</script>
