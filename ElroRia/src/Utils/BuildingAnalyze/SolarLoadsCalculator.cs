/*
 * Fetches the solar loads of the wall surfaces from the web service. Surfaces that face the same
 * way (same angle to north and to the floor) get the same answer, so they are grouped and the
 * service is asked once per group. Each surface of a group receives the group's SolarLoadModel;
 * progress is reported in percent after each group, and the callback receives one model per answered
 * group together with the hourly items of all answers, one per month, day and hour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElroRia.Model;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.ApiObjects;

namespace ElroRia.Utils.BuildingAnalyze
{
    public class SolarLoadsCalculator
    {
        public List<List<FPWallSurfaceModel>> GroupedSurfaces { get; }

        public Action<double> SolarLoadsCalculationProgressChanged { get; set; }

        public SolarLoadsCalculator()
        {
            GroupedSurfaces = StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                .GroupBy(i => new { i.Orientation.AngleToNorth, i.AngleToFloor })
                .Select(i => i.ToList())
                .ToList();
        }

        public void GetSolarLoads(Action<List<SolarLoadModel>, List<SolarLoadItemObject>> solarLoadsCalculated)
        {
            var building = StaticBuildingData.Building;
            var solarLoads = new List<SolarLoadModel>();
            var items = new List<SolarLoadItemObject>();

            for (var i = 0; i < GroupedSurfaces.Count; i++)
            {
                var group = GroupedSurfaces[i];
                var request = new SolarLoadRequest(group.First(), building.BuildingManager, building.Project);
                var response = HttpCommunication.SurfaceSolarLoads.Instance.Send(request);

                // A refused request leaves the group's surfaces without a solar load.
                if (response != null)
                {
                    var solarLoad = new SolarLoadModel
                    {
                        SolarLoadResults = new AnalyticalResults
                        {
                            MonthlyAverages = response.monthly_solar_data ?? new List<double>(),
                            MonthlyPeaks = response.monthly_solar_data_peaks ?? new List<PeakLoadObject>()
                        }
                    };
                    group.ForEach(s => s.SolarLoad = solarLoad);
                    solarLoads.Add(solarLoad);
                    items.AddRange(response.data ?? new List<SolarLoadItemObject>());
                }

                SolarLoadsCalculationProgressChanged?.Invoke((double)(i + 1) / GroupedSurfaces.Count * 100);
            }

            // The same hour is kept once, with the highest load any group gave it.
            var hourlyItems = items.GroupBy(i => new { i.month, i.day, i.hour })
                .Select(g => g.OrderByDescending(i => i.value).First())
                .ToList();

            solarLoadsCalculated?.Invoke(solarLoads, hourlyItems);
        }
    }
}
