/*
 * Runs five checks over the shared building in StaticBuildingData: glazing analytical properties,
 * exterior wall, ground-floor and roof thermal properties, and room bounding. Each public method
 * builds its own FPElementTestModel, reads every element through GetAllElements, filters by
 * element class and turns each problem into a WarningItemObject. The four property checks group
 * offending elements by type id, so one warning covers a whole type, while the room-bounding check
 * issues one warning per element. Every warning goes into the returned model and into the Warnings
 * list of each element it concerns. Nothing in these methods clears those element lists, so a
 * repeated run appends again.
 */
using DorneVex;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using static ElroRia.Utils.Extensions;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia.Utils.BuildingTests
{
    /// <summary>
    /// Index and category mark this class's results as BuildingElements, and each method below also
    /// sets that category on its own result.
    /// </summary>
    [WarningCategory(Index = 1, WarningCategory = WarningCategoryEnum.BuildingElements)]
    public class BuildingElementsTest : TestBase
    {
        /// <summary>
        /// Glazing check: red when the model has no glass or a type lacks analytical properties,
        /// green when a type carries the simulated type name.
        /// </summary>
        [WarningSubCategory]
        public FPElementTestModel DoGlassAnalyticalPropertiesTest()
        {
            // Warnings starts as an empty list, so a caller gets an empty list, not null, when
            // every check passes.
            FPElementTestModel result = new FPElementTestModel
            {
                WarningCategory = WarningCategoryEnum.BuildingElements,
                SubCategory = WarningSubCategoryEnum.GlassAnalyticalProperties,
                HeaderText = Resources.GlazingThermalProperties,
                Warnings = new List<WarningItemObject>()
            };
            // Materialised with ToList because it is read three times: by both group queries and
            // by the Any check.
            List<FPGlazingElementModel> allElements = StaticBuildingData.Building.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>().ToList();
            // Deferred query grouped by Properties.TypeId; it is only evaluated when the foreach
            // below enumerates it, after the empty check.
            IEnumerable<IGrouping<int, FPGlazingElementModel>> groupedElements1 = allElements.Where(i => !i.Properties.HasAnalyticalProperties()).GroupBy(i => i.Properties.TypeId);
            // Independent of the filter above, so a type that both lacks properties and carries
            // the simulated type name appears in both groupings and gets a red and a green
            // warning.
            IEnumerable<IGrouping<int, FPGlazingElementModel>> groupedElements2 = allElements.Where(i => i.Properties.TypeName == AppInit.Instance.SimulatedTypeName).GroupBy(i => i.Properties.TypeId);

            // An empty list leaves both groupings empty, so this model-level warning is then the
            // only one produced; it concerns no element, hence the empty AffectedElementsId.
            if (!allElements.Any())
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.GlassAnalyticalProperties, -2000014),
                    AffectedElementsId = new List<Id>(),
                    WarningLevel = WarningLevelEnum.RedWarning,
                    WarningSubCategory = WarningSubCategoryEnum.GlassAnalyticalProperties,
                    WarningHeader = Resources.NoGlassInModel,
                    WarningDescription = Resources.ThisModelDoesNotContainGlass
                };
                result.Warnings.Add(warning);
            }
            // Example: three glazing elements, two of type 12 lacking analytical properties and
            // one of type 40 having them, give a single group with Key 12 holding two elements,
            // and so one red warning.
            foreach (var g in groupedElements1)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.GlassAnalyticalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            // ElementId holds the type id from the group key, not an element id,
                            // and DocumentId is taken from the group's first element, which always
                            // exists because GroupBy never yields an empty group.
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.RedWarning,
                    WarningSubCategory = WarningSubCategoryEnum.GlassAnalyticalProperties,
                    WarningHeader = Resources.NoPropertiesForThisFamilyType,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                // The same warning instance is shared by the result list and every element of the
                // type, so both type-12 elements in the example reference one object.
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            // These groups use the same header as the red ones above; only WarningLevel tells a
            // simulated type apart from one without properties.
            foreach (var g in groupedElements2)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.GlassAnalyticalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.GreenWarning,
                    WarningSubCategory = WarningSubCategoryEnum.GlassAnalyticalProperties,
                    WarningHeader = Resources.NoPropertiesForThisFamilyType,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }
            // An empty Warnings list here means the model has glass and every glazing type passed
            // both filters.
            return result;
        }


        /// <summary>
        /// Follows the glazing pattern for exterior walls, but uses HasThermalProperties, yellow
        /// for missing data and a separate header for simulated types.
        /// </summary>
        [WarningSubCategory]
        public FPElementTestModel DoWallsThermalPropertiesTest()
        {
            FPElementTestModel result = new FPElementTestModel
            {
                WarningCategory = WarningCategoryEnum.BuildingElements,
                SubCategory = WarningSubCategoryEnum.WallsThermalProperties,
                HeaderText = Resources.WallThermalProperties,
                Warnings = new List<WarningItemObject>()
            };

            // Only Base or Stacked walls whose Function is Exterior count; any other wall is
            // neither checked nor counted, so a model with interior walls alone still gets the
            // no-exterior-walls warning.
            List<FPWallElementModel> allElements = StaticBuildingData.Building.BuildingElements.GetAllElements().OfType<FPWallElementModel>().Where(i => (i.Kind == WallKindEnum.Base || i.Kind == WallKindEnum.Stacked) && i.Function == DXElementFunctionEnum.Exterior).ToList();
            IEnumerable<IGrouping<int, FPWallElementModel>> groupedElements1 = allElements.Where(i => !i.Properties.HasThermalProperties()).GroupBy(i => i.Properties.TypeId);
            IEnumerable<IGrouping<int, FPWallElementModel>> groupedElements2 = allElements.Where(i => i.Properties.TypeName == AppInit.Instance.SimulatedTypeName).GroupBy(i => i.Properties.TypeId);

            // The empty-model warning is yellow here, not the red used when glass is missing.
            if (!allElements.Any())
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.WallsThermalProperties, -2000011),
                    AffectedElementsId = new List<Id>(),
                    WarningLevel = WarningLevelEnum.YellowWarning,
                    WarningSubCategory = WarningSubCategoryEnum.WallsThermalProperties,
                    WarningHeader = Resources.NoExteriorWallsInModel,
                    WarningDescription = Resources.ThisModelDoesNotContainExteriorWalls
                };
                result.Warnings.Add(warning);
            }

            // One yellow warning per wall type without thermal properties, keyed by type id as in
            // the glazing check.
            foreach (var g in groupedElements1)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.WallsThermalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            // As for glazing, the affected Id pairs the wall type id with the
                            // first wall's document id.
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.YellowWarning,
                    WarningSubCategory = WarningSubCategoryEnum.WallsThermalProperties,
                    WarningHeader = Resources.NoPropertiesForThisWalls,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            // Simulated wall types get their own header, SimulatedPropertiesForTheseWalls, and a
            // green level.
            foreach (var g in groupedElements2)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.WallsThermalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.GreenWarning,
                    WarningSubCategory = WarningSubCategoryEnum.WallsThermalProperties,
                    WarningHeader = Resources.SimulatedPropertiesForTheseWalls,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            return result;
        }

        /// <summary>
        /// Checks floors on ground-floor levels only; the structure matches the wall check, with
        /// floor-specific resources and seed value.
        /// </summary>
        [WarningSubCategory]
        public FPElementTestModel DoFloorsThermalPropertiesTest()
        {
            FPElementTestModel result = new FPElementTestModel
            {
                WarningCategory = WarningCategoryEnum.BuildingElements,
                SubCategory = WarningSubCategoryEnum.FloorsThermalProperties,
                HeaderText = Resources.FloorThermalProperties,
                Warnings = new List<WarningItemObject>()
            };

            // Level is null-checked first because IsGroundFloorLevel is read through it; floors
            // with no Level are skipped, as are floors on any non-ground level.
            List<FPFloorElementModel> allElements = StaticBuildingData.Building.BuildingElements.GetAllElements().OfType<FPFloorElementModel>().Where(i => i.Level != null && i.Level.IsGroundFloorLevel).ToList();
            IEnumerable<IGrouping<int, FPFloorElementModel>> groupedElements1 = allElements.Where(i => !i.Properties.HasThermalProperties()).GroupBy(i => i.Properties.TypeId);
            IEnumerable<IGrouping<int, FPFloorElementModel>> groupedElements2 = allElements.Where(i => i.Properties.TypeName == AppInit.Instance.SimulatedTypeName).GroupBy(i => i.Properties.TypeId);

            // Yellow whenever no floor sits on a ground-floor level, even if the model has floors
            // on other levels.
            if (!allElements.Any())
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.FloorsThermalProperties, -2000032),
                    AffectedElementsId = new List<Id>(),
                    WarningLevel = WarningLevelEnum.YellowWarning,
                    WarningSubCategory = WarningSubCategoryEnum.FloorsThermalProperties,
                    WarningHeader = Resources.NoGroundFloorsInModel,
                    WarningDescription = Resources.ThisModelDoesNotContainGroundFloors
                };
                result.Warnings.Add(warning);
            }

            foreach (var g in groupedElements1)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.FloorsThermalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.YellowWarning,
                    WarningSubCategory = WarningSubCategoryEnum.FloorsThermalProperties,
                    WarningHeader = Resources.NoPropertiesForThisFloors,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            // A floor type can appear here even when it has thermal properties, since this
            // grouping tests only the type name.
            foreach (var g in groupedElements2)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.FloorsThermalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.GreenWarning,
                    WarningSubCategory = WarningSubCategoryEnum.FloorsThermalProperties,
                    WarningHeader = Resources.SimulatedPropertiesForTheseFloors,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            return result;
        }

        /// <summary>
        /// Unlike walls and floors, roofs get no further filter, so every roof element is included
        /// whatever its level or function.
        /// </summary>
        [WarningSubCategory]
        public FPElementTestModel DoRoofThermalPropertiesTest()
        {
            FPElementTestModel result = new FPElementTestModel
            {
                WarningCategory = WarningCategoryEnum.BuildingElements,
                SubCategory = WarningSubCategoryEnum.RoofsThermalProperties,
                HeaderText = Resources.RoofsThermalProperties,
                Warnings = new List<WarningItemObject>()
            };

            List<FPRoofElementModel> allElements = StaticBuildingData.Building.BuildingElements.GetAllElements().OfType<FPRoofElementModel>().ToList();
            IEnumerable<IGrouping<int, FPRoofElementModel>> groupedElements1 = allElements.Where(i => !i.Properties.HasThermalProperties()).GroupBy(i => i.Properties.TypeId);
            IEnumerable<IGrouping<int, FPRoofElementModel>> groupedElements2 = allElements.Where(i => i.Properties.TypeName == AppInit.Instance.SimulatedTypeName).GroupBy(i => i.Properties.TypeId);

            // Reports only the total absence of roofs, in yellow like the wall and floor
            // counterparts.
            if (!allElements.Any())
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.RoofsThermalProperties, -2000035),
                    AffectedElementsId = new List<Id>(),
                    WarningLevel = WarningLevelEnum.YellowWarning,
                    WarningSubCategory = WarningSubCategoryEnum.RoofsThermalProperties,
                    WarningHeader = Resources.NoRoofsInModel,
                    WarningDescription = Resources.ThisModelDoesNotContainRoofs
                };
                result.Warnings.Add(warning);
            }

            foreach (var g in groupedElements1)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.RoofsThermalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.YellowWarning,
                    WarningSubCategory = WarningSubCategoryEnum.RoofsThermalProperties,
                    WarningHeader = Resources.NoPropertiesForThisRoofs,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            // Each group's green warning is attached to every roof of that type, so any one of
            // them carries the type-level warning.
            foreach (var g in groupedElements2)
            {
                WarningItemObject warning = new WarningItemObject
                {
                    WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.RoofsThermalProperties, g.Key),
                    AffectedElementsId = new List<Id> {
                        new Id
                        {
                            ElementId = g.Key,
                            DocumentId = g.First().Id.DocumentId
                        }
                    },
                    WarningLevel = WarningLevelEnum.GreenWarning,
                    WarningSubCategory = WarningSubCategoryEnum.RoofsThermalProperties,
                    WarningHeader = Resources.SimulatedPropertiesForTheseRoofs,
                    WarningDescription = g.First().Properties.FamilyName
                };
                result.Warnings.Add(warning);
                g.ToList().ForEach(i => i.Warnings.Add(warning));
            }

            return result;
        }

        /// <summary>
        /// Flags selected elements that are not room bounding, with one yellow warning per element
        /// rather than per type.
        /// </summary>
        [WarningSubCategory]
        public FPElementTestModel DoRoomBoundingTest()
        {
            FPElementTestModel result = new FPElementTestModel
            {
                WarningCategory = WarningCategoryEnum.BuildingElements,
                SubCategory = WarningSubCategoryEnum.RoomBounding,
                HeaderText = Resources.RoomBoundings,
                Warnings = new List<WarningItemObject>()          
            };

            // Selects by CategoryId with the same three numbers used as seeds for the empty-model
            // warnings of the wall, roof and floor checks; the query stays lazy and the foreach
            // below is its only enumeration.
            IEnumerable<FPBuildingElementModel> allElements = StaticBuildingData.Building.BuildingElements.GetAllElements().Where(i => i.CategoryId == -2000011 || i.CategoryId == -2000035 || i.CategoryId == -2000032);

            foreach (FPBuildingElementModel element in allElements)
            {
                // Compared with == false, so only an element whose IsRoomBounding equals false is
                // flagged; every other element passes silently.
                if (element.IsRoomBounding == false)
                {
                    // Unlike the property checks, this check creates the element's Warnings list
                    // when it is null before adding to it.
                    if(element.Warnings == null)
                    {
                        element.Warnings = new List<WarningItemObjectBase>();
                    }
                    // Each flagged element gets two entries: this base item carrying only level
                    // and header, and then the full warning.
                    element.Warnings.Add(new WarningItemObjectBase
                    {
                        WarningLevel = WarningLevelEnum.YellowWarning,
                        WarningHeader = Resources.RoomBoundings
                    });

                    // Every warning here passes the fixed seed -1 instead of a type id, and
                    // AffectedElementsId holds the element's own Id, so each flagged element maps
                    // to exactly one warning whose description shows its ElementId.
                    WarningItemObject warning = new WarningItemObject
                    {
                        WarningId = Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.RoomBounding, -1),
                        AffectedElementsId = new List<Id> { element.Id },
                        WarningLevel = WarningLevelEnum.YellowWarning,
                        WarningSubCategory = WarningSubCategoryEnum.RoomBounding,
                        WarningHeader = Resources.RoomBoundings,
                        WarningDescription = $"{(element.CategoryId == -2000035 ? "Roof" : element.CategoryId == -2000032 ? "Floor" : "Wall")} Id: {element.Id.ElementId}"
                    };
                    result.Warnings.Add(warning);
                    // The element's list ends with the base entry followed by this warning, while
                    // the result list holds only this warning.
                    element.Warnings.Add(warning);
                }
            }

            // An empty Warnings list means every selected element is room bounding or none was
            // selected, since this check has no empty-model warning.
            return result;
        }
    }
}
