/*
 * Turns model elements into the node lists the building tree shows, with one builder for each view
 * type. GetElements is the single entry point: it picks elements, analytical surfaces or
 * analytical spaces by view type and keeps only the items of the matching model type. Grouping of
 * analytical surfaces is delegated to a TreeViewGroupsAndFilterGenerator, which is created lazily
 * and kept on the shared instance. Every group node gets a header with the highest warning level
 * found among its children, and that level also picks the header text: empty for no warning, the
 * information text for green, and the warnings text for anything else.
 */
using System.Collections.Generic;
using System.Linq;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;

namespace ElroRia.Utils;

public class TreeViewListGenerator
{
    /// <summary>
    /// Created on the first surfaces request and then reused by later calls on the same instance,
    /// so any state the grouping generator keeps carries over between calls.
    /// </summary>
    private TreeViewGroupsAndFilterGenerator _groupsAndFilter;

    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read.
    /// </summary>
    private static TreeViewListGenerator _instance;

    /// <summary>
    ///     A singleton instance of the TreeViewListGenerator class.
    /// </summary>
    /// <remarks>
    ///     The instance is lazily initialized and reused on subsequent calls.
    /// </remarks>
    public static TreeViewListGenerator Instance => _instance ??= new TreeViewListGenerator();

    /// <summary>
    /// Dispatches on viewType, and OfType drops every item that is not the model type for that
    /// view. An unknown view type gives an empty list. groupAndfilters is passed on only for the
    /// analytical surfaces view.
    /// </summary>
    public List<SurfaceTreeItemsObject> GetElements(List<FPMeshElementModel> items, ViewTypeEnum viewType,
        FPBuildingTreeGroupsAndFiltersModel groupAndfilters = null)
    {
        switch (viewType)
        {
            case ViewTypeEnum.ViewBuildingElements:
                return GetBuildingElementsList(items.OfType<FPBuildingElementModel>().ToList());
            case ViewTypeEnum.ViewAnalyticalSurfaces:
                return CreateAnalyticalSurfacesList(items.OfType<FPAnalyticalSurfaceModel>().ToList(),
                    groupAndfilters);
            case ViewTypeEnum.ViewAnalyticalSpaces:
                return CreateAnalyticalSpacesList(items.OfType<FPAnalyticalSpaceModel>().ToList());
            default:
                return new List<SurfaceTreeItemsObject>();
        }
    }

    /// <summary>
    /// Builds one node per analytical space, with the space itself as the first child and a
    /// surfaces node as the second. Spaces whose AnalyticalSurfaces is null or empty are skipped,
    /// and only FPWallSurfaceModel surfaces are shown.
    /// </summary>
    private List<SurfaceTreeItemsObject> CreateAnalyticalSpacesList(List<FPAnalyticalSpaceModel> analyticalSpaces)
    {
        var list = new List<SurfaceTreeItemsObject>();
        foreach (var analyticalSpace in analyticalSpaces.Where(i =>
                     i.AnalyticalSurfaces != null && i.AnalyticalSurfaces.Any()))
        {
            // OfType keeps only the wall surfaces from the flat list and drops the host-wall and
            // element nodes, so this gives back the input surfaces in their original order.
            var surfaces = CreateSurfacesInSpace(
                analyticalSpace.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList()).OfType<FPWallSurfaceModel>().ToList();
            // The surfaces header level comes only from the wall surfaces' own warnings, not from
            // their host walls or surface elements. For example, one surface with a green warning
            // and one with a higher level gives the higher level.
            var warnings = surfaces.SelectMany(i => i.Warnings).ToList();
            var maxWarningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;

            var items = new List<object> {analyticalSpace};
            items.Add(new SurfaceTreeItemsObject
            {
                CategoryId = (int) BuiltInCategoryEnum.OST_AnalyticSurfaces,
                CategoryName = BuiltInCategoryEnum.OST_AnalyticSurfaces.ToString(),
                Header = new VisualElementTreeHeaderObject
                {
                    IsElementVisible = true,
                    HeaderText = Resources.AnalyticalSurfaces,
                    WarningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning,
                    WarningText = maxWarningLevel switch
                    {
                        WarningLevelEnum.NoWarning => string.Empty,
                        WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                        _ => Resources.ChildrenItemsWithWarnings
                    },
                    IsMainNode = true
                },
                Items = CreateSurfacesInSpace(analyticalSpace.AnalyticalSurfaces
                    .OfType<FPWallSurfaceModel>().ToList())
            });
            // Only entries of items that are FPMeshElementModel count here. The surfaces node
            // added above is a SurfaceTreeItemsObject, so its header level is taken in separately
            // below.
            var elements = items.OfType<FPMeshElementModel>().ToList();
            var warning = elements.SelectMany(i => i.Warnings).ToList();
            var maxWarningLevelWall = warning.Any() ? warning.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
            if (maxWarningLevel > maxWarningLevelWall)
                maxWarningLevelWall = maxWarningLevel;

            list.Add(new SurfaceTreeItemsObject
            {
                CategoryId = (int) BuiltInCategoryEnum.OST_AnalyticSpaces, CategoryName = BuiltInCategoryEnum.OST_AnalyticSpaces.ToString(),
                Header = new VisualElementTreeHeaderObject
                {
                    IsElementVisible = true,
                    HeaderText = analyticalSpace.FriendlyName,
                    WarningLevel = maxWarningLevelWall,
                    WarningText = maxWarningLevelWall switch
                    {
                        WarningLevelEnum.NoWarning => string.Empty,
                        WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                        _ => Resources.ChildrenItemsWithWarnings
                    },
                    IsMainNode = true
                },
                Items = items
            });
        }

        return list;
    }

    /// <summary>
    /// Returns a flat list rather than a nested one. Each wall surface is followed by an optional
    /// host-walls node and an optional elements node. For example, surface s1 with Walls and
    /// SurfaceElements and surface s2 with neither give [s1, walls node, elements node, s2]. An
    /// empty input gives an empty list.
    /// </summary>
    private List<object> CreateSurfacesInSpace(List<FPWallSurfaceModel> items)
    {
        var elementsList = new List<object>();
        foreach (var fpWallSurfaceModel in items)
        {
            elementsList.Add(fpWallSurfaceModel);

            // A null Walls skips the host-walls node. An empty non-null collection still adds the
            // node, with no children and no warning.
            if (fpWallSurfaceModel.Walls != null)
            {
                // Each entry of Walls is replaced by its Element, and those elements become the
                // node's children.
                var hostWalls = fpWallSurfaceModel.Walls.Select(w => w.Element).ToList();
                // Elements with null Warnings are skipped so that SelectMany has a sequence to
                // flatten.
                var warnings = hostWalls.Where(i => i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var maxWarningLevel = warnings.Any() ? warnings.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
                elementsList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int) BuiltInCategoryEnum.OST_Walls,
                    CategoryName = BuiltInCategoryEnum.OST_Walls.ToString(),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Resources.HostWalls,
                        WarningLevel = maxWarningLevel,
                        WarningText = maxWarningLevel switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                            _ => Resources.ChildrenItemsWithWarnings
                        },
                        IsMainNode = true
                    },
                    Items = hostWalls
                });
            }

            if (fpWallSurfaceModel.SurfaceElements != null)
            {
                var surfaceElementsWarning = fpWallSurfaceModel.SurfaceElements.Where(i=> i.Warnings != null).SelectMany(i => i.Warnings).ToList();
                var maxWarningLevel = surfaceElementsWarning.Any()
                    ? surfaceElementsWarning.Max(i => i.WarningLevel)
                    : WarningLevelEnum.NoWarning;
                // The elements node uses the OST_WindowsGlassCut category id and name, but its
                // children are all the surface's SurfaceElements as given.
                elementsList.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int) BuiltInCategoryEnum.OST_WindowsGlassCut,
                    CategoryName = BuiltInCategoryEnum.OST_WindowsGlassCut.ToString(),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Resources.Elements,
                        WarningLevel = maxWarningLevel,
                        WarningText = maxWarningLevel switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                            _ => Resources.ChildrenItemsWithWarnings
                        },
                        IsMainNode = true
                    },
                    Items = fpWallSurfaceModel.SurfaceElements
                });
            }
        }

        return elementsList;
    }

    /// <summary>
    /// The facade grouping and every fallback receive all items, including non-wall surfaces. The
    /// other groupings receive only the FPWallSurfaceModel subset.
    /// </summary>
    private List<SurfaceTreeItemsObject> CreateAnalyticalSurfacesList(List<FPAnalyticalSurfaceModel> items,
        FPBuildingTreeGroupsAndFiltersModel filter)
    {
        var surfaces = items.OfType<FPWallSurfaceModel>().ToList();
        _groupsAndFilter ??= new TreeViewGroupsAndFilterGenerator();

        // With no filter or no selected group, facade grouping runs with a null filter rather than
        // with the filter object.
        if (filter == null || filter.SelectedSurfaceGroup == null)
        {
            return _groupsAndFilter.CreateFacadesElements(items, null);
        }

        switch (filter.SelectedSurfaceGroup.Group)
        {
            case SurfacesTreeGroupEnum.Facade:
                return _groupsAndFilter.CreateFacadesElements(items, filter);
            case SurfacesTreeGroupEnum.Orientation:
                return _groupsAndFilter.CreateOrientationElements(surfaces, filter);
            case SurfacesTreeGroupEnum.Level:
                return _groupsAndFilter.CreateLevelElements(surfaces, filter);
            case SurfacesTreeGroupEnum.Space:
                return _groupsAndFilter.CreateSpaceElements(surfaces, filter);
            case SurfacesTreeGroupEnum.PercentageGlazing:
                return _groupsAndFilter.CreatePercentageGlazingElements(surfaces, filter);
            case SurfacesTreeGroupEnum.HeatgainGroup:
                return _groupsAndFilter.CreateHeatgainElements(surfaces, filter);
            case SurfacesTreeGroupEnum.Daylighting:
                return _groupsAndFilter.CreateDaylightElements(surfaces, filter);
            case SurfacesTreeGroupEnum.Custom:
                // A null result from custom grouping falls back to facade grouping with the same
                // filter.
                return _groupsAndFilter.CreateCustomElements(surfaces, filter)
                       ?? _groupsAndFilter.CreateFacadesElements(items, filter);
        }

        // Reached for any group value that no case matches; it uses the same facade grouping as
        // the default.
        return _groupsAndFilter.CreateFacadesElements(items, filter);
    }

    /// <summary>
    /// Groups the result of Extensions.GetAllElements by CategoryId into one node per category.
    /// Within a category, elements are de-duplicated by Id.UniqueId, and the first element of each
    /// UniqueId stands for it. Walls get an extra level split by Function.
    /// </summary>
    private List<SurfaceTreeItemsObject> GetBuildingElementsList(List<FPBuildingElementModel> buildingElements)
    {
        var categoryGroups = Extensions.GetAllElements(buildingElements).GroupBy(i => i.CategoryId);
        var list = new List<SurfaceTreeItemsObject>();
        foreach (var group in categoryGroups)
        {
            if (group.Any() == false)
            {
                continue;
            }

            // De-duplicates by UniqueId. For example, two entries with the same UniqueId become
            // one group, and the later code uses only its first entry.
            var elementsFinal = group.GroupBy(i => i.Id.UniqueId);
            var categoryId = group.Key;
            // The walls split reads Function from the first entry of each UniqueId group. A wall
            // whose Function is not Interior, Exterior or Other appears in no sub-node.
            if (group.First().CategoryId == (int) BuiltInCategoryEnum.OST_Walls)
            {
                var elementsFinalArray = elementsFinal.ToArray();
                var interiorWallsElements = elementsFinalArray.Where(i => i.First().Function ==
                                                     DXElementFunctionEnum.Interior).Select(i => i.First());
                var interiorWallsElementsArray = interiorWallsElements.ToArray();
                var interiorWarnings = interiorWallsElementsArray.Where(i => i.Warnings != null)
                    .SelectMany(i => i.Warnings);
                var exteriorWallsElements = elementsFinalArray.Where(i => i.First().Function ==
                                                     DXElementFunctionEnum.Exterior).Select(i => i.First());
                var exteriorWallsElementsArray = exteriorWallsElements.ToArray(); 
                var exteriorWarnings = exteriorWallsElementsArray.Where(i => i.Warnings != null)
                    .SelectMany(i => i.Warnings);
                var otherWallsElements = elementsFinalArray.Where(i => i.First().Function ==
                                                     DXElementFunctionEnum.Other).Select(i => i.First());
                var otherWarnings = otherWallsElements.Where(i => i.Warnings != null)
                    .SelectMany(i => i.Warnings);
                var innerItems = new List<SurfaceTreeItemsObject>();
                // Materialises the lazy query once, so that Any and Max do not each run the Where
                // and SelectMany again.
                var interiorWarningsArray = interiorWarnings as WarningItemObjectBase[] ?? interiorWarnings.ToArray();
                var interiorMaxWarningLevel = interiorWarningsArray.Any()
                    ? interiorWarningsArray.Max(i => i.WarningLevel)
                    : WarningLevelEnum.NoWarning;
                // The interior and exterior nodes are always added, even when they have no walls,
                // in which case they carry NoWarning and empty text.
                innerItems.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int) BuiltInCategoryEnum.OST_Walls,
                    CategoryName = BuiltInCategoryEnum.OST_Walls.ToString(),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Resources.InteriorWalls,
                        WarningLevel = interiorMaxWarningLevel,
                        WarningText = interiorMaxWarningLevel switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                            _ => Resources.ChildrenItemsWithWarnings
                        },
                        IsMainNode = true
                    },
                    Items = interiorWallsElementsArray
                });
                var exteriorWarningsArray = exteriorWarnings as WarningItemObjectBase[] ?? exteriorWarnings.ToArray();
                var exteriorMaxWarningLevel = exteriorWarningsArray.Any()
                    ? exteriorWarningsArray.Max(i => i.WarningLevel)
                    : WarningLevelEnum.NoWarning;
                innerItems.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int) BuiltInCategoryEnum.OST_Walls,
                    CategoryName = BuiltInCategoryEnum.OST_Walls.ToString(),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = Resources.ExteriorWalls,
                        WarningLevel = exteriorMaxWarningLevel,
                        WarningText = exteriorMaxWarningLevel switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                            _ => Resources.ChildrenItemsWithWarnings
                        },
                        IsMainNode = true
                    },
                    Items = exteriorWallsElementsArray
                });

                var subWarningLevel = WarningLevelEnum.NoWarning;
                // Unlike interior and exterior, the other-walls node is added only when at least
                // one wall has Function Other.
                if (elementsFinalArray.Any(i => i.First().Function == DXElementFunctionEnum.Other))
                {
                    var otherWarningsArray = otherWarnings as WarningItemObjectBase[] ?? otherWarnings.ToArray();
                    var maxOtherWarningLevel = otherWarningsArray.Any()
                        ? otherWarningsArray.Max(i => i.WarningLevel)
                        : WarningLevelEnum.NoWarning;
                    innerItems.Add(new SurfaceTreeItemsObject
                    {
                        CategoryId = (int) BuiltInCategoryEnum.OST_Walls,
                        CategoryName = BuiltInCategoryEnum.OST_Walls.ToString(),
                        Header = new VisualElementTreeHeaderObject
                        {
                            IsElementVisible = true,
                            HeaderText = Resources.OtherWalls,
                            WarningLevel = maxOtherWarningLevel,
                            WarningText = maxOtherWarningLevel switch
                            {
                                WarningLevelEnum.NoWarning => string.Empty,
                                WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                                _ => Resources.ChildrenItemsWithWarnings
                            },
                            IsMainNode = true
                        },
                        Items = elementsFinalArray.Where(i => i.First().Function == DXElementFunctionEnum.Other).Select(i => i.First())
                    });
                }

                // innerItems always holds at least the interior and exterior nodes here, so the
                // level is the highest of the sub-node header levels. For example, interior green
                // and exterior none gives green. The cast assumes each header is a
                // VisualElementTreeHeaderObject, which holds for the nodes built above.
                subWarningLevel = innerItems.Any() 
                    ? innerItems.Max(i => ((VisualElementTreeHeaderObject) i.Header).WarningLevel)
                    : WarningLevelEnum.NoWarning;
                list.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = (int) BuiltInCategoryEnum.OST_Walls, CategoryName = BuiltInCategoryEnum.OST_Walls.ToString(),
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = ((BuiltInCategoryEnum) categoryId).ToFriendlyName(),
                        WarningLevel = subWarningLevel,
                        WarningText = subWarningLevel switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                            _ => Resources.ChildrenItemsWithWarnings
                        },
                        IsMainNode = true
                    },
                    Items = innerItems
                });
            }
            else
            {
                // The children are de-duplicated, but warnings come from every entry in the group,
                // duplicates included. Repeated warnings cannot raise a maximum, so the level
                // matches what the unique elements alone would give.
                var firstElements = elementsFinal.Select(i => i.First());
                var warnings = group.Where(i => i.Warnings != null).SelectMany(i => i.Warnings);
                var warningsArray = warnings as WarningItemObjectBase[] ?? warnings.ToArray();
                var maxWarningLevel = warningsArray.Any() ? warningsArray.Max(i => i.WarningLevel) : WarningLevelEnum.NoWarning;
                list.Add(new SurfaceTreeItemsObject
                {
                    CategoryId = group.First().CategoryId,
                    CategoryName = group.First().CategoryName,
                    Header = new VisualElementTreeHeaderObject
                    {
                        IsElementVisible = true,
                        HeaderText = ((BuiltInCategoryEnum) categoryId).ToFriendlyName(),
                        WarningLevel = maxWarningLevel,
                        WarningText = maxWarningLevel switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Resources.ChildrenItemsWithInformation,
                            _ => Resources.ChildrenItemsWithWarnings
                        },
                        IsMainNode = true
                    },
                    Items = firstElements
                });
            }
        }

        return list;
    }
}
