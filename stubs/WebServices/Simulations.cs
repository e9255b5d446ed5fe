// Replaces the maker's solar-load, heat-gain and glazing auto-distribution services. These are simulations that this
// replacement does NOT rebuild: each surface of a request is answered with a value plainly derived from that surface's
// own data, not with a physical result.
// - Facing: (1 + cos(angle to north - equator bearing)) / 2, i.e. 1 for a surface facing the equator, 0 facing the pole.
// - Solar load (W/m2), month m: (100 + 400 * facing) * (0.75 + 0.25 * cos(2pi (m - summer month) / 12)).
// - Heat gain (W/m2 of the surface's perimeter zone), month m: solar load * area * percentageGlazed / 100
//   * solarTransmittance * shadingFactor[m] / perimeterZone; 0 where the request gives no perimeter zone.
// - Daylighting: percentageGlazed * diffuseTransmittance * maintenanceFactor, at most 100.
// - Glazing distribution: percentageGlazed = 60 - 40 * facing (locked surfaces keep theirs).
// Series have 12 monthly values then their mean; peaks are 1.5 x the monthly value at 12:00 on the 20th, then the highest.
// Solar-load items are at 12:00 on the 20th too, a day the caller keeps for its sun positions (Extensions.ToDates
// takes days 10, 20 and 30 only).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    public static class Simulations
    {
        /// <summary>One SolarLoadRequest (latitude, angle_to_north) → SolarLoadsResponse.</summary>
        public static object SolarLoads(JObject request)
        {
            var monthly = SolarLoad(Number(request, "angle_to_north"), Number(request, "latitude"));
            return new
            {
                monthly_solar_data = Series(monthly),
                monthly_solar_data_peaks = Peaks(monthly),
                data = monthly.Select((value, m) => new { month = m + 1, day = 20, hour = 12, value })
            };
        }

        /// <summary>RestRequestModel → its surfaces with heatGain, heatGainPeaks and daylighting set.</summary>
        public static List<JObject> HeatGain(JObject request) => Surfaces(request, (surface, latitude) =>
        {
            var solar = (surface["solarLoad"] as JArray)?.Values<double>().Take(12).ToList();
            if (solar == null || solar.Count < 12)
                solar = SolarLoad(Number(surface, "angleToNorth"), latitude);
            var shading = (surface["shadingFactor"] as JArray)?.Values<double>().ToList() ?? new List<double>();
            var perimeterZone = Number(surface, "perimeterZone");
            var glazing = perimeterZone > 0 ? Number(surface, "area") * Number(surface, "percentageGlazed") / 100 * Number(surface, "solarTransmittance") / perimeterZone : 0;
            var monthly = solar.Select((s, m) => Math.Round(s * glazing * (m < shading.Count ? shading[m] : 1), 2)).ToList();

            surface["heatGain"] = JArray.FromObject(Series(monthly));
            surface["heatGainPeaks"] = JArray.FromObject(Peaks(monthly));
            surface["daylighting"] = Math.Round(Math.Min(100, Number(surface, "percentageGlazed") * Number(surface, "diffuseTransmittance") * Number(surface, "maintenanceFactor")), 2);
        });

        /// <summary>RestRequestModel → its surfaces with percentageGlazed set.</summary>
        public static List<JObject> DistributeGlazing(JObject request) => Surfaces(request, (surface, latitude) =>
        {
            if (surface["locked"]?.Type != JTokenType.Boolean || !(bool)surface["locked"])
                surface["percentageGlazed"] = Math.Round(60 - 40 * Facing(Number(surface, "angleToNorth"), latitude), 1);
        });

        private static List<JObject> Surfaces(JObject request, Action<JObject, double> answer)
        {
            var latitude = Number(request, "latitude");
            return (request["surfaces"] as JArray ?? new JArray()).OfType<JObject>().Select(s =>
            {
                var surface = (JObject)s.DeepClone();
                answer(surface, latitude);
                return surface;
            }).ToList();
        }

        private static double Number(JToken token, string name) =>
            token[name]?.Type is JTokenType.Float or JTokenType.Integer ? (double)token[name] : 0;

        private static double Facing(double angleToNorth, double latitude) =>
            (1 + Math.Cos((angleToNorth - (latitude >= 0 ? 180 : 0)) * Math.PI / 180)) / 2;

        private static List<double> SolarLoad(double angleToNorth, double latitude)
        {
            var peak = 100 + 400 * Facing(angleToNorth, latitude);
            var summer = latitude >= 0 ? 5 : 11;
            return Enumerable.Range(0, 12).Select(m => Math.Round(peak * (0.75 + 0.25 * Math.Cos(2 * Math.PI * (m - summer) / 12)), 2)).ToList();
        }

        private static List<double> Series(List<double> monthly) => monthly.Concat(new[] { Math.Round(monthly.Average(), 2) }).ToList();

        private static List<object> Peaks(List<double> monthly)
        {
            var peaks = monthly.Select((v, m) => new { hour = 12, day = 20, month = m + 1, value = Math.Round(1.5 * v, 2) }).ToList();
            return peaks.Concat(new[] { peaks.OrderByDescending(p => p.value).First() }).Cast<object>().ToList();
        }
    }
}
