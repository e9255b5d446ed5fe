/*
 * Computes the dashboard figures for the wall surfaces currently in scope and publishes each one
 * through a change-notifying property. Both the building-calculated and the selection-changed
 * events inherited from the base class end in UpdateDashboard. That method picks the surfaces,
 * fills the area-weighted figures, derives the three areas from the total and the glazed
 * percentage, and then raises DashboardUpdated. CalculateMinimumFacadePerformance always works on
 * the whole building, whatever is selected.
 */
using DorneVex.Extensions;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia.ViewModel
{
    public class DashboardVM : FPViewModelBase
    {
        private FPProjectModel _project;
        public FPProjectModel Project
        {
            get => _project;
            set
            {
                _project = value;
                OnPropertyChanged(() => Project);
            }
        }

        private double _glazedArea;
        public double GlazedArea
        {
            get => _glazedArea;
            set
            {
                _glazedArea = value;
                OnPropertyChanged(() => GlazedArea);
            }
        }

        private double _solidArea;
        public double SolidArea
        {
            get => _solidArea;
            set
            {
                _solidArea = value;
                OnPropertyChanged(() => SolidArea);
            }
        }

        private double _totalArea;
        public double TotalArea
        {
            get => _totalArea;
            set
            {
                _totalArea = value;
                OnPropertyChanged(() => TotalArea);
            }
        }

        private double _percentageGlazed;
        public double PercentageGlazed
        {
            get => _percentageGlazed;
            set
            {
                _percentageGlazed = value;
                OnPropertyChanged(() => PercentageGlazed);
            }
        }

        private double _performance;
        public double Performance
        {
            get => _performance;
            set
            {
                _performance = value;
                OnPropertyChanged(() => Performance);
            }
        }

        private double _minimumFacadePerformance;
        public double MinimumFacadePerformance
        {
            get => _minimumFacadePerformance;
            set
            {
                _minimumFacadePerformance = value;
                OnPropertyChanged(() => MinimumFacadePerformance);
            }
        }

        private double _heatGain;
        public double HeatGain
        {
            get => _heatGain;
            set
            {
                _heatGain = value;
                OnPropertyChanged(() => HeatGain);
            }
        }

        private double _daylighting;
        public double Daylighting
        {
            get => _daylighting;
            set
            {
                _daylighting = value;
                OnPropertyChanged(() => Daylighting);
            }
        }

        private bool _shadingAvailable;
        public bool ShadingAvailable
        {
            get => _shadingAvailable;
            set
            {
                _shadingAvailable = value;
                OnPropertyChanged(() => ShadingAvailable);
            }
        }

        private double _percentageShading;
        public double PercentageShading
        {
            get => _percentageShading;
            set
            {
                _percentageShading = value;
                OnPropertyChanged(() => PercentageShading);
            }
        }

        /// <summary>
        /// Raised as the last step of every UpdateDashboard that passes the null-building check, so
        /// listeners always read a complete, consistent set of figures.
        /// </summary>
        public Action DashboardUpdated { get; set; }

        /// <summary>
        /// The base runs first, so OnSelectionChanged subscribers are notified before the figures
        /// are recomputed.
        /// </summary>
        protected override void BuildingSelectionChanged(List<FPMeshElementModel> selectedItems)
        {
            base.BuildingSelectionChanged(selectedItems);

            UpdateDashboard();
        }

        /// <summary>
        /// The flag is only passed on to the base; the refresh does the same work whatever its
        /// value.
        /// </summary>
        protected override void BuildingCalculated(bool model)
        {
            base.BuildingCalculated(model);

            UpdateDashboard();
        }

        /// <summary>
        /// Set dashboard values.
        /// </summary>
        public void UpdateDashboard()
        {
            // Without a building, every figure keeps its previous value and DashboardUpdated is
            // not raised.
            if (Building == null)
                return;

            var wallSurfaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList();

            // The first matching rule wins: checked walls, else the walls of checked spaces, else
            // every wall; e.g. with one wall and two spaces checked, only that wall counts.
            var wallSurfacesSelected = wallSurfaces.Any(i => i.IsChecked == true) ?
                                       wallSurfaces.Where(i => i.IsChecked == true).ToList() :
                                       Building.AnalyticalSpaces.Any(i => i.IsChecked == true)
                                           ? Building.AnalyticalSpaces.Where(s => s.IsChecked == true).SelectMany(s => s.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()).ToList()
                                           : wallSurfaces;

            // Percentages are area-weighted, so a 90 m² wall at 50% and a 10 m² wall at 10% give
            // 46%, not 30%.
            PercentageGlazed = wallSurfacesSelected.WeightedAverage(i => i.PercentageGlazing, j => j.Area);
            // Unlike the other figures, this ignores the selection and uses the whole building.
            MinimumFacadePerformance = CalculateMinimumFacadePerformance();
            Performance = wallSurfacesSelected.WeightedAverage(i => i.Performance, j => j.Area);
            // Surfaces without heat gain data are left out, and the rest are combined by space id
            // and perimeter zone rather than by area.
            HeatGain = wallSurfacesSelected.Where(i => i.HeatGain != null).
                WeightedHeatGain(i => i.HeatGain.YearlyAverage, j => j.Space.Id.ElementId,k=>k.PerimeterZone);
            Daylighting = wallSurfacesSelected.WeightedAverage(i => i.Daylighting, j => j.Area);

            // Taken from the building manager's setting, not from whether the surfaces in scope
            // carry shading data.
            ShadingAvailable = Building.BuildingManager.CalculateShading;
            var shadingAvailable = wallSurfacesSelected.Where(i => i.ShadingPercentage != null).ToList();
            // When no surface in scope has shading data, PercentageShading keeps its previous
            // value; otherwise each surface's values are averaged first and then weighted by area.
            if (shadingAvailable.Any())
            {
                PercentageShading = shadingAvailable.WeightedAverage
                    (i => i.ShadingPercentage.Average(s => s.Value), j => j.Area);
            }

            TotalArea = wallSurfacesSelected.Sum(i => i.Area);
            // Example: TotalArea 200 and PercentageGlazed 40 give GlazedArea 80 and SolidArea 120.
            GlazedArea = TotalArea * PercentageGlazed / 100;
            SolidArea = TotalArea - GlazedArea;
            // Reassigned on every refresh, so bindings to the project are notified as well.
            Project = Building.Project;

            DashboardUpdated?.Invoke();
        }

        /// <summary>
        /// Calculates minimum facade performance needed by roof and floor above cold zone.
        /// </summary>
        private double CalculateMinimumFacadePerformance()
        {
            //get all roof, unheated floor and wall surfaces.
            var roofs = Building.AnalyticalSurfaces.OfType<FPRoofSurfaceModel>().ToList();
            // Floors on a ground-floor level count as lying above a cold zone; floors with no
            // level are left out.
            var floorsAboveColdZones = Building.AnalyticalSurfaces.OfType<FPFloorSurfaceModel>().Where(i => i.Level != null && i.Level.IsGroundFloorLevel).ToList();
            var wallSurfaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();

            //get area of each construction.
            var roofArea = roofs.Sum(i => i.Area);
            var floorArea = floorsAboveColdZones.Sum(i => i.Area);
            // All walls in the building, not the selection, make up the wall share of the
            // envelope.
            var wallArea = wallSurfaces.Sum(i => i.Area);

            //total area
            var totalArea = roofArea + floorArea + wallArea;

            //get total volume.
            var volume = Building.AnalyticalSpaces.Sum(i => i.Volume);

            //get a.
            var a = 0.24 + 0.19 * (volume / totalArea);

            //get average u value of roof and floor.
            var roofUValue = roofs.WeightedAverage(i => i.Roof.Properties.UValue, j => j.Area);
            // The envelope budget is a times the total area, minus the area-times-U of the roofs
            // and floors, spread over the wall area; e.g. areas 200+100+700, volume 2000 give a =
            // 0.62 and a budget of 620, and with roof U 0.2 and floor U 0.3 the result is
            // (620−70)/700 ≈ 0.79.
            var floorUValue = floorsAboveColdZones.WeightedAverage(i => i.Floor.Properties.UValue, j => j.Area);

            //get value.
            var value = (totalArea * a - (roofArea * roofUValue + floorArea * floorUValue)) / wallArea;

            // A negative value, where roofs and floors already exceed the budget, or a NaN falls
            // back to 0.1.
            return value < 0 || double.IsNaN(value) ? 0.1 : value;
        }
    }
}
