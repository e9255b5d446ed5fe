/*
 * Prepares shading calculation input for the bitmap calculator base. It groups the base's
 * analytical surfaces by facade number and pairs every facade with the full list of sun directions
 * from the building's solar dates. FolderPath points to a Shading folder under the cache path.
 */
using DorneVex;
using DorneVex.Enums;
using DorneVex.Extensions;
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using DorneVex.Utils.Command;
using ElroRia.Utils.Enums;
using System.Linq;
using System.Linq.Expressions;

namespace ElroRia.ViewModel;

    public class ShadingCalculatorVM : BitmapCalculatorBaseVM
    {
        private readonly List<BitmapSurfaceMapObject>    _mappedSurfaces;

        public override string FolderPath      => AppInit.Instance.CachePath + @"\Shading";

        public List<Orientation> Orientations  { get; set; }

        public int                       SelectedMonthFrom { get; set; }
        public int                       SelectedMonthTo   { get; set; }

        public List<SunPointObject> SolarDates { get; }
        /// <summary>
        /// There is one item per solar date for each distinct facade, so 12 dates over 4 facades
        /// give 48 items.
        /// </summary>
        public int ItemsCount { get => SolarDates.Count * _mappedSurfaces.DistinctByItem(i => i.FacadeNumber).Count(); }
    /// <summary>
    /// constructor
    /// </summary>
    public ShadingCalculatorVM(List<BitmapSurfaceMapObject> mappedSurfaces) : base(mappedSurfaces)
    {
        SolarDates    = StaticBuildingData.Building.BuildingManager.SolarDates;
        _mappedSurfaces = mappedSurfaces;
    }

    protected override List<BitmapCalculatorItemObject> GetSunPositions()
    {
        // Without solar dates no facade has work, so an empty list is returned instead of groups
        // with no directions.
        if (SolarDates == null || SolarDates.Count == 0)
        {
            return [];
        }

        return AnalyticalSurfaces.GroupBy(i => i.FacadeNumber).Select(facade =>
            new BitmapCalculatorItemObject
            {
                AnalyticalSurfaces = facade.ToList(),
                SunDirections      = SolarDates.Select(i => i.SunPosition).ToList(),
            }).ToList();
    }
}
