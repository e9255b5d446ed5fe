/*
 * Fills in derived figures on the wall surfaces of the shared building. The quick path works out
 * glazing share and combined U-value, then heat gain and daylighting from the web service. The
 * full path is an asynchronous chain: surface mapping, then VSA, then optional shading, then heat
 * gain. Each stage opens a view model on the UI dispatcher, and that view model's completion event
 * starts the next stage. Every stage reports its start count, progress in percent and results
 * through the Action properties. The chain ends by raising OnBuildingCalculated(true).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneVex.Client.HttpCommunication;
using DorneVex.Extensions;
using DorneVex.StaticClasses;
using DorneVex.Utils;
using ElroRia.Model;
using static ElroRia.Utils.Extensions;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.ApiObjects;
using ElroRia.ViewModel;

namespace ElroRia.Utils.BuildingAnalyze
{
    public abstract class BuildingAnalyzer
    {
        /// <summary>
        /// Read only when the VSA stage finishes, to decide whether the shading stage runs.
        /// </summary>
        protected bool _calculateShading;
        private List<BitmapSurfaceMapObject> _surfacesMappingResults;
        private BitmapSurfaceMapVM _surfaceMapVM;
        private VsaCalculatorVM _vsaCalculator;
        private ShadingCalculatorVM _shadingCalculator;

        //Events
        public Action<int> MapSurfacesStarted { get; set; }

        public Action<double> MapSurfacesProgressChanged { get; set; }

        public Action<List<BitmapSurfaceMapObject>> MapSurfacesDone { get; set; }

        public Action<int> VsaCalculationStarted { get; set; }

        public Action<double> VsaCalculationProgressChanged { get; set; }

        public Action<List<BitmapCalculatorObject>> VsaCalculationDone { get; set; }

        public Action<int> ShadingCalculationStarted { get; set; }

        public Action<double> ShadingCalculationProgressChanged { get; set; }

        public Action<List<ShadingSurfaceItemObject>> ShadingCalculationDone { get; set; }

        public abstract void AnalyzeBuilding(bool calculateShading);

        /// <summary>
        /// Glazing share is the summed glazing element area over the wall surface area, in percent,
        /// capped at 95. For example, 30 of 50 gives 60, and 60 of 50 gives 120, which is capped to
        /// 95. A surface with no elements gets 0.
        /// </summary>
        protected void GetPercentageGlazing()
        {
            foreach (var surface in StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>())
            {
                if (surface.SurfaceElements != null && surface.SurfaceElements.Any())
                {
                    double glazingElementsArea = surface.SurfaceElements.OfType<FPGlazingElementModel>().Sum(i => i.Area);
                    
                    double surfaceArea = surface.Area;

                    double percentage = glazingElementsArea / surfaceArea * 100;
                    if (percentage > 95)
                        percentage = 95;

                    surface.PercentageGlazing = percentage;
                }
                else
                    surface.PercentageGlazing = 0;
            }
        }

        /// <summary>
        /// Surfaces whose SurfaceElements is null are skipped and keep their previous Performance.
        /// Elements and walls with a U-value of zero or less are left out.
        /// </summary>
        protected void GetPerformance()
        {
            foreach (var surface in StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                         .Where(i => i.SurfaceElements != null))
            {
                List<FPBuildingElementModel> elements = surface.SurfaceElements.Where(i => i.Properties.UValue > 0).ToList();
                // Each wall is weighted by the whole surface area, not by its own area. Two
                // qualifying walls on a 100 surface therefore carry a weight of 200.
                List<HostObject> walls = surface.Walls.Where(i => i.Element.Properties.UValue > 0).ToList();

                Tuple<double, double> elementTuple = new Tuple<double, double>(
                    elements.WeightedAverage(i => i.Properties.UValue, j => j.Area),
                    elements.Sum(i => i.Area));


                Tuple<double, double> wallTuple = new Tuple<double, double>(
                    walls.WeightedAverage(i => i.Element.Properties.UValue, j => surface.Area),
                    walls.Sum(i => surface.Area));

                List<Tuple<double, double>> tuples = new List<Tuple<double, double>>() { elementTuple, wallTuple };
                // The element group and the wall group are combined, each weighted by its area
                // sum. For example, elements at U 1.2 over 20 and walls at U 0.3 over 100 give (24
                // + 30) / 120 = 0.45, taking WeightedAverage as the sum of value times weight over
                // the sum of weights.
                surface.Performance = tuples.WeightedAverage(i => i.Item1, j => j.Item2);

            }
        }

        protected void MapBitmapSurfaces()
        {
            // Navigation happens on the UI thread. BeginInvoke returns at once, so the stage
            // continues only through OnSurfaceMapped.
            DorneVex.StaticInit.MainView.Dispatcher.BeginInvoke(new Action(() =>
            {
                _surfaceMapVM = NavigationService.Instance.Navigate<BitmapSurfaceMapVM>();
                var surfacesCount = _surfaceMapVM.AnalyticalSurfaces.Count;
                MapSurfacesStarted?.Invoke(surfacesCount);

                _surfaceMapVM.ProgressChanged = progress =>
                    MapSurfacesProgressChanged?.Invoke(((((double)(progress)) / surfacesCount) * 100));
                _surfaceMapVM.OnSurfaceMapped += OnMapSurfacesDone;
            }));
        }

        private void OnMapSurfacesDone(List<BitmapSurfaceMapObject> results)
        {
            // Unsubscribing first means a repeated event cannot restart the chain.
            _surfaceMapVM.OnSurfaceMapped -= OnMapSurfacesDone;
            // Kept because both the VSA stage and the shading stage are opened with these mapping
            // results.
            _surfacesMappingResults = results;
            MapSurfacesDone?.Invoke(results);
            GetVisualSkyAngle();
        }

        private void GetVisualSkyAngle()
        {
            DorneVex.StaticInit.MainView.Dispatcher.BeginInvoke(new Action(() =>
            {
                _vsaCalculator = NavigationService.Instance.Navigate<VsaCalculatorVM>(_surfacesMappingResults);

                VsaCalculationStarted?.Invoke(_vsaCalculator.BitmapItemsCount);
                _vsaCalculator.ProgressChanged = progress =>
                    VsaCalculationProgressChanged?.Invoke(((((double)(progress)) / _vsaCalculator.BitmapItemsCount) * 100));
                _vsaCalculator.DataCalculated += OnVsaCaluclationDone;
            }));
        }

        private void OnVsaCaluclationDone(List<BitmapCalculatorObject> vsaResults)
        {
            _vsaCalculator.DataCalculated -= OnVsaCaluclationDone;
            try
            {
                PopulateVsaToSurfaces(vsaResults);
                // Shading runs only when it was requested and solar dates are set. Otherwise heat
                // gain is fetched now and the run is signalled complete.
                if (_calculateShading && StaticBuildingData.Building.BuildingManager.SolarDates != null)
                    GetShading();
                else
                {
                    GetHeatGainAndDaylighting();
                    StaticBuildingData.OnBuildingCalculated?.Invoke(true);
                }
            }
            catch (Exception)
            {
                StaticBuildingData.OnBuildingCalculated?.Invoke(false);
            }
        }

        private void GetShading()
        {
            DorneVex.StaticInit.MainView.Dispatcher.BeginInvoke(new Action(() =>
            {
                _shadingCalculator = NavigationService.Instance.Navigate<ShadingCalculatorVM>(_surfacesMappingResults);

                ShadingCalculationStarted?.Invoke(_shadingCalculator.ItemsCount);
                _shadingCalculator.ProgressChanged = progress =>
                    ShadingCalculationProgressChanged?.Invoke(((double)progress / (double)_shadingCalculator.ItemsCount) * 100);
                _shadingCalculator.DataCalculated += OnShadingCalculationDone;
            }));
        }

        private void OnShadingCalculationDone(List<BitmapCalculatorObject> shadingResults)
        {
            _shadingCalculator.DataCalculated -= OnShadingCalculationDone;
            try
            {
                PopulateShadingToSurfaces(shadingResults);
                GetHeatGainAndDaylighting();
                StaticBuildingData.OnBuildingCalculated?.Invoke(true);
            }
            catch (Exception)
            {
                StaticBuildingData.OnBuildingCalculated?.Invoke(false);
            }
        }

        private void PopulateVsaToSurfaces(List<BitmapCalculatorObject> vsaResults)
        {
            foreach (var surface in vsaResults.GroupBy(i => i.SurfaceId))
            {
                // Results are grouped per surface, averaged and scaled by 0.9, then turned into an
                // angle. A raw average of 50 becomes 45, which gives an angle of 45. A raw average
                // of 40 becomes 36, which gives 54. Scaled values above 90 give 90, and values
                // below 0 give 0.
                double averageResult = surface.ToList().Average(i => i.Result) * 0.9;
                var vsaAngle = averageResult > 90 ? 90 : averageResult < 0 ? 0 : 90 - averageResult;

                var trySurface = StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                    .First(i => i.Id.ElementId == surface.Key);
                trySurface.VerticalSkyAngle = vsaAngle;
            }

            VsaCalculationDone?.Invoke(vsaResults);
        }

        private void PopulateShadingToSurfaces(List<BitmapCalculatorObject> shadingResults)
        {
            var shadingItems = new List<ShadingSurfaceItemObject>();
            var surfaces = StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();
            // The surfaces are materialised once so the repeated lookups below do not re-run the
            // OfType query.
            var fpWallSurfaceModels = surfaces as FPWallSurfaceModel[] ?? surfaces.ToArray();
            foreach (var surface in shadingResults.GroupBy(i => i.SurfaceId))
            {
                FPWallSurfaceModel wall = fpWallSurfaceModels.First(i => 
                    i.Id.ElementId == surface.Key);
                
                ShadingSurfaceItemObject item = new ShadingSurfaceItemObject()
                {
                    SurfaceId = surface.Key,
                    FacadeNumber = wall.FacadeNumber,
                    SurfaceArea = wall.Area,
                    ShadePercentage = new Dictionary<DateTime, double>()
                };

                foreach (BitmapCalculatorObject result in surface.ToList())
                {
                    // Iteration indexes the calculator's SolarDates, and the entry is keyed by
                    // that date. Two results for the same surface on the same date make Add throw.
                    item.ShadePercentage.Add(_shadingCalculator.SolarDates[result.Iteration].Date,result.Result);
                }
                shadingItems.Add(item);
            }
            
            foreach (FPWallSurfaceModel item1 in fpWallSurfaceModels)
            {
                // Walls without a shading record keep their earlier ShadingPercentage.
                ShadingSurfaceItemObject record = shadingItems.FirstOrDefault(i => i.SurfaceId == item1.Id.ElementId);

                if (record != null)
                {
                    item1.ShadingPercentage = record.ShadePercentage;
                }
            }

            ShadingCalculationDone?.Invoke(shadingItems);
        }

        /// <summary>
        /// Skips the bitmap stages entirely, so VerticalSkyAngle and shading are not updated here.
        /// </summary>
        public void QuickBuildingAnalyze()
        {
            try
            {
                StaticBuildingData.OnBuildingCalculationStarted?.Invoke();
                GetPercentageGlazing();
                GetPerformance();
                GetHeatGainAndDaylighting();
                StaticBuildingData.OnBuildingCalculated?.Invoke(true);
            }
            catch (Exception)
            {
                // Any failure in the synchronous steps is reported as OnBuildingCalculated(false),
                // and the exception is not rethrown.
                StaticBuildingData.OnBuildingCalculated?.Invoke(false);
            }
        }

        private void GetHeatGainAndDaylighting()
        {
            RestRequestModel request = new RestRequestModel();
            // The service is sent a request built with its default constructor; the result list is
            // matched to surfaces by id below.
            List<SurfaceTransient> results = HttpCommunication.SurfaceHeatGain.Instance.Send(request);

            foreach (var surface in StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList())
            {
                // A surface with no matching result keeps its previous HeatGain and Daylighting.
                var transient = results.FirstOrDefault(i => i.id == surface.Id.ElementId);
                if (transient != null)
                {
                    surface.HeatGain = new AnalyticalResults() { MonthlyAverages = transient.heatGain, MonthlyPeaks = transient.heatGainPeaks };
                    surface.Daylighting = transient.daylighting;
                }
            }

        }
    }
}
