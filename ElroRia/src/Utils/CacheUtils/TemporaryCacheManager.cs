/*
 * Keeps one temporary cache file per document and energy model, holding snapshots of surface and
 * space results. The converters flatten live model objects into entries keyed by element id. The
 * update methods read the cached list, replace the matching entry at its position and write the
 * whole list back, so an entry must already exist before it can be updated.
 */
namespace ElroRia.Utils.CacheUtils
{
    using System.Collections.Generic;
    using System.Linq;
    using ElroRia.Model;
    using DorneVex.Base;
    using DorneVex;

    public class TemporaryCacheManager : CacheBase<TemporaryCacheManager, FPTemporaryCacheModel>
    {
        /// <summary>
        /// The path combines the document title and energy model id, so a new model id points to a
        /// new file and leaves the older one for CleanUpCache.
        /// </summary>
        public override string CacheFileName => $"{AppInit.Instance.CachePath}\\{StaticInit.DocumentTitle}-{StaticInit.EnergyModelID}.bin";

        /// <summary>
        /// Copies the surface's identity and computed results; the element id is the key the update
        /// methods match on.
        /// </summary>
        public FPSurfaceCacheModel SurfaceToCacheModel(FPWallSurfaceModel surface)
        {
            return new FPSurfaceCacheModel
            {
                SurfaceId = surface.Id.ElementId,
                SurfaceFriendlyName = surface.FriendlyName,
                FacadeNumber = surface.FacadeNumber,
                FacadeFriendlyName = surface.FacadeFriendlyName,
                VerticalSkyAngle = surface.VerticalSkyAngle,
                PercentageGlazing = surface.PercentageGlazing,
                Performance = surface.Performance,
                ShadingPercentage = surface.ShadingPercentage,
                HeatGain = surface.HeatGain,
                SolarLoad = surface.SolarLoad,
                Daylighting = surface.Daylighting
            };
        }

        /// <summary>
        /// A space entry keeps only its id and name, with no results.
        /// </summary>
        public FPSpaceCacheModel SpaceToCacheModel(FPAnalyticalSpaceModel space)
        {
            return new FPSpaceCacheModel
            {
                SpaceId = space.Id.ElementId,
                SpaceFriendlyName = space.FriendlyName,
            };
        }

        /// <summary>
        /// Returns true when the cache folder is missing. Otherwise it deletes .bin files whose
        /// name is the document title, a dash and an energy model id, except the permanent cache
        /// file and any path containing the current energy model id, which spares this manager's
        /// own file.
        /// </summary>
        public bool CleanUpCache()
        {
            if (!System.IO.Directory.Exists(AppInit.Instance.CachePath))
            {
                return true;
            }

            var removableFiles = System.IO.Directory.GetFiles(AppInit.Instance.CachePath).Where(i => System.IO.Path.GetExtension(i) == ".bin")
                .ToList().Where(i => System.IO.Path.GetFileNameWithoutExtension(i) == $"{StaticInit.DocumentTitle}-{i.GetEnergyModelFromFileName()}" && i != PermamentCacheManager.Instance.CacheFileName)
                .Where(i => !i.Contains(StaticInit.EnergyModelID.ToString())).ToList();

            try
            {
                foreach (var item in removableFiles)
                {
                    System.IO.File.Delete(item);
                }
            }
            catch (System.Exception)
            {
                // A failed delete stops the loop, so later files stay in place, and the method
                // reports false.
                return false;
            }

            // True only if at least one file was deleted.
            return removableFiles.Any();
        }

        /// <summary>
        /// Returns false when nothing is cached or no entry has this surface's id; otherwise
        /// returns the result of writing the updated list.
        /// </summary>
        public bool UpdateSurface(FPWallSurfaceModel surface)
        {
            var sv = this.GetCachedModel<List<FPSurfaceCacheModel>>();
            if (sv == null || !sv.Any())
            {
                return false;
            }

            var cv = sv.FirstOrDefault(i => i.SurfaceId == surface.Id.ElementId);


            if (cv == null)
            {
                return false;
            }

            var i = sv.IndexOf(cv);
            if (i == -1)
            {
                return false;
            }

            sv[i] = this.SurfaceToCacheModel(surface);
            
                return SetCacheModel(sv);

        }

        /// <summary>
        /// An empty surface list writes the cache back unchanged.
        /// </summary>
        public bool UpdateSurfaces(List<FPWallSurfaceModel> surfaces)
        {
            var sv = this.GetCachedModel<List<FPSurfaceCacheModel>>();
            if (sv == null)
            {
                return false;
            }

            foreach (var surface in surfaces)
            {
                var cv = sv.FirstOrDefault(i => i.SurfaceId == surface.Id.ElementId);
                if (cv == null)
                {
                    // One unknown surface ends the call before anything is written, so none of the
                    // batch is saved.
                    return false;
                }

              
                var i = sv.IndexOf(cv);
                if (i == -1)
                {
                    return false;
                }

                sv[i] = this.SurfaceToCacheModel(surface);
            }

            return SetCacheModel(sv);
        }

        /// <summary>
        /// Uses the same lookup and replace as UpdateSurface, but on the cached space list.
        /// </summary>
        public bool UpdateSpace(FPAnalyticalSpaceModel space)
        {
            var sv = this.GetCachedModel<List<FPSpaceCacheModel>>();
            if (sv == null || !sv.Any())
            {
                return false;
            }

            var cv = sv.FirstOrDefault(i => i.SpaceId == space.Id.ElementId);


            if (cv == null)
            {
                return false;
            }

            var i = sv.IndexOf(cv);
            if (i == -1)
            {
                return false;
            }

            sv[i] = this.SpaceToCacheModel(space);

            return SetCacheModel(sv);
        }

        
    }
}
