/*
 * Copies the edit-listing form into the current listing's entity graph: business details, rooms,
 * floors, utilities, lot, parking and approvals. It also provides two page properties, one for the
 * return URL and one for the default MLS id. Each Save method reads controls by id through
 * GetControlValue and writes the values onto CurrentListing, creating child entities where they
 * are missing. Business and Approval are created once any of their fields has input; when all
 * their fields are blank, they are detached and passed to Factory<calviNoDataContext>.Remove.
 * Rooms are matched to the form by counts through RoomCount, AddRoom and RemoveRoom, and floors
 * are added or removed one at a time. SaveRooms, SaveFloors and SaveUtilities need
 * CurrentListing.Property.Building to be set, and SaveParking needs Property.Lot, which SaveLot
 * creates if it is missing, so SaveLot must run before SaveParking on a new lot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using ralmeVio.CMS;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Components;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Creates or updates CurrentListing.Business when any of the ten business controls has
        /// input, and deletes the Business when all of them are blank.
        /// </summary>
        private void SaveBusiness()
        {
            // The negated chain of ANDs is true as soon as one field is filled. Numeric boxes
            // count as empty when GetControlValue<int?> yields null, and text and dropdown values
            // count as empty when null or empty. For example, filling only txtSeats is enough to
            // keep the Business.
            if (!(GetControlValue<int?>("txtBusinessAge") == null &&
                string.IsNullOrEmpty(GetControlValue<string>("txtDBA")) &&
                string.IsNullOrEmpty(GetControlValue<string>("txtFixturesEquipment")) &&
                string.IsNullOrEmpty(GetControlValue<string>("txtGrossProfit")) &&
                string.IsNullOrEmpty(GetControlValue<string>("txtInventory")) &&
                string.IsNullOrEmpty(GetControlValue<string>("ddlInventoryIncluded")) &&
                string.IsNullOrEmpty(GetControlValue<string>("txtLeaseholdImprovements")) &&
                GetControlValue<int?>("txtLeaseYears") == null &&
                GetControlValue<int?>("txtParkingSpacesAtBuilding") == null &&
                string.IsNullOrEmpty(GetControlValue<string>("txtSeats"))))
            {
                // A new Business is made only when none is attached; an existing one is updated in
                // place.
                if (CurrentListing.Business == null)
                    CurrentListing.Business = new Business();

                // Every field is overwritten, empty ones included, so clearing one box while
                // others stay filled blanks just that value.
                CurrentListing.Business.BusinessAge = GetControlValue<int?>("txtBusinessAge");
                CurrentListing.Business.DBA = GetControlValue<string>("txtDBA");
                CurrentListing.Business.FixturesEquipment = GetControlValue<string>("txtFixturesEquipment");
                CurrentListing.Business.GrossProfit = GetControlValue<string>("txtGrossProfit");
                CurrentListing.Business.Inventory = GetControlValue<string>("txtInventory");
                CurrentListing.Business.InventoryIncluded = GetControlValue<string>("ddlInventoryIncluded");
                CurrentListing.Business.LeaseholdImprovements = GetControlValue<string>("txtLeaseholdImprovements");
                CurrentListing.Business.LeaseYears = GetControlValue<int?>("txtLeaseYears");
                CurrentListing.Business.ParkingSpacesAtBuilding = GetControlValue<int?>("txtParkingSpacesAtBuilding");
                CurrentListing.Business.Seats = GetControlValue<string>("txtSeats");
            }
            else
            {
                // There is nothing to delete when no Business is attached.
                if (CurrentListing.Business != null)
                {
                    // The reference is kept in a local so the listing can be unlinked first and
                    // the detached entity then handed to the factory for removal.
                    Business _removeBusiness = CurrentListing.Business;
                    CurrentListing.Business = null;
                    Factory<calviNoDataContext>.Remove<Business>(_removeBusiness);
                }
            }
        }

        /// <summary>
        /// Matches the building's Rooms to the form. Dropdowns and checkboxes add, relabel or
        /// remove a single room of one type, and numeric boxes grow or shrink the count of a type
        /// to the entered number. The total-rooms box then sizes the Other rooms after subtracting
        /// every room this method removed.
        /// </summary>
        private void SaveRooms()
        {
            Building curBuilding = CurrentListing.Property.Building;
            // A running total of the rooms deleted by the sections below; the Other section
            // subtracts it from the entered total.
            int countOfRemovedRooms = 0;
            #region Dining Room

            if (!string.IsNullOrEmpty(GetControlValue<string>("ddlDiningRoom")))
            {
                // The LrDr choice also records a LivingRoom with that same description, then falls
                // through to create or relabel the DiningRoom as well.
                if (GetControlValue<string>("ddlDiningRoom") == "LrDr")
                {
                    if (RoomCount(curBuilding, "LivingRoom") == 0)
                        AddRoom(curBuilding, "LivingRoom", GetControlValue<string>("ddlDiningRoom"), 1);
                    else
                        ChangeRoomDescription(curBuilding, "LivingRoom", GetControlValue<string>("ddlDiningRoom"));
                }
                // Any non-empty choice adds a DiningRoom when none exists; otherwise only the
                // existing room's description is changed to the chosen value.
                if (RoomCount(curBuilding, "DiningRoom") == 0)
                    AddRoom(curBuilding, "DiningRoom", GetControlValue<string>("ddlDiningRoom"), 1);
                else
                    ChangeRoomDescription(curBuilding, "DiningRoom", GetControlValue<string>("ddlDiningRoom"));
            }
            else
            {
                // An empty choice removes one DiningRoom and adds it to countOfRemovedRooms.
                if (RoomCount(curBuilding, "DiningRoom") != 0)
                {
                    RemoveRoom(curBuilding, "DiningRoom", 1);
                    countOfRemovedRooms += 1;
                }
            }

            #endregion

            #region Office

            if (!string.IsNullOrEmpty(GetControlValue<string>("ddlOffice")))
            {
                // Only the exact, case-sensitive value Yes keeps an Office; any other non-empty
                // value removes one, as does an empty value below.
                if (GetControlValue<string>("ddlOffice").Equals("Yes"))
                {
                    // An existing Office is left as it is, so saving Yes again adds nothing.
                    if (RoomCount(curBuilding, "Office") == 0)
                        AddRoom(curBuilding, "Office", GetControlValue<string>("ddlOffice"), 1);
                }
                else
                {
                    if (RoomCount(curBuilding, "Office") != 0)
                    {
                        RemoveRoom(curBuilding, "Office", 1);
                        countOfRemovedRooms += 1;
                    }
                }

            }
            else
            {
                if (RoomCount(curBuilding, "Office") != 0)
                {
                    RemoveRoom(curBuilding, "Office", 1);
                    countOfRemovedRooms += 1;
                }
            }

            #endregion

            #region Den/Family Room

            if (!string.IsNullOrEmpty(GetControlValue<string>("ddlDenFamilyRoom")))
            {
                // The Den/Family dropdown drives the FamilyRoom type and follows the same Yes,
                // other or empty rule as Office.
                if (GetControlValue<string>("ddlDenFamilyRoom").Equals("Yes"))
                {
                    if (RoomCount(curBuilding, "FamilyRoom") == 0)
                        AddRoom(curBuilding, "FamilyRoom", GetControlValue<string>("ddlDenFamilyRoom"), 1);
                }
                else
                {
                    if (RoomCount(curBuilding, "FamilyRoom") != 0)
                    {
                        RemoveRoom(curBuilding, "FamilyRoom", 1);
                        countOfRemovedRooms += 1;
                    }
                }

            }
            else
            {
                if (RoomCount(curBuilding, "FamilyRoom") != 0)
                {
                    RemoveRoom(curBuilding, "FamilyRoom", 1);
                    countOfRemovedRooms += 1;
                }
            }

            #endregion

            #region Eat In Kitchen

            // Unlike the other yes/no sections, an empty value leaves any EatInKitchen as it is;
            // only a non-empty value other than True removes it.
            if (!string.IsNullOrEmpty(GetControlValue<string>("chkEatInKitchen")))
            {
                // The added room gets the checkbox text True as its description.
                if (GetControlValue<string>("chkEatInKitchen").Equals("True"))
                {
                    if (RoomCount(curBuilding, "EatInKitchen") == 0)
                        AddRoom(curBuilding, "EatInKitchen", GetControlValue<string>("chkEatInKitchen"), 1);
                }
                else
                {
                    if (RoomCount(curBuilding, "EatInKitchen") != 0)
                    {
                        RemoveRoom(curBuilding, "EatInKitchen", 1);
                        countOfRemovedRooms += 1;
                    }
                }

            }

            #endregion

            #region Basement

            // Like DiningRoom, any selected basement type adds a Basement or changes the existing
            // one's description to the chosen value, and an empty choice removes one.
            if (!string.IsNullOrEmpty(GetControlValue<string>("ddlBasement")))
            {
                if (RoomCount(curBuilding, "Basement") == 0)
                    AddRoom(curBuilding, "Basement", GetControlValue<string>("ddlBasement"), 1);
                else
                    ChangeRoomDescription(curBuilding, "Basement", GetControlValue<string>("ddlBasement"));
            }
            else
            {
                if (RoomCount(curBuilding, "Basement") != 0)
                {
                    RemoveRoom(curBuilding, "Basement", 1);
                    countOfRemovedRooms += 1;
                }
            }

            #endregion

            #region Attic

            // Attic Yes maps to the AtticFinished room type, with the same Yes, other or empty
            // rule as Office.
            if (!string.IsNullOrEmpty(GetControlValue<string>("ddlAttic")))
            {
                if (GetControlValue<string>("ddlAttic").Equals("Yes"))
                {
                    if (RoomCount(curBuilding, "AtticFinished") == 0)
                        AddRoom(curBuilding, "AtticFinished", GetControlValue<string>("ddlAttic"), 1);
                }
                else
                {
                    if (RoomCount(curBuilding, "AtticFinished") != 0)
                    {
                        RemoveRoom(curBuilding, "AtticFinished", 1);
                        countOfRemovedRooms += 1;
                    }
                }

            }
            else
            {
                if (RoomCount(curBuilding, "AtticFinished") != 0)
                {
                    RemoveRoom(curBuilding, "AtticFinished", 1);
                    countOfRemovedRooms += 1;
                }
            }

            #endregion

            #region Bedroom

            // A blank bedroom box is treated as zero, which removes every stored bedroom below.
            int txtBedrooms;
            if (GetControlValue<int?>("txtBedrooms") != null)
            {
                txtBedrooms = (int)GetControlValue<int?>("txtBedrooms");
            }
            else
            {
                txtBedrooms = 0;
            }
            // The stored count is taken before any change; its difference from the entered number
            // decides how many rooms to add or remove.
            int bedroomCount = RoomCount(curBuilding, "Bedroom");
            // Example: with 2 stored and 4 entered, 2 are added; with 5 stored and 3 entered, 2
            // are removed and 2 are added to countOfRemovedRooms. Equal counts reach the else
            // branch with a difference of 0.
            if (txtBedrooms != 0)
            {
                // добавить
                if (bedroomCount < txtBedrooms)
                    AddRoom(curBuilding, "Bedroom", null, txtBedrooms - bedroomCount);
                //уменьшить
                else
                {
                    RemoveRoom(curBuilding, "Bedroom", bedroomCount - txtBedrooms);
                    countOfRemovedRooms += bedroomCount - txtBedrooms;
                }
            }
            else
            {
                // When zero is entered, every stored bedroom is removed and counted.
                if (bedroomCount != 0)
                {
                    RemoveRoom(curBuilding, "Bedroom", bedroomCount);
                    countOfRemovedRooms += bedroomCount;
                }
            }
            #endregion

            #region Full Bath

            // Full baths use the same rule as bedrooms: blank means zero, and the stored count is
            // moved up or down to the entered number.
            int txtBathsFull;
            if (GetControlValue<int?>("txtBathsFull") != null)
            {
                txtBathsFull = (int)GetControlValue<int?>("txtBathsFull");
            }
            else
            {
                txtBathsFull = 0;
            }
            // Counted once, before any change, for the difference below.
            int FullBathCount = RoomCount(curBuilding, "FullBath");
            if (txtBathsFull != 0)
            {
                // добавить
                if (FullBathCount < txtBathsFull)
                    AddRoom(curBuilding, "FullBath", null, txtBathsFull - FullBathCount);
                //уменьшить
                else
                {
                    RemoveRoom(curBuilding, "FullBath", FullBathCount - txtBathsFull);
                    countOfRemovedRooms += FullBathCount - txtBathsFull;
                }
            }
            else
            {
                if (FullBathCount != 0)
                {
                    RemoveRoom(curBuilding, "FullBath", FullBathCount);
                    countOfRemovedRooms += FullBathCount;
                }
            }
            #endregion

            #region Half Bath

            // Half baths follow the same count rule as bedrooms and full baths.
            int txtBathHalf;
            if (GetControlValue<int?>("txtBathHalf") != null)
            {
                txtBathHalf = (int)GetControlValue<int?>("txtBathHalf");
            }
            else
            {
                txtBathHalf = 0;
            }
            int HalfBathCount = RoomCount(curBuilding, "HalfBath");
            if (txtBathHalf != 0)
            {
                // добавить
                if (HalfBathCount < txtBathHalf)
                    AddRoom(curBuilding, "HalfBath", null, txtBathHalf - HalfBathCount);
                //уменьшить
                else
                {
                    RemoveRoom(curBuilding, "HalfBath", HalfBathCount - txtBathHalf);
                    countOfRemovedRooms += HalfBathCount - txtBathHalf;
                }
            }
            else
            {
                if (HalfBathCount != 0)
                {
                    RemoveRoom(curBuilding, "HalfBath", HalfBathCount);
                    countOfRemovedRooms += HalfBathCount;
                }
            }
            #endregion

            #region Kitchen

            int txtKitchens;
            if (GetControlValue<int?>("txtKitchens") != null)
            {
                txtKitchens = (int)GetControlValue<int?>("txtKitchens");
            }
            else
            {
                txtKitchens = 0;
            }
            // Kitchens are counted together with EatInKitchen rooms, so an eat-in kitchen set
            // above counts toward txtKitchens. Example: 1 EatInKitchen, 0 Kitchen and 2 entered
            // adds one Kitchen.
            int KitchenCount = RoomCount(curBuilding, "Kitchen") +
                RoomCount(curBuilding, "EatInKitchen");
            if (txtKitchens != 0)
            {
                // добавить
                if (KitchenCount < txtKitchens)
                    AddRoom(curBuilding, "Kitchen", null, txtKitchens - KitchenCount);
                //уменьшить
                else
                {
                    // The surplus is worked out from the combined count but is requested for the
                    // Kitchen type; the same amount goes into countOfRemovedRooms.
                    RemoveRoom(curBuilding, "Kitchen", KitchenCount - txtKitchens);
                    countOfRemovedRooms += KitchenCount - txtKitchens;
                }
            }
            else
            {
                if (KitchenCount != 0)
                {
                    RemoveRoom(curBuilding, "Kitchen", KitchenCount);
                    countOfRemovedRooms += KitchenCount;
                }
            }
            #endregion

            #region Auxiliary Room

            // Auxiliary rooms follow the same count rule as bedrooms.
            int txtAuxiliaryRooms;
            if (GetControlValue<int?>("txtAuxiliaryRooms") != null)
            {
                txtAuxiliaryRooms = (int)GetControlValue<int?>("txtAuxiliaryRooms");
            }
            else
            {
                txtAuxiliaryRooms = 0;
            }
            int AuxiliaryRoomCount = RoomCount(curBuilding, "AuxiliaryRoom");
            if (txtAuxiliaryRooms != 0)
            {
                // добавить
                if (AuxiliaryRoomCount < txtAuxiliaryRooms)
                    AddRoom(curBuilding, "AuxiliaryRoom", null, txtAuxiliaryRooms - AuxiliaryRoomCount);
                //уменьшить
                else
                {
                    RemoveRoom(curBuilding, "AuxiliaryRoom", AuxiliaryRoomCount - txtAuxiliaryRooms);
                    countOfRemovedRooms += AuxiliaryRoomCount - txtAuxiliaryRooms;
                }
            }
            else
            {
                if (AuxiliaryRoomCount != 0)
                {
                    RemoveRoom(curBuilding, "AuxiliaryRoom", AuxiliaryRoomCount);
                    countOfRemovedRooms += AuxiliaryRoomCount;
                }
            }
            #endregion

            #region Other

            // The entered total covers all rooms, and it is reduced below by the rooms this method
            // removed before it sizes the Other type.
            int countTxtTotalRooms;
            if (GetControlValue<int?>("txtTotalRooms") != null)
            {
                countTxtTotalRooms = (int)GetControlValue<int?>("txtTotalRooms");
            }
            else
            {
                countTxtTotalRooms = 0;
            }
            // Other rooms are counted by passing string.Empty as the type to RoomCount, while the
            // additions and removals below use the Other type.
            int OtherCount = RoomCount(curBuilding, string.Empty);
            // A zero or blank total removes every counted Other room, and countOfRemovedRooms
            // plays no part in that case.
            if (countTxtTotalRooms != 0)
            {
                // Example: a total of 8 with 3 rooms removed above gives 5; with 2 Other rooms
                // stored, 3 more are added.
                countTxtTotalRooms = countTxtTotalRooms - countOfRemovedRooms;
                // добавить
                if (OtherCount < countTxtTotalRooms)
                    AddRoom(curBuilding, "Other", null, countTxtTotalRooms - OtherCount);
                //уменьшить
                else
                {
                    // When the reduced total is at or below the stored count, the difference is
                    // removed; rooms removed from the Other type are not counted.
                    RemoveRoom(curBuilding, "Other", OtherCount - countTxtTotalRooms);
                }
            }
            else
            {
                if (OtherCount != 0)
                    RemoveRoom(curBuilding, "Other", OtherCount);
            }
            #endregion

            // The walk runs from the last index down, so removing an entry never shifts an index
            // still to be visited. Any null entries left in Rooms are dropped.
            int count = curBuilding.Rooms.Count();
            for (int i = count - 1; i >= 0; i--)
            {
                if (curBuilding.Rooms[i] == null)
                {
                    curBuilding.Rooms.Remove(curBuilding.Rooms[i]);
                }
            }

        }

        /// <summary>
        /// Keeps floors 0 to 3 in step with four description boxes. A non-empty description creates
        /// the floor with that FloorNumber when it is missing and sets its text; an empty one
        /// removes that floor through the factory.
        /// </summary>
        private void SaveFloors()
        {
            Building curBuilding = CurrentListing.Property.Building;

            #region Basement/Subfloor

            // Floor 0 holds the basement or subfloor description; the box is compared with
            // string.Empty rather than with IsNullOrEmpty.
            if (GetControlValue<string>("txtBsmtSubfloorDesc") != string.Empty)
            {
                // Counts the floors numbered 0 so that saving again does not add a second one.
                int floorCount =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(0)).Count();
                if (floorCount == 0)
                {
                    curBuilding.Floors.Add(new Floor
                    {
                        FloorNumber = 0
                    });
                }
                // The floor is looked up again so the same line covers a newly added floor and an
                // existing one; FirstOrDefault takes the first match.
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(0)).
                        FirstOrDefault();
                floor.FloorDescription = GetControlValue<string>("txtBsmtSubfloorDesc");
            }
            else
            {
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(0)).
                        FirstOrDefault();
                // Removal is skipped when floor 0 was never created.
                if (floor!=null)
                {
                    Factory<calviNoDataContext>.Remove(floor);
                }
            }

            #endregion

            #region First Floor

            // Floor 1 repeats the add, describe or remove steps with its own FloorNumber and text
            // box.
            if (GetControlValue<string>("txtfirstFloorDesc") != string.Empty)
            {
                int floorCount =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(1)).Count();
                if (floorCount == 0)
                {
                    curBuilding.Floors.Add(new Floor
                    {
                        FloorNumber = 1
                    });
                }
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(1)).
                        FirstOrDefault();
                floor.FloorDescription = GetControlValue<string>("txtfirstFloorDesc");
            }
            else
            {
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(1)).
                        FirstOrDefault();
                if (floor != null)
                {
                    Factory<calviNoDataContext>.Remove(floor);
                }
            }

            #endregion

            #region Second Floor

            // Floor 2 follows the same steps.
            if (GetControlValue<string>("txtsecondFloorDesc") != string.Empty)
            {
                int floorCount =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(2)).Count();
                if (floorCount == 0)
                {
                    curBuilding.Floors.Add(new Floor
                    {
                        FloorNumber = 2
                    });
                }
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(2)).
                        FirstOrDefault();
                floor.FloorDescription = GetControlValue<string>("txtsecondFloorDesc");
            }
            else
            {
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(2)).
                        FirstOrDefault();
                if (floor != null)
                {
                    Factory<calviNoDataContext>.Remove(floor);
                }
            }

            #endregion

            #region Third Floor

            // Floor 3 follows the same steps.
            if (GetControlValue<string>("txtthirdFloorDesc") != string.Empty)
            {
                int floorCount =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(3)).Count();
                if (floorCount == 0)
                {
                    curBuilding.Floors.Add(new Floor
                    {
                        FloorNumber = 3
                    });
                }
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(3)).
                        FirstOrDefault();
                floor.FloorDescription = GetControlValue<string>("txtthirdFloorDesc");
            }
            else
            {
                var floor =
                    curBuilding.Floors.Select(fl => fl).Where(fl => fl.FloorNumber.Equals(3)).
                        FirstOrDefault();
                if (floor != null)
                {
                    Factory<calviNoDataContext>.Remove(floor);
                }
            }

            #endregion
        }

        /// <summary>
        /// Makes sure the building has a Utility and overwrites all of its fields from the utility
        /// controls, so an empty control replaces the stored value.
        /// </summary>
        private void SaveUtilities()
        {
            Building curBuilding = CurrentListing.Property.Building;

            if (curBuilding.Utility == null || curBuilding.Utility == null )
            {
                // A new Utility is attached only when none exists; an existing one is updated in
                // place.
                curBuilding.Utility = new Utility();
            }

            curBuilding.Utility.Dryer = GetControlValue<string>("ddlDryer");
            curBuilding.Utility.DishWasher = GetControlValue<string>("ddlDishWasher"); 
            curBuilding.Utility.Washer = GetControlValue<string>("ddlWasher");
            curBuilding.Utility.Water = GetControlValue<string>("ddlWater");
            curBuilding.Utility.Sewer = GetControlValue<string>("ddlSewer");
            curBuilding.Utility.Electric = GetControlValue<string>("ddlElectric");
            curBuilding.Utility.Gas = GetControlValue<string>("ddlGas");
            curBuilding.Utility.Well = GetControlValue<string>("ddlWell");
            curBuilding.Utility.SepHwHeater = GetControlValue<string>("ddlSepHotWaterHeater");
            curBuilding.Utility.Stove = GetControlValue<string>("ddlStoves");
            curBuilding.Utility.Refrigerator = GetControlValue<string>("ddlRefrigerator");
            curBuilding.Utility.CoolingType = GetControlValue<string>("ddlAC");
            curBuilding.Utility.HeatingType = GetControlValue<string>("ddlHeat");
            curBuilding.Utility.HeatingTypeFuel = GetControlValue<string>("ddlFuel");
            // HeatingZones is the only field here read as int?; every other value is read as a
            // string.
            curBuilding.Utility.HeatingZones = GetControlValue<int?>("txtHeatingZone");
            curBuilding.Utility.GroundCare = GetControlValue<string>("ddlGroundCare");
            curBuilding.Utility.PoolCare = GetControlValue<string>("ddlPoolCare");
            curBuilding.Utility.GarbageRemoval = GetControlValue<string>("ddlGarbageRemoval");
            curBuilding.Utility.SeparateThermostate = GetControlValue<string>("ddlSeparateThermostat");
        }

        /// <summary>
        /// Creates the Lot when missing and overwrites its improvement, water-feature,
        /// identification and size fields. It also makes sure a PlanarDimension exists for the
        /// square-foot area.
        /// </summary>
        private void SaveLot()
        {
            if (CurrentListing.Property.Lot == null || CurrentListing.Property.Lot == null)
            {
                CurrentListing.Property.Lot = new Lot();
            }

            // Checkboxes are read as bool?, dropdowns and text boxes as strings, and numeric boxes
            // as int? or decimal?.
            CurrentListing.Property.Lot.LotImprovementCulDeSac = GetControlValue<bool?>("chkCulDeSac");
            CurrentListing.Property.Lot.LotImprovementDrivewayDecsription  = GetControlValue<string>("ddlDriveway");
            CurrentListing.Property.Lot.LotImprovementPatioStyle = GetControlValue<string>("ddlPatio");
            CurrentListing.Property.Lot.LotImprovementFence = GetControlValue<string>("ddlFence"); 

            CurrentListing.Property.Lot.WaterFeatureBeachRights = GetControlValue<bool?>("chkBeachRights");
            CurrentListing.Property.Lot.WaterFeatureDockingRights = GetControlValue<bool?>("chkDockingRights");
            CurrentListing.Property.Lot.WaterFeatureHasWaterView = GetControlValue<bool?>("chkWaterview");
            CurrentListing.Property.Lot.WaterFeatureIsWaterfront = GetControlValue<bool?>("chkWaterfront");
            // Water frontage is read as decimal?, while acres and frontage feet below are read as
            // int?.
            CurrentListing.Property.Lot.WaterFeatureWaterFrontage = GetControlValue<decimal?>("txtWaterFrontage");
            CurrentListing.Property.Lot.WaterFeatureWaterFrontDescription = GetControlValue<string>("txtWaterfrontDesc");
            CurrentListing.Property.Lot.WaterFeatureHasWaterView = GetControlValue<bool?>("chkWaterview");
            CurrentListing.Property.Lot.WaterFeatureHasWaterAccess = GetControlValue<bool?>("chkWaterfront");

            CurrentListing.Property.Lot.Block = GetControlValue<string>("txtBlock");
            CurrentListing.Property.Lot.LotNumber = GetControlValue<string>("txtLot");
            CurrentListing.Property.Lot.LotSizeAcres = GetControlValue<int?>("txtAcres");
            CurrentListing.Property.Lot.LotSizeFrontageFeet = GetControlValue<int?>("txtFrontageFeet");
            CurrentListing.Property.Lot.LotSizeMinimumPlotSize = GetControlValue<string>("txtMinimumPlotSize");
            CurrentListing.Property.Lot.LotSizePlots = GetControlValue<int?>("txtPlots");
            CurrentListing.Property.Lot.LotImprovementPavedUnpaved = GetControlValue<string>("ddlPavedUnpaved");
            CurrentListing.Property.Lot.LotImprovementRoadDEscription = GetControlValue<string>("txtRoadSurface");
            CurrentListing.Property.Lot.LotImprovementWoodedCleared = GetControlValue<string>("ddlWoodedCleared");
            CurrentListing.Property.Lot.LotImprovementLevelRolling = GetControlValue<string>("ddlLevelRolling");
            CurrentListing.Property.Lot.PossibleSubdivisions = GetControlValue<string>("ddlPossibleSubdivisions");

            // PlanarDimension must exist before Area is written two lines down.
            if (CurrentListing.Property.Lot.PlanarDimension == null)
                CurrentListing.Property.Lot.PlanarDimension = new PlanarDimension();

            // LotSizeRange is stored on the Lot itself; only the square-foot area goes onto
            // PlanarDimension.
            CurrentListing.Property.Lot.LotSizeRange = GetControlValue<string>("txtLotSize");
            CurrentListing.Property.Lot.PlanarDimension.Area = GetControlValue<decimal?>("txtLotSqFt");
        }

        /// <summary>
        /// Writes the garage and parking fields onto the Lot's Parking, creating the Parking when
        /// it is absent. Property.Lot must already be set, which SaveLot ensures when it runs
        /// first.
        /// </summary>
        private void SaveParking()
        {
            if (CurrentListing.Property.Lot.Parking == null || CurrentListing.Property.Lot.Parking == null)
            {
                CurrentListing.Property.Lot.Parking = new Parking();
            }

            // The garage checkbox is read as bool? and the space count as int?; all four fields
            // are overwritten on every save.
            CurrentListing.Property.Lot.Parking.HasGarage = GetControlValue<bool?>("chkGarage");
            CurrentListing.Property.Lot.Parking.GarageType = GetControlValue<string>("ddlGarageType");
            CurrentListing.Property.Lot.Parking.ParkingSpaceParkingSpaces = GetControlValue<int?>("txtParkingSpaces");
            CurrentListing.Property.Lot.Parking.ParkingFacilities = GetControlValue<string>("txtParkingFacilities");
        }

        /// <summary>
        /// Follows the same rule as SaveBusiness over eight approval controls, all read as strings:
        /// the Approval is kept or created when any control has input, and deleted when all are
        /// empty.
        /// </summary>
        private void SaveApprovals()
        {
            if (!(string.IsNullOrEmpty(GetControlValue<string>("ddlBoardHealthApproved")) &&
                string.IsNullOrEmpty(GetControlValue<string>("ddlPlanningBoardApproved")) &&
                string.IsNullOrEmpty(GetControlValue<string>("ddlGovernmentApprovalPending")) &&
                string.IsNullOrEmpty(GetControlValue<string>("txtOtherApprovalNecessary")) &&
                string.IsNullOrEmpty(GetControlValue<string>("ddlBuildingPermit")) &&
                string.IsNullOrEmpty(GetControlValue<string>("txtSpecialConditions")) &&
                string.IsNullOrEmpty(GetControlValue<string>("ddlVarianceNeeded")) &&
                string.IsNullOrEmpty(GetControlValue<string>("ddlSurvey"))
                ))
            {
                // An Approval is created only when none is attached.
                if (CurrentListing.Approval == null)
                {
                    CurrentListing.Approval = new Approval();
                }

                // Every field is overwritten, so a cleared control blanks its value while the
                // Approval itself remains.
                CurrentListing.Approval.BoardHealthApproved = GetControlValue<string>("ddlBoardHealthApproved");
                CurrentListing.Approval.PlanningBoardApproved = GetControlValue<string>("ddlPlanningBoardApproved");
                CurrentListing.Approval.GovernmentApprovalPending = GetControlValue<string>("ddlGovernmentApprovalPending");
                CurrentListing.Approval.OtherApprovalNecessary = GetControlValue<string>("txtOtherApprovalNecessary"); 
                CurrentListing.Approval.BuildingPermit = GetControlValue<string>("ddlBuildingPermit");
                CurrentListing.Approval.SpecialConditions = GetControlValue<string>("txtSpecialConditions");
                CurrentListing.Approval.VarianceNeeded = GetControlValue<string>("ddlVarianceNeeded");
                CurrentListing.Approval.Survey = GetControlValue<string>("ddlSurvey");
            }
            else
            {
                // There is nothing to delete when no Approval is attached.
                if (CurrentListing.Approval != null)
                {
                    // The listing is unlinked before the detached Approval is passed to the
                    // factory, as in SaveBusiness.
                    Approval _removeApproval = CurrentListing.Approval;
                    CurrentListing.Approval = null;
                    Factory<calviNoDataContext>.Remove<Approval>(_removeApproval);
                }
            }
        }

        /// <summary>
        /// The URL to return to after editing: the UrlSearch query value when it decodes to a URL
        /// that IsLocalUrl accepts, otherwise the website listings page.
        /// </summary>
        public string RedirectUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["UrlSearch"]))
                {
                    // The value is URL-decoded before the check, so the check applies to the same
                    // string that is returned.
                    string _urlSearch = Server.UrlDecode(Request.QueryString["UrlSearch"].ToString());
                    if (IsLocalUrl(_urlSearch))
                        return _urlSearch;
                }
                // ResolveUrl turns the app-relative path into one rooted at the application.
                return this.ResolveUrl("~/administration/WebsiteListings.aspx");
            }
        }

        /// <summary>
        /// Accepts an absolute URL only when it is http or https on the current request's host and
        /// port. Otherwise it accepts a relative URL unless it starts with //, /\ or \.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            // Empty input, or any control character anywhere in it, rejects the URL outright.
            if (string.IsNullOrEmpty(url) || url.Any(char.IsControl))
                return false;

            // The value is trimmed so leading spaces cannot hide a // or \ prefix from the checks
            // below.
            string _url = url.Trim();
            Uri _absolute;
            // Authority compares host and port, ignoring case. A URL with another scheme, or the
            // same host on a different port, is rejected.
            if (Uri.TryCreate(_url, UriKind.Absolute, out _absolute))
                return (_absolute.Scheme == Uri.UriSchemeHttp || _absolute.Scheme == Uri.UriSchemeHttps) &&
                    string.Equals(_absolute.Authority, Request.Url.Authority, StringComparison.OrdinalIgnoreCase);

            // A single-slash path or a page-relative name passes. A value starting with // or a
            // backslash form is rejected, because browsers treat these as pointing to another
            // host.
            return !_url.StartsWith("//") && !_url.StartsWith("/\\") && !_url.StartsWith("\\");
        }

        /// <summary>
        /// Gets the DefaultMLSId.
        /// </summary>
        /// <remarks>
        /// It first try to get DefaultMLSId setting from site settings. If the value is not found, it will return  DefaultMLSId in config file.
        /// </remarks>
        protected int DefaultMLSId
        {
            // Reads the DefaultMLSId setting for SiteId and returns it when it parses as an
            // integer. If the setting is missing or not numeric, it falls back to the DefaultMlsId
            // app setting, and int.Parse throws when that entry is absent or not a number.
            get
            {
                int _defaultMlsId = 0;

                ralmeVio.CMS.Data.Entities.Setting _setting = ralmeVio.CMS.Data.Entities.Setting.SelSettingBySiteIdSettingsKey(SiteId, "DefaultMLSId");

                // Example: a stored value of 12 returns 12, while a value of abc falls through to
                // the config file.
                if (_setting != null && int.TryParse(_setting.Value, out _defaultMlsId))
                    return _defaultMlsId;
                else
                    return int.Parse(System.Configuration.ConfigurationManager.AppSettings["DefaultMlsId"]);
            }
        }
    }
}
