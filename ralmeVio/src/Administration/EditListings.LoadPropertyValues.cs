/*
 * Fills the listing edit form from a Property entity by copying each field into a named page
 * control through SetControlValueEnable, SetControlValue or Extensions.SetValue. Most calls pass
 * the shared ControlsEnabled flag, so nearly every control follows one editable state. Data comes
 * from the property, its address, community, building, rooms, utilities, floors, lot, parking,
 * owner and occupant. Some values are derived instead of copied: pool and tennis come from a
 * pipe-delimited string, room counts from filtering rooms by category name, and pet checkboxes
 * from phrases in a text field. The region, town and zip lists are bound in order, each from the
 * entity found for the value just placed in its parent list.
 */
using AjaxControlToolkit;
using ralmeVio.CMS;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.Files;
using ralmeVio.Web;
using FredCK.FCKeditorV2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Web.Security.AntiXss;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Extensions = ralmeVio.Web.Extensions;
using File = System.IO.File;

namespace ralmeVio.Administration
{
	public partial class EditListings : AdministrationEditListings
	{
		
		/// <summary>
		/// Writes the property's values into the page controls; it returns nothing and works only
		/// through the controls found by the string names passed to the helpers.
		/// </summary>
		private void LoadPropertyValues(Property p)
		{
			// ControlsEnabled is passed on almost every call, so one flag decides whether these
			// fields can be edited; the few calls that pass true keep those controls enabled
			// whatever the flag is.
			SetControlValueEnable("ddlPropertySubTypes", p, x => x.PropertySubTypeId, ControlsEnabled);
			SetControlValueEnable("ddlNrOfFamilies", p, x => x.NumberOfFamilies, ControlsEnabled);
			SetControlValueEnable("ddlDetAtt", p, x => x.DetachedAttached, ControlsEnabled);
			SetControlValueEnable("ddlTypeOwnership", p, x => x.TypeOwnership, ControlsEnabled);
			SetControlValueEnable("txtModelName", p, x => x.ModelName, ControlsEnabled);
			SetControlValueEnable("txtNrUnits", p, x => x.NumberOfUnits, ControlsEnabled);
			SetControlValueEnable("ddlTypeSale", p, x => x.TypeSale, ControlsEnabled);
			SetControlValueEnable("ddlBusinessType", p, x => x.PresentUse, ControlsEnabled);
			SetControlValueEnable("ddlPropertyType", p, x => x.PropertyTypeOther, ControlsEnabled);
			// The display-address checkbox gets a literal true for its enable argument, so it
			// stays editable even when ControlsEnabled is false.
			SetControlValueEnable("chkDisplayAddressOnline", p, x => x.Address.DisplayAddress, true);
			SetControlValueEnable("ddlStreetDir", p, x => x.Address.StreetDirPrefix, ControlsEnabled);
			SetControlValueEnable("txtStreetNumber", p, x => x.Address.StreetNumber, ControlsEnabled);
			SetControlValueEnable("txtStreetName", p, x => x.Address.StreetName, ControlsEnabled);
			SetControlValueEnable("ddlStreetSfx", p, x => x.Address.StreetSuffix, ControlsEnabled);
			SetControlValueEnable("txtSubwatStation", p, x => x.SubwayStations, ControlsEnabled);
			SetControlValueEnable("txtSubwayLine", p, x => x.SubwayLines, ControlsEnabled);
			SetControlValueEnable("txtBusStop", p, x => x.BusStops, ControlsEnabled);
		    // The exposure dropdown is touched only when the nullable GeographicDataExposure has a
		    // value; otherwise it keeps whatever selection it already had.
		    if (p.GeographicDataExposure.HasValue)
		        SetControlValueEnable("ddlExposure", p, x => x.GeographicDataExposure, ControlsEnabled);
			// State and region must be set before the town and zip lists are rebuilt below,
			// because those lookups read the region and town back from the controls.
			SetControlValueEnable("ddlState", p, x => x.Address.StateOrProvince, ControlsEnabled);
			SetControlValueEnable("ddlRegion", p, x => x.Address.County, ControlsEnabled);
			// The county is looked up by the name now in ddlRegion, scoped to SiteId, so the
			// lookup uses the control's current value rather than reading the address directly.
			Data.Entities.County co = Data.Entities.Aux.GetEntityByName<Data.Entities.County>(GetControlValue<string>("ddlRegion"), SiteId);
			if ((!ReferenceEquals(co, null)))
			{
				// The town list is rebuilt for the found county's Id only when a county matched;
				// if none matched, ddlTown keeps its existing items and the town value is set
				// against those.
				BindDropDownFromAux<City>("YesNo", "ddlTown", co.Id);
			}
			// The town is selected only after its list has been rebound for the county, so the
			// selection is made against that county's towns.
			SetControlValueEnable("ddlTown", p, x => x.Address.City, ControlsEnabled);
			// Same cascade one level down: the town name just set is resolved to a City for
			// SiteId, and that city's Id drives the zip list binding.
			City c = Data.Entities.Aux.GetEntityByName<City>(GetControlValue<string>("ddlTown"), SiteId);
			if ((!ReferenceEquals(c, null)))
			{
				BindDropDownFromAux<Zip>("YesNo", "txtZipCode", c.Id);
			}
			SetControlValueEnable("txtZipCode", p, x => x.Address.Zip, ControlsEnabled);
			SetControlValueEnable("txtCrossSt", p, x => x.Address.StreetAdditionalInfo, ControlsEnabled);
			SetControlValueEnable("txtUnitApt", p, x => x.Address.UnitNumber, ControlsEnabled);
			SetControlValueEnable("txtZip4", p, x => x.Address.Zip4, ControlsEnabled);
			SetControlValueEnable("txtSecArea", p, x => x.Address.SecArea, ControlsEnabled);
			SetControlValueEnable("ddlZoning", p, x => x.Address.Zoning, ControlsEnabled);
			SetControlValueEnable("txtDistrict", p, x => x.Address.District, ControlsEnabled);
			SetControlValueEnable("txtSection", p, x => x.Address.Section, ControlsEnabled);
			SetControlValueEnable("txtCompassPoints", p, x => x.Address.CompassPoints, ControlsEnabled);
			// Latitude, longitude and the lat/long mapping checkbox are always passed true for
			// enabled, so they stay editable even when other fields are locked.
			SetControlValueEnable("txtLatitude", p, x => x.Address.Latitude, true);
			SetControlValueEnable("txtLongitude", p, x => x.Address.Longitude, true);
			SetControlValueEnable("chkUseLatLongForMapping", p, x => x.Address.UseLatLongForMapping, true);
			SetControlValueEnable("txtTaxes", p, x => x.PriceAnnualTax, ControlsEnabled);
			// csch starts as an empty CommunitySchool, but the query below uses FirstOrDefault, so
			// it becomes null when the community has no school in the ElemntarySchool category.
			CommunitySchool csch = new CommunitySchool();
			if (p != null && p.Community != null)
				csch = ((from cs in p.Community.CommunitySchools
				where (cs.SchoolCategory == SchoolCategory.ElemntarySchool)
				select cs).Select(cs => cs).FirstOrDefault());
			// District number and school name both come from that single elementary-school record;
			// other school categories are not shown here.
			SetControlValueEnable("txtSchoolDistrictNr", csch, x => x.DistrictNumber, ControlsEnabled);
			SetControlValueEnable("ddlSchoolDistrict", csch, x => x.SchoolName, ControlsEnabled);
			SetControlValueEnable("chkAdultCommunity", p, x => x.Community.SeniorCommunityPresent, ControlsEnabled);
			// b falls back to a new Building when p or p.Building is null, so the many b.X reads
			// below, including b.Rooms and b.Floors, have an object to read from.
			Building b = new Building();
			if (null != p) b = p.Building;
			if (b == null) b = new Building();
			SetControlValueEnable("txtAmenities", b, x => x.Amenities, ControlsEnabled);
			SetControlValueEnable("txtInteriorFeatures", b, x => x.InteriorInteriorFeatures, ControlsEnabled);
			SetControlValueEnable("ddlStyle", b, x => x.BuildingDesignStyle, ControlsEnabled);
			SetControlValueEnable("chkNewConstruction", b, x => x.BuildingDescriptionNewConstruction, ControlsEnabled);
			SetControlValueEnable("txtApproxYrBuilt", b, x => x.YearBuild, ControlsEnabled);
			SetControlValueEnable("ddlEatInKitchen", b, x => x.BuildingDescriptionEatInKitchen, ControlsEnabled);
			SetControlValueEnable("ddlDeck", b, x => x.BuildingConstructionDeckDescription, ControlsEnabled);
			SetControlValueEnable("ddlPorch", b, x => x.BuildingConstructionPorchDescription, ControlsEnabled);
			SetControlValueEnable("ddlIngroundSprinklers", b, x => x.BuildingDescriptionIngroundSprinklers, ControlsEnabled);
			SetControlValueEnable("txtPoolDesc", b, x => x.BuildingDescriptionPoolDescription, ControlsEnabled);
			SetControlValueEnable("txtTennisCourtDesc", b, x => x.BuildingDescriptionTennisCourtDescription, ControlsEnabled);
			SetControlValueEnable("chkWoodFloors", b, x => x.BuildingDescriptionWoodFloors, ControlsEnabled);
			SetControlValueEnable("txtAppearance", b, x => x.BuildingDescriptionPropertyCondition, ControlsEnabled);
			SetControlValueEnable("chkHandicapAccess", b, x => x.BuildingDesignIsDisabilityAccessible, ControlsEnabled);
			SetControlValueEnable("txtHandicapAccessDesc", b, x => x.BuildingDesignDisabilityFeatures, ControlsEnabled);
			SetControlValueEnable("chkFurnished", b, x => x.BuildingDescriptionFurnished, ControlsEnabled);
			// Pool and tennis values are cut from the pipe-delimited ExistingStructures text:
			// segment 1 is the pool value, segment 2 the tennis value, and segment 0 is ignored.
			string poolvalue = "";
			string tennisvalue = "";
			if (!string.IsNullOrEmpty(b.BuildingDescriptionExistingStructures))
			{
				string[] str = b.BuildingDescriptionExistingStructures.Split('|');
				// The length checks guard the indexing; for example "A|Yes|No" gives pool "Yes"
				// and tennis "No", "A|Yes" gives pool "Yes" and tennis "", and text with no pipe
				// leaves both "".
				if ((str.Length > 1))
				{
					poolvalue = str[1];
				}
				if (str.Length > 2)
				{
					tennisvalue = str[2];
				}
			}
			// These are written even when empty, so a missing segment sets the pool or tennis
			// dropdown to "" rather than leaving it untouched.
			Extensions.SetValue("ddlPool", this, poolvalue, ControlsEnabled);
			Extensions.SetValue("ddlTennisCourt", this, tennisvalue, ControlsEnabled);
			// The pet checkboxes are matched by substring on the permitted-types text. They are
			// set only when a phrase is present and are never cleared here. The value written is
			// a constant true.
			if ((!string.IsNullOrEmpty(p.AnimalPolicyPermittedTypes) && (p.AnimalPolicyPermittedTypes.Contains("All Dogs") || p.AnimalPolicyPermittedTypes.Contains("Dogs OK"))))
			{
				SetControlValue("chkDogs", true);
			}
			if ((!string.IsNullOrEmpty(p.AnimalPolicyPermittedTypes) && p.AnimalPolicyPermittedTypes.Contains("Restricted Weight")))
			{
				SetControlValue("chkPetsRestrictions", true);
			}
			if ((!string.IsNullOrEmpty(p.AnimalPolicyPermittedTypes) && (p.AnimalPolicyPermittedTypes.Contains("All Cats") || p.AnimalPolicyPermittedTypes.Contains("Cats OK"))))
			{
				SetControlValue("chkCats", true);
			}
			// The general pets checkbox comes straight from AreAnimalsPermitted, separate from the
			// phrase-matched dog, cat and restriction checkboxes above.
			SetControlValueEnable("chkPets", p, x => x.AreAnimalsPermitted, ControlsEnabled);
			SetControlValueEnable("txtBuildingSize", b, x => x.BuildingDescriptionBuildingSize, ControlsEnabled);
			SetControlValueEnable("txtConstruction", b, x => x.BuildingConstructionConstructionMaterials, ControlsEnabled);
			SetControlValueEnable("ddlWWCarpet", b, x => x.InteriorWWCarpet, ControlsEnabled);
			SetControlValueEnable("ddlSkylight", b, x => x.InteriorSkylight, ControlsEnabled);
			SetControlValueEnable("txtFireplaces", b, x => x.InteriorFireplaceNumber, ControlsEnabled);
			SetControlValueEnable("ddlFinishedBsmt", b, x => x.InteriorFinishedBasement, ControlsEnabled);
			SetControlValueEnable("ddlCarpet", b, x => x.InteriorCarpet, ControlsEnabled);
			SetControlValueEnable("txtFloorsInBldg", b, x => x.BuildingDescriptionFloorsInBuilding, ControlsEnabled);
			SetControlValueEnable("txtUnitOnFloorNR", b, x => x.BuildingDescriptionUnitOnFloorNr, ControlsEnabled);
			SetControlValueEnable("txtNrFloorsInUnit", b, x => x.BuildingDescriptionFloorsInUnit, ControlsEnabled);
			SetControlValueEnable("ddlElevator", b, x => x.BuildingDescriptionElevator, ControlsEnabled);
			SetControlValueEnable("ddlBulkhead", b, x => x.Bulkhead, ControlsEnabled);
			SetControlValueEnable("txtAmenities", b, x => x.Amenities, ControlsEnabled);
			SetControlValueEnable("txtDevelopment", b, x => x.BuildingConstructionDevelopment, ControlsEnabled);
			SetControlValueEnable("txtBuilding", b, x => x.BuildingName, ControlsEnabled);
			SetControlValueEnable("txtTaxUnitNr", b, x => x.TaxUnitNumber, ControlsEnabled);
			SetControlValueEnable("chkSmoking", b, x => x.InteriorSmoking, ControlsEnabled);
			SetControlValueEnable("ddlCable", b, x => x.Cable, ControlsEnabled);
			SetControlValueEnable("txtStories", b, x => x.BuildingDescriptionStories, ControlsEnabled);
			SetControlValueEnable("txtOfficePrc", b, x => x.OfficePerc, ControlsEnabled);
			SetControlValueEnable("txtVacancyPrc", b, x => x.VacancyPerc, ControlsEnabled);
			SetControlValueEnable("txtFloorLoad", b, x => x.FloorLoad, ControlsEnabled);
			SetControlValueEnable("txtAmps", b, x => x.Amps, ControlsEnabled);
			SetControlValueEnable("txtCeilingHeight", b, x => x.InteriorBuildingDescriptionCeilingHeight, ControlsEnabled);
			SetControlValueEnable("ddlLoadingDock", b, x => x.BuildingDescriptionLoadingDock, ControlsEnabled);
			SetControlValueEnable("txtKitchenType", b, x => x.InteriorKitchenType, ControlsEnabled);
			SetControlValueEnable("chkPrivateEntrance", b, x => x.BuildingDescriptionPrivateEntrance, ControlsEnabled);
			// Room counts come from the category name of each room. The Where clauses below skip
			// rooms with no RoomCategory, and the catch blocks around Count() leave
			// that count at 0 when enumeration throws.
			EntitySet<Room> rs = b.Rooms;
			// The total counts every room in the collection, including rooms with no RoomCategory,
			// so it can exceed the sum of the per-category counts below.
			Extensions.SetValue("txtTotalRooms", this, rs.Count(), ControlsEnabled);
			// Where is deferred, so the predicate runs only when Count is called inside the try; a
			// room whose category Name is null throws there and leaves the count at 0. Name.Equals
			// is case-sensitive, so "bedroom" would not match.
			IEnumerable<Room> rbd = rs.Where(r => r.RoomCategory != null && r.RoomCategory.Name.Equals("Bedroom"));
			int rbds = 0;
			try
			{
				rbds = rbd.Count();
			}
			catch
			{
			}
			Extensions.SetValue("txtBedrooms", this, rbds, ControlsEnabled);
			IEnumerable<Room> rf = rs.Select(r => r).Where(r => r.RoomCategory != null && r.RoomCategory.Name.Equals("FullBath"));
			int rff = 0;
			try
			{
				rff = rf.Count();
			}
			catch
			{
			}
			Extensions.SetValue("txtBathsFull", this, rff, ControlsEnabled);
			IEnumerable<Room> rh = rs.Select(r => r).Where(r => r.RoomCategory != null && r.RoomCategory.Name.Equals("HalfBath"));
			int rhh = 0;
			try
			{
				rhh = rh.Count();
			}
			catch
			{
			}
			Extensions.SetValue("txtBathHalf", this, rhh, ControlsEnabled);
			IEnumerable<Room> kit = rs.Select(r => r).Where(r => r.RoomCategory != null && r.RoomCategory.Name.Equals("Kitchen"));
			IEnumerable<Room> eatInKit = rs.Select(r => r).Where(r => r.RoomCategory != null && r.RoomCategory.Name.Equals("EatInKitchen"));
			int kitt = 0;
			try
			{
				kitt = kit.Count();
			}
			catch
			{
			}
			int eatInKitt = 0;
			try
			{
				eatInKitt = eatInKit.Count();
			}
			catch
			{
			}
			// Plain Kitchen rooms and EatInKitchen rooms are added into one kitchen count; for
			// example 1 Kitchen and 1 EatInKitchen give 2.
			int kitchens = kitt + eatInKitt;
			Extensions.SetValue("txtKitchens", this, kitchens, ControlsEnabled);
			IEnumerable<Room> ar = rs.Select(r => r).Where(r => r.RoomCategory != null && r.RoomCategory.Name.Equals("AuxiliaryRoom"));
			int ara = 0;
			try
			{
				ara = ar.Count();
			}
			catch
			{
			}
			Extensions.SetValue("txtAuxiliaryRooms", this, ara, ControlsEnabled);
			bool ba = false;
			// The eat-in checkbox is checked only when the first EatInKitchen room's Description
			// is exactly "True"; "true", any other text, or no such room leaves it unchecked.
			Room eatInKit1 = rs.Select(r => r).Where(r => ((r.RoomCategory != null && r.RoomCategory.Name.Equals("EatInKitchen")))).FirstOrDefault();
			if ((!ReferenceEquals(eatInKit1, null)))
			{
				if ((eatInKit1.Description == "True"))
				{
					ba = true;
				}
			}
			Extensions.SetValue("chkEatInKitchen", this, ba, ControlsEnabled);
			// Each dropdown below takes the Description of the first room in its category, in
			// collection order; when no room matches, FirstOrDefault passes null as the source.
			Room dinRm = rs.Select(r => r).Where(r => ((r.RoomCategory != null && r.RoomCategory.Name.Equals("DiningRoom")))).FirstOrDefault();
			SetControlValueEnable("ddlDiningRoom", dinRm, x => x.Description, ControlsEnabled);
			// FamilyRoom and Den share one dropdown, and whichever of the two comes first in the
			// collection supplies the value.
			Room denRm = rs.Select(r => r).Where(r => ((r.RoomCategory != null && (r.RoomCategory.Name.Equals("FamilyRoom") || r.RoomCategory.Name.Equals("Den"))))).FirstOrDefault();
			SetControlValueEnable("ddlDenFamilyRoom", denRm, x => x.Description, ControlsEnabled);
			Room offRm = rs.Select(r => r).Where(r => ((r.RoomCategory != null && r.RoomCategory.Name.Equals("Office")))).FirstOrDefault();
			SetControlValueEnable("ddlOffice", offRm, x => x.Description, ControlsEnabled);
			Room basRm = rs.Select(r => r).Where(r => ((r.RoomCategory != null && r.RoomCategory.Name.Equals("Basement")))).FirstOrDefault();
			SetControlValueEnable("ddlBasement", basRm, x => x.Description, ControlsEnabled);
			Room attRm = rs.Select(r => r).Where(r => ((r.RoomCategory != null && r.RoomCategory.Name.Equals("AtticFinished")))).FirstOrDefault();
			SetControlValueEnable("ddlAttic", attRm, x => x.Description, ControlsEnabled);
			// Utility is read from b without a fallback object, so it can be null when the
			// building has none; every utility dropdown below reads from it.
			Utility u = b.Utility;
			SetControlValueEnable("ddlRefrigerator", u, x => x.Refrigerator, ControlsEnabled);
			SetControlValueEnable("ddlDishWasher", u, x => x.DishWasher, ControlsEnabled);
			SetControlValueEnable("ddlWasher", u, x => x.Washer, ControlsEnabled);
			SetControlValueEnable("ddlDryer", u, x => x.Dryer, ControlsEnabled);
			SetControlValueEnable("ddlStoves", u, x => x.Stove, ControlsEnabled);
			SetControlValueEnable("ddlHeat", u, x => x.HeatingType, ControlsEnabled);
			SetControlValueEnable("txtHeatingZone", u, x => x.HeatingZones, ControlsEnabled);
			SetControlValueEnable("ddlSepHotWaterHeater", u, x => x.SepHwHeater, ControlsEnabled);
			SetControlValueEnable("ddlFuel", u, x => x.HeatingTypeFuel, ControlsEnabled);
			SetControlValueEnable("ddlAC", u, x => x.CoolingType, ControlsEnabled);
			SetControlValueEnable("ddlElectric", u, x => x.Electric, ControlsEnabled);
			SetControlValueEnable("ddlSewer", u, x => x.Sewer, ControlsEnabled);
			SetControlValueEnable("ddlWater", u, x => x.Water, ControlsEnabled);
			SetControlValueEnable("ddlGas", u, x => x.Gas, ControlsEnabled);
			SetControlValueEnable("ddlGarbageRemoval", u, x => x.GarbageRemoval, ControlsEnabled);
			SetControlValueEnable("ddlGroundCare", u, x => x.GroundCare, ControlsEnabled);
			SetControlValueEnable("ddlPoolCare", u, x => x.PoolCare, ControlsEnabled);
			SetControlValueEnable("ddlSeparateThermostat", u, x => x.SeparateThermostate, ControlsEnabled);
			SetControlValueEnable("ddlWell", u, x => x.Well, ControlsEnabled);
			// Floors are picked by FloorNumber: 0 feeds the basement/subfloor text and 1 to 3 feed
			// the first to third floor texts; only the first floor with each number is used, and
			// numbers above 3 are not shown.
			EntitySet<Floor> fs = b.Floors;
			Floor flb = fs.Where(fl => fl.FloorNumber == 0).Select(fl => fl).FirstOrDefault();
			Floor flf = fs.Where(fl => fl.FloorNumber == 1).Select(fl => fl).FirstOrDefault();
			Floor fls = fs.Where(fl => fl.FloorNumber == 2).Select(fl => fl).FirstOrDefault();
			Floor flt = fs.Where(fl => fl.FloorNumber == 3).Select(fl => fl).FirstOrDefault();
			SetControlValueEnable("txtBsmtSubfloorDesc", flb, x => x.FloorDescription, ControlsEnabled);
			SetControlValueEnable("txtfirstFloorDesc", flf, x => x.FloorDescription, ControlsEnabled);
			SetControlValueEnable("txtsecondFloorDesc", fls, x => x.FloorDescription, ControlsEnabled);
			SetControlValueEnable("txtthirdFloorDesc", flt, x => x.FloorDescription, ControlsEnabled);
			// The waterfront, waterview, docking and beach fields each feed both a checkbox and a
			// dropdown from the same Lot field, so each pair always shows the same value.
			SetControlValueEnable("chkWaterfront", p, x => x.Lot.WaterFeatureIsWaterfront, ControlsEnabled);
			SetControlValueEnable("ddlWaterfront", p, x => x.Lot.WaterFeatureIsWaterfront, ControlsEnabled);
			SetControlValueEnable("txtWaterFrontage", p, x => x.Lot.WaterFeatureWaterFrontage, ControlsEnabled);
			SetControlValueEnable("chkWaterview", p, x => x.Lot.WaterFeatureHasWaterView, ControlsEnabled);
			SetControlValueEnable("ddlWaterview", p, x => x.Lot.WaterFeatureHasWaterView, ControlsEnabled);
			SetControlValueEnable("chkDockingRights", p, x => x.Lot.WaterFeatureDockingRights, ControlsEnabled);
			SetControlValueEnable("ddlDockingRights", p, x => x.Lot.WaterFeatureDockingRights, ControlsEnabled);
			SetControlValueEnable("txtWaterfrontDesc", p, x => x.Lot.WaterFeatureWaterFrontDescription, ControlsEnabled);
			SetControlValueEnable("chkBeachRights", p, x => x.Lot.WaterFeatureBeachRights, ControlsEnabled);
			SetControlValueEnable("ddlBeachRights", p, x => x.Lot.WaterFeatureBeachRights, ControlsEnabled);
			SetControlValueEnable("chkCulDeSac", p, x => x.Lot.LotImprovementCulDeSac, ControlsEnabled);
			SetControlValueEnable("ddlPatio", p, x => x.Lot.LotImprovementPatioStyle, ControlsEnabled);
			SetControlValueEnable("ddlFence", p, x => x.Lot.LotImprovementFence, ControlsEnabled);
			SetControlValueEnable("ddlDriveway", p, x => x.Lot.LotImprovementDrivewayDecsription, ControlsEnabled);
			SetControlValueEnable("ddlPatio", p, x => x.Lot.LotImprovementPatioStyle, ControlsEnabled);
			SetControlValueEnable("txtBlock", p, x => x.Lot.Block, ControlsEnabled);
			SetControlValueEnable("txtLot", p, x => x.Lot.LotNumber, ControlsEnabled);
			SetControlValueEnable("txtAcres", p, x => x.Lot.LotSizeAcres, ControlsEnabled);
			SetControlValueEnable("txtFrontageFeet", p, x => x.Lot.LotSizeFrontageFeet, ControlsEnabled);
			SetControlValueEnable("txtMinimumPlotSize", p, x => x.Lot.LotSizeMinimumPlotSize, ControlsEnabled);
			SetControlValueEnable("txtPlots", p, x => x.Lot.LotSizePlots, ControlsEnabled);
			SetControlValueEnable("ddlPavedUnpaved", p, x => x.Lot.LotImprovementPavedUnpaved, ControlsEnabled);
			SetControlValueEnable("txtRoadSurface", p, x => x.Lot.LotImprovementRoadDEscription, ControlsEnabled);
			SetControlValueEnable("ddlWoodedCleared", p, x => x.Lot.LotImprovementWoodedCleared, ControlsEnabled);
			SetControlValueEnable("ddlLevelRolling", p, x => x.Lot.LotImprovementLevelRolling, ControlsEnabled);
			SetControlValueEnable("ddlPossibleSubdivisions", p, x => x.Lot.PossibleSubdivisions, ControlsEnabled);
			// Garage and parking values go through p.Lot.Parking, one level below the other lot
			// fields.
			SetControlValueEnable("chkGarage", p, x => x.Lot.Parking.HasGarage, ControlsEnabled);
			SetControlValueEnable("ddlGarageType", p, x => x.Lot.Parking.GarageType, ControlsEnabled);
			SetControlValueEnable("txtParkingSpaces", p, x => x.Lot.Parking.ParkingSpaceParkingSpaces, ControlsEnabled);
			SetControlValueEnable("txtParkingFacilities", p, x => x.Lot.Parking.ParkingFacilities, ControlsEnabled);
			SetControlValueEnable("txtLotSize", p, x => x.Lot.LotSizeRange, ControlsEnabled);
			// Lot square footage comes from the lot's PlanarDimension Area, not from the
			// LotSizeRange used for txtLotSize above.
			SetControlValueEnable("txtLotSqFt", p, x => x.Lot.PlanarDimension.Area, ControlsEnabled);
			// Occupancy defaults to "" and is written with Extensions.SetValue, so the text box is
			// cleared when p is null.
			string an = "";
			if (null != p) an = p.Occupancy;
			Extensions.SetValue("txtOccupancy", this, an, ControlsEnabled);
			SetControlValueEnable("txtOwner", p, x => x.Owner.Person.FullName, ControlsEnabled);
			// oph starts as a new Phone, but FirstOrDefault sets it to null when the owner has no
			// PersonPhones; only the first linked phone is shown.
			Phone oph = new Phone();
			if ((!ReferenceEquals(p, null)) && (!ReferenceEquals(p.Owner, null))) oph = (from pp in p.Owner.PersonPhones select pp.Phone).FirstOrDefault();
			SetControlValueEnable("txtOwnerPhone", oph, x => x.LocalNumber, ControlsEnabled);
			Email oem = new Email();
			// The email is found the same way: the first PersonEmails entry, or null when the
			// owner has none.
			if ((!ReferenceEquals(p, null)) && (!ReferenceEquals(p.Owner, null))) oem = (from pe in p.Owner.PersonEmails select pe.Email).FirstOrDefault();
			SetControlValueEnable("txtOwnerEmail", oem, x => x.EmailAddres, ControlsEnabled);
			// Occupant name, phone and email follow the same pattern as the owner fields above,
			// each taking the first linked record.
			SetControlValueEnable("txtOccupant", p, x => x.Occupant.Person.FullName, ControlsEnabled);
			Phone oocph = new Phone();
			if ((!ReferenceEquals(p, null)) && (!ReferenceEquals(p.Occupant, null))) oocph = (from pp in p.Occupant.PersonPhones select pp.Phone).FirstOrDefault();
			SetControlValueEnable("txtOccupantPhone", oocph, x => x.LocalNumber, ControlsEnabled);
			Email oocem = new Email();
			if ((!ReferenceEquals(p, null)) && (!ReferenceEquals(p.Occupant, null))) oocem = (from pe in p.Occupant.PersonEmails select pe.Email).FirstOrDefault();
			SetControlValueEnable("txtOccupantEmail", oocem, x => x.EmailAddres, ControlsEnabled);
			string aif = "";
			// "{0:#}" rounds AreaTotal to a whole number with no group separator, so 1234.6 shows
			// as "1235"; a zero area yields "" because "#" prints no digit for zero.
			if ((!ReferenceEquals(p, null)) && ((p.AreaTotal != null)))
				aif = string.Format("{0:#}", p.AreaTotal.Value);
			// aif stays "" when p or AreaTotal is null, so the interior square footage box is
			// cleared in those cases.
			Extensions.SetValue("txtApproxIntSqFt", this, aif, ControlsEnabled);
		}
	}
}
