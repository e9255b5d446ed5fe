/*
 * The cached export of one building: project and energy-model info, levels, spaces, building
 * elements, analytical surfaces and openings. BuildingWriter stores it in BuildingCacheManager and
 * BuildingReader turns it back into the FPBuildingModel.
 */
using System.Collections.Generic;
using ElroRia.Utils.Enums;

namespace ElroRia.Model.DX
{
    public class ModelDX
    {
        public DataSourceEnum DataSource { get; set; }
        public DXProject Project { get; set; }
        public DXEnergyModelInfo EnergyModelInfo { get; set; }
        public List<DXLevel> Levels { get; set; } = new List<DXLevel>();
        public List<DXSpace> AnalyticalSpaces { get; set; } = new List<DXSpace>();
        public List<DXBuildingElement> BuildingElements { get; set; } = new List<DXBuildingElement>();
        public List<DXAnalyticalSurface> AnalyticalSurfaces { get; set; } = new List<DXAnalyticalSurface>();
        public List<DXAnalyticalOpening> AnalyticalOpenings { get; set; } = new List<DXAnalyticalOpening>();
    }
}
