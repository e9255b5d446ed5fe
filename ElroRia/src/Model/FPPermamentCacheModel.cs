/*
 * Groups the code targets, performance summary, site settings and custom groups, with no geometry
 * and no project reference.
 */
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPPermamentCacheModel
    {
        public FPCodeModel Code { get; set; }
        public FPPerformanceManagerModel PerformanceManager { get; set; }
        public FPBuildingManagerModel BuildingManager { get; set; }
        public List<FPCustomGroupModel> CustomGroups { get; set; }
    }
}
