/*
 * Moves warnings from building elements onto the analytical model. Wall, floor and roof surfaces
 * take their host elements' warnings, spaces collect the warnings of their surfaces, and openings
 * copy their host's warnings. Spaces read what the surface method assigns, so that method has to
 * run first.
 */
namespace ElroRia.Utils.BuildingTests;

using System.Collections.Generic;
using System.Linq;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;

[WarningCategory(Index = 3, WarningCategory = WarningCategoryEnum.AnalyticalElements)]
public class AnalyticalElementsTests : TestBase
{
    [WarningSubCategory]
    public void DoAnalyticalSurfacesTest()
    {
        var analyticalSurfaces = StaticBuildingData.Building.AnalyticalSurfaces;

        foreach (var surface in analyticalSurfaces.OfType<FPWallSurfaceModel>())
        {
            var hostObjecEleWarningList = surface.Walls.Select(i => i.Element).Where(i => i.Warnings != null);
            var surfaceEleWarningList = surface.SurfaceElements?.Where(i => i.Warnings != null) ?? new List<FPBuildingElementModel>();


            // Joins wall and surface-element warnings; Union drops items that are already present
            // by equality.
            var elementWarningItems = hostObjecEleWarningList.SelectMany(i => i.Warnings).Union(surfaceEleWarningList.SelectMany(i => i.Warnings)).ToList();

            // Merges warnings that share a WarningId. For id 5 with levels 1 and 3, one item at
            // level 3 results, with its header and description taken from the first item.
            surface.Warnings = elementWarningItems.GroupBy(i => i.WarningId).Select(i => new WarningItemObjectBase { WarningId = i.Key, WarningLevel = i.Max(s => s.WarningLevel), WarningHeader = i.First().WarningHeader, WarningDescription = i.First().WarningDescription }).ToList();
        }

        foreach (var surface in analyticalSurfaces.OfType<FPFloorSurfaceModel>())
        {
            var surfaceEleWarningList = surface.Floor?.Warnings ?? [];

            // The floor's warnings replace the surface's list only when there are some; otherwise
            // the surface keeps its current list, unlike walls, which are always overwritten.
            if (surfaceEleWarningList.Count != 0)
            {
                surface.Warnings = surfaceEleWarningList.GroupBy(i => i.WarningId).Select(i => new WarningItemObjectBase { WarningId = i.Key, WarningLevel = i.Max(s => s.WarningLevel), WarningHeader = i.First().WarningHeader, WarningDescription = i.First().WarningDescription }).ToList();
            }
        }

        foreach (var surface in analyticalSurfaces.OfType<FPRoofSurfaceModel>())
        {
            var surfaceEleWarningList = surface.Roof?.Warnings ?? [];

            if (surfaceEleWarningList.Count != 0)
            {
                surface.Warnings = surfaceEleWarningList.GroupBy(i => i.WarningId).Select(i => new WarningItemObjectBase { WarningId = i.Key, WarningLevel = i.Max(s => s.WarningLevel), WarningHeader = i.First().WarningHeader, WarningDescription = i.First().WarningDescription }).ToList();
            }
        }
    }


    [WarningSubCategory]
    public void DoAnalyticalSpacesTest()
    {
        var analyticalSpaces = StaticBuildingData.Building.AnalyticalSpaces;


        foreach (var space in analyticalSpaces)
        {
            // Appends without merging, so a warning found on several of the space's surfaces
            // appears once per surface.
            var spaceWarnings = space.AnalyticalSurfaces.SelectMany(i => i.Warnings);
            space.Warnings.AddRange(spaceWarnings);
        }
    }

    [WarningSubCategory]
    public void DoAnalyticalOpeningsTest()
    {
        var analyticalOpenings = StaticBuildingData.Building.AnalyticalOpenings;


        foreach (var opening in analyticalOpenings)
        {
            // An opening with no host element gets nothing added.
            var hostElementWarningList = opening.HostElement?.Warnings ?? [];
            opening.Warnings.AddRange(hostElementWarningList);
        }
    }
}
