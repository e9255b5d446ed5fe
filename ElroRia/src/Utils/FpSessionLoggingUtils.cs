/*
 * Builds a usage-session snapshot of the loaded building design and hands it to the shared session
 * log. UpdateSessionLog checks the log level, runs the stage-specific steps, then copies project
 * identity (only at the Detailed level). It fills the code, compliance, dashboard, glazing and
 * assembly sections through the private helpers and finally calls LogSession. Every helper reads
 * StaticBuildingData.Building, mostly through AllBuildingElements, and falls back to empty objects
 * when no building is loaded. Any exception is caught and written to the supplied logger, so it
 * never reaches the caller.
 */
using DorneVex;
using DorneVex.Enums;
using DorneVex.Extensions;
using DorneVex.Objects.SessionLogObjects;
using DorneVex.Utils.SessionLogging;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia.Utils
{
    public class FpSessionLoggingUtils : SessionLoggingUtils
    {
        private static FpSessionLoggingUtils _instance;

        /// <summary>
        /// Created on first access and reused for every later call.
        /// </summary>
        public static FpSessionLoggingUtils Instance => _instance ?? (_instance = new FpSessionLoggingUtils());

        /// <summary>
        /// Re-evaluated on every access, so each helper walks the element tree again. It yields an
        /// empty list when no building is loaded, so the queries return zero counts and sums
        /// instead of failing.
        /// </summary>
        private List<FPBuildingElementModel> AllBuildingElements => StaticBuildingData.Building != null
            ? StaticBuildingData.Building.BuildingElements.GetAllElements()
            : new List<FPBuildingElementModel>();

        /// <summary>
        /// Only the Initialize and Finish stages have their own steps. Any other stage goes
        /// straight to gathering the building data and logging it.
        /// </summary>
        public void UpdateSessionLog(SessionLogStage logStage, Logger log)
        {
            try
            {
                // check log level
                if (SessionLog.Instance.Level == SessionLogLevelEnum.Light) return;

                var root = SessionLog.Instance.Root;

                // update root properties if there is data available
                switch (logStage)
                {
                    // The boolean from LogInitialState decides whether this stage continues. When
                    // it is false, the method returns before any building data is gathered and
                    // before LogSession is called.
                    case SessionLogStage.Initialize:
                        {
                            // document opened
                            var isUser = SessionLog.Instance.LogInitialState();

                            // update document properties
                            SessionLog.Instance.GetProjectId(StaticInit.DocumentTitle);

                            // update session properties
                            root.session_duration = 0;

                            if (!isUser) return;
                            break;
                        }
                    case SessionLogStage.Finish:
                        {
                            // Gives elapsed minutes since SessionStart, rounded to two decimals.
                            // For example, 12 min 20 s becomes 12.333… and is stored as 12.33.
                            root.session_duration = Math.Round(DateTime
                                .Now
                                .Subtract(SessionLog.Instance.SessionStart)
                                .TotalMinutes, 2);
                            break;
                        }
                }

                // project details
                var revitProject = StaticBuildingData.Building?.Project;
                // At non-Light levels other than Detailed, these identity fields are left holding
                // whatever root already contains.
                if (revitProject != null && SessionLog.Instance.Level == SessionLogLevelEnum.Detailed)
                {
                    root.project_details.project_name = StaticInit.DocumentTitle;
                    root.project_details.location.lat = revitProject.Latitude;
                    root.project_details.location.lng = revitProject.Longitude;

                    root.organization_details.organization_name = revitProject.OrganizationName;
                    root.organization_details.organization_desc = revitProject.OrganizationDescription;
                    root.project_details.building_name = revitProject.BuildingName;
                    root.project_details.author = revitProject.Author;
                    root.project_details.project_issue_date = revitProject.IssueDate;
                    root.project_details.project_status = revitProject.ProjectStatus;
                    root.project_details.client_name = revitProject.ClientName;
                    root.project_details.project_address = revitProject.Address;
                    root.project_details.project_number = revitProject.ProjectNumber;
                }

                // Set to "detailed" whatever the log level is.
                root.project_details.project_type = "detailed";
                // -1 marks a missing building or missing level list, so it stays distinguishable
                // from a building with zero levels.
                root.project_details.floors = StaticBuildingData.Building != null && StaticBuildingData.Building.Levels != null
                    ? StaticBuildingData.Building.Levels.Count
                    : -1;
                root.code = GetCode();
                root.compliance = GetCodeCompliance();
                root.dashboard = GetDashboardValues();
                root.glazing = GetGlazing();
                root.assemblies = GetGlazingAssemblies();

                // update session logs
                SessionLog.Instance.LogSession();
            }
            catch (Exception ex)
            {
                // When log is null, the exception is dropped without any record.
                log?.Error(ex.Message + " " + ex.StackTrace);
            }
        }

        private Code GetCode()
        {
            // With no building or no code set, an empty Code is logged rather than null.
            var code = StaticBuildingData.Building?.Code;
            return code != null ? new Code
            {
                name = code.CodeName,
                floor = code.FloorPerformance,
                wall = code.WallPerformance,
                roof = code.RoofPerformance,
                glass = code.GlassPerformance
            } : new Code();
        }

        private CodeCompliance GetCodeCompliance()
        {
            // Each envelope part passes its U-value and area selectors to WeightedAverage. Floors
            // are limited to elements on ground-floor levels and walls to those with the Exterior
            // function. Roofs and all glazing elements are taken unfiltered.
            return new CodeCompliance
            {
                floor = AllBuildingElements.OfType<FPFloorElementModel>()
                    .Where(i => i.Level.IsGroundFloorLevel)
                    .WeightedAverage(f => f.Properties.UValue, g => g.Area),

                wall = AllBuildingElements.OfType<FPWallBaseModel>()
                    .Where(i => i.Function == DXElementFunctionEnum.Exterior)
                    .WeightedAverage(w => w.Properties.UValue, e => e.Area),

                roof = AllBuildingElements.OfType<FPRoofElementModel>()
                    .WeightedAverage(i => i.Properties.UValue, r => r.Area),

                glass = AllBuildingElements.OfType<FPGlazingElementModel>()
                    .WeightedAverage(i => i.Properties.UValue, g => g.Area)
            };
        }

        private Dashboard GetDashboardValues()
        {
            var analyticalSurfaces = StaticBuildingData
                .Building?
                .AnalyticalSurfaces
                .OfType<FPWallSurfaceModel>()
                .ToList();

            // Reached when no building is loaded, because the null-conditional chain then yields
            // null instead of a list.
            if (analyticalSurfaces == null) return new Dashboard();

            return new Dashboard
            {
                glazing = analyticalSurfaces.WeightedAverage(i => i.PercentageGlazing, j => j.Area),
                uval = analyticalSurfaces.WeightedAverage(i => i.Performance, j => j.Area),
                solarload = GetSolarLoad(analyticalSurfaces),
                daylighting = analyticalSurfaces.WeightedAverage(i => i.Daylighting, j => j.Area)
            };
        }

        private Glazing GetGlazing()
        {
            // Glazing elements are split into two lists by CategoryId. Elements with any other
            // category id appear in neither list, so they count toward neither the counts nor the
            // area.
            var windows = AllBuildingElements
                .OfType<FPGlazingElementModel>()
                .Where(i => i.CategoryId == -2000014)
                .ToList();

            var glazingWalls = AllBuildingElements
                .OfType<FPGlazingElementModel>()
                .Where(i => i.CategoryId == -2000170)
                .ToList();

            // Curtain count comes from wall elements of Curtain kind, not from the glazing lists.
            // Area adds the areas of both glazing lists.
            return new Glazing
            {
                windows = windows.Count,
                curtains = AllBuildingElements.OfType<FPWallElementModel>()
                    .Count(i => i.Kind == WallKindEnum.Curtain),
                panes = glazingWalls.Count,
                area = windows.Sum(i => i.Area) + glazingWalls.Sum(i => i.Area)
            };
        }

        private List<GlassAssembly> GetGlazingAssemblies()
        {
            // Elements are grouped by type name. The analytical property name and family name are
            // read from the first element of each group only. The performance figures are
            // area-weighted over the whole group.
            return AllBuildingElements
                .OfType<FPGlazingElementModel>()
                .GroupBy(g => g.Properties.TypeName)
                .Select(glassElements =>
                {
                    return new GlassAssembly
                    {
                        analytical_property_name = glassElements.First()
                            .Properties.AnalyticalPropertiesName,
                        symbol = glassElements.First()
                            .Properties.FamilyName,
                        type = glassElements.Key,
                        performance = new Performance
                        {
                            uval = glassElements.WeightedAverage(i => i.Properties.UValue, j => j.Area),
                            shg = glassElements.WeightedAverage(i => i.Properties.SolarHeatGainCoeff, j => j.Area),
                            vlt = glassElements.WeightedAverage(i => i.Properties.VisualLightTransmittance, j => j.Area)
                        },
                        count = glassElements.Count(),
                        area = glassElements.Sum(i => i.Area)
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Weights each surface's yearly heat gain by its perimeter zone share. The total perimeter
        /// zone area counts only one surface per Space.Id. Example: A (space 1, zone 20, gain 100),
        /// B (space 1, zone 20, gain 50) and C (space 2, zone 40, gain 80) give a total of 60. The
        /// load is then 20/60·100 + 20/60·50 + 40/60·80 = 103.33, so the weights here add up to
        /// 4/3.
        /// </summary>
        private double GetSolarLoad(List<FPWallSurfaceModel> surfaces)
        {
            var yearlySolarLoad = 0d;

            // Surfaces without heat gain data, or with a yearly average of zero or below, are
            // excluded from both the total and the sum.
            var solarLoad = surfaces
                .Where(sl => sl.HeatGain != null && sl.HeatGain.YearlyAverage > 0)
                .ToList();

            // Returns 0 when no surface qualifies, before the total used as the divisor is
            // computed.
            if (!solarLoad.Any()) return yearlySolarLoad;

            var perimeterZoneArea = solarLoad
                .DistinctByItem(sp => sp.Space.Id)
                .Sum(a => a.PerimeterZone);

            if (perimeterZoneArea == 0) return yearlySolarLoad;

            yearlySolarLoad = solarLoad
                .Sum(surf => (surf.PerimeterZone / perimeterZoneArea) * surf.HeatGain.YearlyAverage);

            return yearlySolarLoad;
        }
    }
}
