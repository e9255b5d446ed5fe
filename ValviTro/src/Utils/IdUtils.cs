/*
 * Finds the largest element id used in the current building model and builds new ids above it.
 * MaxId takes the maximum over five collections: elements, analytical surfaces, spaces, openings
 * and levels.
 */
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Objects;
using ElroRia.Utils.BuildingAnalyze;
using System.Collections.Generic;
using System.Linq;

namespace ValviTro.Utils
{
    public class IdUtils
    {
        public static int MaxId()
        {
            var surfaces = StaticBuildingData.Building.BuildingElements.GetAllElements().Where(i => i.Id != null);
            // Entries with a null Id are skipped, and an empty collection counts as 0 so that Max
            // does not throw.
            var surfacesMax = surfaces.Any() ? surfaces.Max(i => i.Id.ElementId) : 0;

            var aSurfaces = StaticBuildingData.Building.AnalyticalSurfaces.Where(i => i.Id != null);
            var aSurfacesMax = aSurfaces.Any() ? aSurfaces.Max(i => i.Id.ElementId) : 0;

            var aSpaces = StaticBuildingData.Building.AnalyticalSpaces.Where(i => i.Id != null);
            var aSpacesMax = aSpaces.Any() ? aSpaces.Max(i => i.Id.ElementId) : 0;

            var aOpenings = StaticBuildingData.Building.AnalyticalOpenings.Where(i => i.Id != null);
            var aOpeningsMax = aOpenings.Any() ? aOpenings.Max(i => i.Id.ElementId) : 0;

            var levels = StaticBuildingData.Building.Levels.Where(i => i.Id != null);
            var levelMax = levels.Any() ? levels.Max(i => i.Id.ElementId) : 0;

            List<int> IDsRange = new List<int>()
            {
                surfacesMax,
                aSurfacesMax,
                aSpacesMax,
                aOpeningsMax,
                levelMax,
            };

            if (!IDsRange.Any())
                return 0;

            // Five values are always in the list, so the result is the highest id among them, or 0
            // for an empty building.
            return IDsRange.Max();

        }

        /// <summary>
        /// Builds an id in document 1 offset from the given id; with MaxId returning 42 and the
        /// default increase, the result has ElementId 43.
        /// </summary>
        public static Id GenerateNext(int elementId, int increase = 1) {
            return new Id() { DocumentId = 1, ElementId = elementId + increase }; 
        }
    }

}
