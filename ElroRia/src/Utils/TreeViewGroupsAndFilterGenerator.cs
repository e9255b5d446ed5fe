/*
 * Builds the top-level nodes of the surface tree. Each public Create method first narrows the wall
 * surfaces through the private Filter. It then splits them by one property (facade number,
 * orientation, level, space, glazing band, heat gain band, daylight band or a cached custom group)
 * and wraps each part in a SurfaceTreeItemsObject. Every node's header carries the highest
 * WarningLevel found among its surfaces, and its WarningText is derived from that level by one
 * shared three-way rule. The class holds no state, so its methods can be called in any order; they
 * share only Filter, the localized resources and, for custom groups, the permanent cache.
 */
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElroRia.Utils
{
    public class TreeViewGroupsAndFilterGenerator
    {
        /// <summary>
        /// Groups wall surfaces by facade and adds a roofs and floors group
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateFacadesElements(List<FPAnalyticalSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();
            // OfType keeps only wall surfaces for the facade nodes; roof and floor surfaces are
            // split out separately below so each can get its own child node.
            var facades = analyticalSurfaces.OfType<FPWallSurfaceModel>().ToList();
            // The roof and floor lists never pass through Filter, so area, glazing, orientation
            // and level filters narrow only the facade nodes and leave the roofs-and-floors branch
            // complete.
            var roofs = analyticalSurfaces.OfType<FPRoofSurfaceModel>().ToList();
            var floors = analyticalSurfaces.OfType<FPFloorSurfaceModel>().ToList();

            // Walls are grouped by FacadeNumber in ascending order. A group keyed -1 gets the
            // shared roofs-and-floors caption, and every other group takes the friendly name of
            // its first surface, so the caption assumes all walls of one facade share that name.
            // Example: facade numbers 2, -1, 1 produce nodes in the order -1, 1, 2.
            foreach (var grp in Filter(facades, filter).GroupBy(i => i.FacadeNumber).OrderBy(i => i.Key))
            {
                // Surfaces whose Warnings collection is null are skipped before flattening, so a
                // facade without any warnings yields an empty list rather than a null reference.
                var warnings = grp.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                // Max throws on an empty sequence, hence the Any check, and an empty list falls
                // back to NoWarning. The enum compares by its underlying values, so the header
                // shows the highest-valued level present. Example: one GreenWarning and one
                // higher-valued warning give that higher level.
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
                // WarningText maps the level three ways: a GreenWarning maximum shows the
                // information text, NoWarning shows an empty string, and any other level shows the
                // warnings text. Every node built in this class repeats that same mapping.
                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = grp.Key == -1 ? Properties.Resources.RoofsAndFloors : grp.First().FacadeFriendlyName,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = grp.ToList()
                });
            }

            // A null filter means no filtering, so the roofs-and-floors branch is always
            // considered; with a filter it is built only when ShowRoofsAndFloors is set.
            if (filter == null || filter.ShowRoofsAndFloors)
            {
                // The branch is built when at least one roof or floor exists in the unfiltered
                // input. If only roofs exist, the Floors child is still added with an empty Items
                // list, and the same holds the other way round.
                if (analyticalSurfaces.Any(i => i is FPRoofSurfaceModel || i is FPFloorSurfaceModel))
                {
                    // Roof and floor warning levels are computed separately from their own
                    // surfaces, each defaulting to NoWarning, so each child header shows only its
                    // own worst level.
                    var roofsWarnings = analyticalSurfaces.OfType<FPRoofSurfaceModel>().Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                    var roofsWarningLevel = roofsWarnings.Any() ? roofsWarnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
                    var floorsWarnings = analyticalSurfaces.OfType<FPFloorSurfaceModel>().Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                    var floorsWarningLevel = floorsWarnings.Any() ? floorsWarnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;


                    // This list becomes the parent's Items, so that parent holds child tree nodes
                    // rather than surfaces. The result is a two-level branch: roofs-and-floors
                    // first, then Roofs and Floors beneath it.
                    var items = new List<SurfaceTreeItemsObject>();

                    // The Roofs child takes its category name from the enum member's ToString,
                    // which gives the same member name that nameof yields elsewhere.
                    items.Add(new SurfaceTreeItemsObject
                    {
                        CategoryId = (int)BuiltInCategoryEnum.OST_Roofs,
                        CategoryName = BuiltInCategoryEnum.OST_Roofs.ToString(),
                        Header = new VisualElementTreeHeaderObject
                        {
                            HeaderText = Properties.Resources.Roofs,
                            WarningLevel = roofsWarningLevel,
                            WarningText = roofsWarningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : roofsWarningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                            IsMainNode = true,
                        },
                        Items = roofs.ToList()
                    });

                    // The Floors child mirrors the Roofs child, holding the floor surfaces and
                    // their own warning level.
                    items.Add(new SurfaceTreeItemsObject
                    {
                        CategoryId = (int)BuiltInCategoryEnum.OST_Floors,
                        CategoryName = BuiltInCategoryEnum.OST_Floors.ToString(),
                        Header = new VisualElementTreeHeaderObject
                        {
                            HeaderText = Properties.Resources.Floors,
                            WarningLevel = floorsWarningLevel,
                            WarningText = floorsWarningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : floorsWarningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                            IsMainNode = true,
                        },
                        Items = floors.ToList()
                    });

                    // The parent's level is the maximum of the two child header levels, so it
                    // reflects the worst warning across roofs and floors without flattening the
                    // surface warnings a second time. Example: roofs at NoWarning and floors at
                    // GreenWarning give the parent GreenWarning and the information text.
                    var allItemsWarnings = items.Select(i => i.Header).OfType<VisualElementTreeHeaderObject>().ToList();
                    var allItemsWarningsLevel = allItemsWarnings.Any() ? allItemsWarnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
                    // CategoryId -2 and the literal category name mark this combined node, which
                    // matches no single built-in category. It is appended after all facade nodes.
                    returnList.Add(new SurfaceTreeItemsObject
                    {
                        CategoryId = -2,
                        CategoryName = "OST_Roofs_and_Floors",
                        Header = new VisualElementTreeHeaderObject
                        {
                            IsElementVisible = true,
                            HeaderText = Properties.Resources.RoofsAndFloors,
                            WarningLevel = allItemsWarningsLevel,
                            WarningText = allItemsWarningsLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : allItemsWarningsLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                            IsMainNode = true,
                        },
                        Items = items
                    });
                }
            }

            // The result lists facade nodes by ascending facade number, then the optional
            // roofs-and-floors node; an empty input returns an empty list.
            return returnList;
        }

        /// <summary>
        /// Groups wall surfaces by orientation
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateOrientationElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();

            // Filter returns a new list on every path, so the grouping below never touches the
            // caller's list.
            var surfacesList = Filter(analyticalSurfaces, filter);

            // Surfaces without an Orientation are left out of this view entirely rather than
            // gathered into a node of their own. The rest are grouped by orientation Number in
            // ascending order and captioned with the first surface's orientation Name.
            foreach (var grp in surfacesList.Where(i => i.Orientation != null).GroupBy(i => i.Orientation.Number).OrderBy(i => i.Key))
            {
                var warnings = grp.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                // Every orientation node holds at least one surface, because GroupBy never yields
                // an empty group.
                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = grp.First().Orientation.Name,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = grp.ToList()
                });
            }

            return returnList;
        }

        /// <summary>
        /// Groups wall surfaces by level
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateLevelElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();

            var surfacesList = Filter(analyticalSurfaces, filter);

            // Grouping uses the level id's UniqueId, and nodes are ordered by that key, not by
            // elevation or level name. Each caption is the LevelName of the first surface in the
            // group.
            foreach (var grp in surfacesList.Where(i => i.Level != null).GroupBy(i => i.Level.Id.UniqueId).OrderBy(i => i.Key))
            {
                if (grp.Any())
                {
                    var warnings = grp.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                    var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                    // Level nodes use the facades category, like every wall view except the space
                    // view.
                    returnList.Add(new SurfaceTreeItemsObject
                    {
                        CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                        CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                        Header = new VisualElementTreeHeaderObject
                        {
                            IsElementVisible = true,
                            HeaderText = grp.First().Level.LevelName,
                            WarningLevel = warningLevel,
                            WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                            IsMainNode = true
                        },
                        Items = grp.ToList()
                    });
                }
            }

            // Unlike the orientation and space views, surfaces with no Level are kept. They are
            // collected into one trailing node, which is added only when at least one such surface
            // exists.
            var noLevelSurfaces = surfacesList.Where(i => i.Level == null).ToList();
            if (noLevelSurfaces.Any())
            {
                var warnings = noLevelSurfaces.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                // This node's caption is a fixed string rather than one taken from the resources
                // like the other captions.
                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = "No Level Surfaces",
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = noLevelSurfaces
                });
            }

            // Level nodes come first in key order, followed by the no-level node when there is
            // one.
            return returnList;
        }

        /// <summary>
        /// Groups wall surfaces by space
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateSpaceElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();

            var surfacesList = Filter(analyticalSurfaces, filter);

            // Only surfaces with an Orientation and a Space are taken here, and they are grouped
            // by their Space's ElementId in ascending order. The caption comes from the first
            // surface's Space.FriendlyName.
            foreach (var grp in surfacesList.Where(i => i.Orientation != null && i.Space != null).GroupBy(i => i.Space.Id.ElementId).OrderBy(i => i.Key))
            {
                if (grp.Any())
                {
                    var warnings = grp.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                    var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                    // Space nodes use the analytic spaces category instead of the facades category
                    // used by the other wall views.
                    returnList.Add(new SurfaceTreeItemsObject
                    {
                        CategoryId = (int)BuiltInCategoryEnum.OST_AnalyticSpaces,
                        CategoryName = nameof(BuiltInCategoryEnum.OST_AnalyticSpaces),
                        Header = new VisualElementTreeHeaderObject
                        {
                            IsElementVisible = true,
                            HeaderText = grp.First().Space.FriendlyName,
                            WarningLevel = warningLevel,
                            WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                            IsMainNode = true
                        },
                        Items = grp.ToList()
                    });
                }
            }

            return returnList;
        }

        /// <summary>
        /// Groups wall surfaces by percentage glazing in steps of ten
        /// </summary>
        public List<SurfaceTreeItemsObject> CreatePercentageGlazingElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();

            // The filtered copy is then sorted into ten fixed glazing bands of ten percentage
            // points each, using a separate pass over the list for each band.
            var list = Filter(analyticalSurfaces, filter);

            // Bands are closed at the top and open at the bottom. The first band takes everything
            // up to and including 10, including 0 and any negative value, and each later band
            // takes values above its lower bound up to and including its upper bound. Example: 20
            // goes to the second band (LessThen20), while 20.5 goes to the third (LessThen30).
            var pgLow = list.Where(i => i.PercentageGlazing <= 10).ToList();
            var pgLow2 = list.Where(i => i.PercentageGlazing <= 20 && i.PercentageGlazing > 10).ToList();
            var pgLow3 = list.Where(i => i.PercentageGlazing <= 30 && i.PercentageGlazing > 20).ToList();
            var pgLow4 = list.Where(i => i.PercentageGlazing <= 40 && i.PercentageGlazing > 30).ToList();
            var pgLow5 = list.Where(i => i.PercentageGlazing <= 50 && i.PercentageGlazing > 40).ToList();
            var pgLow6 = list.Where(i => i.PercentageGlazing <= 60 && i.PercentageGlazing > 50).ToList();
            var pgLow7 = list.Where(i => i.PercentageGlazing <= 70 && i.PercentageGlazing > 60).ToList();
            var pgLow8 = list.Where(i => i.PercentageGlazing <= 80 && i.PercentageGlazing > 70).ToList();
            var pgLow9 = list.Where(i => i.PercentageGlazing <= 90 && i.PercentageGlazing > 80).ToList();
            // The last band stops at exactly 100. Values above 100, and NaN, which fails every
            // comparison, fall into no band, so such surfaces appear under none of the nodes.
            var pgLow10 = list.Where(i => i.PercentageGlazing <= 100 && i.PercentageGlazing > 90).ToList();

            // A band produces a node only when it holds at least one surface, so the result has
            // between zero and ten nodes, always in ascending band order.
            if (pgLow.Any())
            {
                var warnings = pgLow.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                // Each caption resource is named after its band's upper bound, so the first band
                // uses LessThen10 and the last uses LessThen100.
                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen10,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow
                });
            }

            if (pgLow2.Any())
            {
                var warnings = pgLow2.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen20,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow2
                });
            }

            if (pgLow3.Any())
            {
                var warnings = pgLow3.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen30,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow3
                });
            }

            if (pgLow4.Any())
            {
                var warnings = pgLow4.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen40,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow4
                });
            }

            if (pgLow5.Any())
            {
                var warnings = pgLow5.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen50,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow5
                });
            }

            if (pgLow6.Any())
            {
                var warnings = pgLow6.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen60,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow6
                });
            }

            if (pgLow7.Any())
            {
                var warnings = pgLow7.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen70,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow7
                });
            }

            if (pgLow8.Any())
            {
                var warnings = pgLow8.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen80,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow8
                });
            }

            if (pgLow9.Any())
            {
                var warnings = pgLow9.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen90,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow9
                });
            }

            // The top band takes values above 90 up to and including 100. Example: 95 and 100 both
            // appear here under LessThen100.
            if (pgLow10.Any())
            {
                var warnings = pgLow10.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.LessThen100,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = pgLow10
                });
            }

            // Only non-empty bands are returned, lowest band first.
            return returnList;
        }

        /// <summary>
        /// Groups wall surfaces by yearly average heat gain
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateHeatgainElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();

            // Surfaces are sorted below into three heat gain bands plus a catch-all for missing or
            // non-numeric values.
            var list = Filter(analyticalSurfaces, filter);

            // HeatGain may be null, so each band checks for it before reading YearlyAverage.
            // Example: a yearly average of 12 lands in the too-low band, 20 in the optimal band
            // and 30 in the too-high band.
            var heatLow = list.Where(i => i.HeatGain != null && i.HeatGain.YearlyAverage <= 15).ToList();
            var heatIdeal = list.Where(i => i.HeatGain != null && i.HeatGain.YearlyAverage > 15 && i.HeatGain.YearlyAverage < 25).ToList();
            var heatHigh = list.Where(i => i.HeatGain != null && i.HeatGain.YearlyAverage >= 25).ToList();
            // This band collects surfaces with no HeatGain at all, or with a NaN or infinite
            // yearly average. NaN fails every numeric comparison above, so a NaN surface appears
            // only here.
            var heatNoValues = list.Where(i => i.HeatGain == null || double.IsNaN(i.HeatGain.YearlyAverage) || double.IsInfinity(i.HeatGain.YearlyAverage)).ToList();

            // Nodes are added in the order too low, optimal, too high, no value, each only when it
            // holds at least one surface.
            if (heatLow.Any())
            {
                var warnings = heatLow.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.TooLow,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = heatLow
                });
            }

            if (heatIdeal.Any())
            {
                var warnings = heatIdeal.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.Optimal,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = heatIdeal
                });
            }

            if (heatHigh.Any())
            {
                var warnings = heatHigh.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.TooHigh,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = heatHigh
                });
            }

            if (heatNoValues.Any())
            {
                var warnings = heatNoValues.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.NoValueItems,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = heatNoValues
                });
            }

            return returnList;
        }

        /// <summary>
        /// Groups wall surfaces by daylighting value
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateDaylightElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            var returnList = new List<SurfaceTreeItemsObject>();

            var list = Filter(analyticalSurfaces, filter);

            // Daylighting is a plain double read with no null check. Example: 1 goes to the
            // too-low band, 5 to the optimal band and 9 to the too-high band.
            var lightLow = list.Where(i => i.Daylighting <= 2).ToList();
            var lightIdeal = list.Where(i => i.Daylighting > 2 && i.Daylighting < 8).ToList();
            var lightHigh = list.Where(i => i.Daylighting >= 8).ToList();
            // NaN fails all three comparisons above, so NaN surfaces appear only in this no-value
            // node.
            var lightNoValues = list.Where(i => double.IsNaN(i.Daylighting) || double.IsInfinity(i.Daylighting)).ToList();

            // The captions reuse the heat gain resources, so both views label their bands
            // identically and add them in the same order.
            if (lightLow.Any())
            {
                var warnings = lightLow.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.TooLow,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = lightLow
                });
            }

            if (lightIdeal.Any())
            {
                var warnings = lightIdeal.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.Optimal,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = lightIdeal
                });
            }

            if (lightHigh.Any())
            {
                var warnings = lightHigh.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.TooHigh,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = lightHigh
                });
            }

            if (lightNoValues.Any())
            {
                var warnings = lightNoValues.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Properties.Resources.NoValueItems,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = lightNoValues
                });
            }

            // The result holds only non-empty daylight bands, in the order low, optimal, high, no
            // value.
            return returnList;
        }

        /// <summary>
        /// surfaces list filter
        /// </summary>
        private List<FPWallSurfaceModel> Filter(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter = null)
        {
            // With no filter the input is still copied with ToList, so every path returns a new
            // list that callers may group without touching the original.
            if (filter == null )
            {
                return analyticalSurfaces.ToList();
            }
            // Only one criterion applies at a time, chosen by SelectedSurfaceFilter. An enum value
            // without a case here falls through to the unfiltered copy at the end.
            switch (filter.SelectedSurfaceFilter.Filter)
            {
                case SurfacesTreeFilterEnum.Area:
                    // The area range is applied only when From is strictly below To, and both
                    // bounds are inclusive. Example: From 10 and To 50 keep areas of 10, 50 and
                    // everything in between; when From equals To, no area filter is applied and no
                    // warning is shown.
                    if (filter.AreaFrom < filter.AreaTo)
                    {
                        return analyticalSurfaces.Where(i => i.Area >= filter.AreaFrom && i.Area <= filter.AreaTo).ToList();
                    }
                    else if (filter.AreaFrom > filter.AreaTo)
                    {
                        // A reversed range shows a modal warning box, which blocks until
                        // dismissed, and then falls through to return every surface unfiltered.
                        // Each Create method calls Filter once, so the box appears once per build.
                        MessageBox.Show(Properties.Resources.AreaFilterValuesWarning, Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
                case SurfacesTreeFilterEnum.PercentageGlazing:
                    // The glazing range works like the area range and is inclusive at both ends,
                    // but a reversed or equal range is ignored without any warning box.
                    if (filter.PercentageGlazingFrom < filter.PercentageGlazingTo)
                    {
                        return analyticalSurfaces.Where(i => i.PercentageGlazing >= filter.PercentageGlazingFrom && i.PercentageGlazing <= filter.PercentageGlazingTo).ToList();
                    }
                    break;
                case SurfacesTreeFilterEnum.Orientation:
                    // Orientation matching compares only Number, so the selected orientation need
                    // not be the same object as a surface's orientation.
                    return analyticalSurfaces.Where(i => i.Orientation != null && i.Orientation.Number == filter.SelectedOrientation.Number).ToList();
                case SurfacesTreeFilterEnum.Level:
                    // Level matching compares the UniqueId values of the level ids, so the level
                    // objects themselves need not be the same instances.
                    return analyticalSurfaces.Where(i => i.Level != null && i.Level.Id.UniqueId == filter.SelectedLevel.Id.UniqueId).ToList();
            }
            // Reached after a break from an ignored range or when the filter type has no case
            // above.
            return analyticalSurfaces.ToList();
        }

        /// <summary>
        /// Creates custom group elements by user chosen filter
        /// </summary>
        public List<SurfaceTreeItemsObject> CreateCustomElements(List<FPWallSurfaceModel> analyticalSurfaces, FPBuildingTreeGroupsAndFiltersModel filter)
        {
            var returnList = new List<SurfaceTreeItemsObject>();
            // The custom groups are combined with the active filter: a surface listed under a
            // header shows up only if it also passed Filter.
            var list = Filter(analyticalSurfaces, filter);
            // The group definition comes from the permanent cache singleton, matched on the
            // GroupId of the selected group; if ids repeat, the first match is used.
            var group = CacheUtils.PermamentCacheManager.Instance.GetCache().CustomGroups.FirstOrDefault(i => i.Group.GroupId == filter.SelectedSurfaceGroup.GroupId);
            if (group == null)
            {
                // This returns null rather than an empty list when the selected group is not in
                // the cache, so callers must check for null.
                return null;
            }
            // One node is built per header, in the cached header order. Unlike the other views, a
            // header whose surfaces were all filtered out still gets a node, with an empty Items
            // list and NoWarning.
            foreach (var item in group.Headers)
            {
                // A surface is kept when its ElementId equals any SurfaceId stored in the header,
                // and the id sequence is rebuilt for each surface checked. A surface listed under
                // several headers appears under each of them. Example: header ids 4 and 9 with
                // filtered surfaces 4, 7 and 9 give the node surfaces 4 and 9.
                var surfacesOfHeader = list.Where(s => item.Surfaces.Select(z => z.SurfaceId).Contains(s.Id.ElementId)).ToList();
                // Warnings are taken only from the surfaces that survived both the filter and the
                // header match, so filtered-out surfaces never raise a header's level.
                var warnings = surfacesOfHeader.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var warningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
                returnList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int)BuiltInCategoryEnum.OST_Facades,
                    CategoryName = nameof(BuiltInCategoryEnum.OST_Facades),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = item.Name,
                        WarningLevel = warningLevel,
                        WarningText = warningLevel == WarningLevelEnum.GreenWarning ? Properties.Resources.ChildrenItemsWithInformation : warningLevel == WarningLevelEnum.NoWarning ? string.Empty : Properties.Resources.ChildrenItemsWithWarnings,
                        IsMainNode = true
                    },
                    Items = surfacesOfHeader
                });
            }
            // The result follows the header order and is empty when the cached group has no
            // headers.
            return returnList;
        }
    }
}
