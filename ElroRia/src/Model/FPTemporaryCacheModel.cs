/*
 * Holds cached space and surface entries, stored together with an energy model id and a document
 * title.
 */
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPTemporaryCacheModel
    {
        public int EnergyModelId { get; set; }
        public string DocumentTitle { get; set; }

        public List<FPSpaceCacheModel> Spaces { get; set; }
        public List<FPSurfaceCacheModel> Surfaces { get; set; }
    }
}
