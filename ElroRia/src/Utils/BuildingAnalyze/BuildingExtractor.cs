/*
 * Holds the shared parts of building extraction, while subclasses supply the asynchronous
 * extraction itself. The constructor reads the bounding-box tolerance from the application
 * settings cache. FindFacades takes wall surfaces that share an orientation number and grows
 * groups of surfaces whose bounds intersect. It then numbers these groups as facades in order of
 * their lowest element ID.
 */
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.Objects;
using NLog;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElroRia.Utils.BuildingAnalyze {
    [DorneVex.Utils.Attributes.Logger]
    public abstract class BuildingExtractor {
        protected readonly Logger _log;
        protected int _surfaceCounter = 0;
        /// <summary>
        /// Defaults to 2, and the constructor replaces it only with a positive cached value.
        /// </summary>
        protected readonly float _tolerance = 2;

        public BuildingExtractor() {

            _log = NLog.LogManager.GetCurrentClassLogger();

            var cache = DorneVex.Base.CacheBase<DorneVex.Utils.CacheUtils.ApplicationSettingsCacheManager, DorneVex.Model.CacheModels.ApplicationSettingsCacheModel>.Instance.GetCache();
            if (cache != null && cache.BoundingBoxesTolerance > 0) { _tolerance = cache.BoundingBoxesTolerance; }
        }

        public abstract void ExtractBuildingAsync(Action<bool> callback);
        /// <summary>
        /// Each name uses only the wall's own ID and orientation, for example "&lt;Surface text&gt;
        /// 1234 [&lt;short orientation&gt;]".
        /// </summary>
        protected void GetWallSurfacesName(List<FPWallSurfaceModel> wallSurfaces) {
            #region Surface
            foreach (var wall in wallSurfaces.OrderBy(i => i.Space.Id.ElementId).ThenBy(i => i.Orientation.Number)) {
                wall.FriendlyName = $"{Resources.Surface} {wall.Id.ElementId} [{wall.Orientation.ShortString}]";
            }
            #endregion Surface
        }

        protected void FindFacades(List<ElementBoundsObject> wallSurfacesBounds) {
            // Sorting by ID before grouping keeps each orientation group in ascending ID order, so
            // the seed of every facade is the lowest remaining ID.
            var groups = wallSurfacesBounds.Where(i => i.Element is FPWallSurfaceModel).OrderBy(i => i.Element.Id.ElementId).ToList().GroupBy(i => i.Element.Orientation.Number).ToList();
            List<List<FPWallSurfaceModel>> pairsCollection = new List<List<FPWallSurfaceModel>>();

            foreach (var group in groups) {
                var elements = group.ToList();
                // Starts a facade at a seed and keeps adding any remaining surface that intersects
                // it, so chains of touching surfaces join one facade.
                while (elements.Any()) {
                    var surfaceOne = elements.First();
                    List<FPWallSurfaceModel> pairs = new List<FPWallSurfaceModel>() { surfaceOne.Element as FPWallSurfaceModel };
                    elements.Remove(surfaceOne);
                    while (FindPair(pairs, elements, out ElementBoundsObject pair)) {
                        // Removal matches by ElementId, so the matched entry leaves the pool and
                        // cannot be added twice.
                        elements.Remove(elements.First(i => i.Element.Id.ElementId == pair.Element.Id.ElementId));
                        pairs.Add(pair.Element as FPWallSurfaceModel);
                    }
                    pairsCollection.Add(pairs);
                }
            }

            // For example, north walls 10 and 12 touch, 15 stands alone and east wall 11 stands
            // alone. The groups [10,12], [11] and [15] then become facades 1, 2 and 3.
            var ordedFacades = pairsCollection.OrderBy(i => i.Min(s => s.Id.ElementId)).ToList();

            for (int i = 0; i < ordedFacades.Count; i++) {
                ordedFacades[i].ForEach(f => {
                    f.FacadeNumber = i + 1;
                    f.FacadeFriendlyName = $"{Resources.Facade}{f.FacadeNumber}[{f.Orientation.ShortString}]";
                });
            }
        }
        private bool FindPair(List<FPWallSurfaceModel> surface, List<ElementBoundsObject> surfaces, out ElementBoundsObject pairSurface) {
            // Tests each candidate's bounds against GetBounds(3) of the current list. Only an
            // Intersects result counts, so candidates that are disjoint, or that fully contain
            // those bounds, are not paired.
            pairSurface = surfaces.FirstOrDefault(i => i.Bounds.Contains(surface.GetBounds(3)) == ContainmentType.Intersects);
            return pairSurface != null;
        }
    }
}
