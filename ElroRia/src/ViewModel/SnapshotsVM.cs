/*
 * Builds a report snapshot from the current building, posts it to a reporting endpoint and reports
 * the outcome through bindable status properties. The export command runs ExportSnapshots, which
 * first calls CreateModel. CreateModel fills a SnapshotsModel from project, building-manager,
 * dashboard and per-surface helpers that all read Building. GetExportModel then copies that model
 * into the CommonFile request. A successful reply opens the report page in the browser, any other
 * status shows the service's error message, and a five-second timer afterwards clears both status
 * texts.
 */
using DorneVex.Enums;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Objects.ApiObjects;
using DorneVex.Objects.SnapshotsObjects;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils;
using static ElroRia.Utils.HttpCommunication;
using ElroRia.Utils.Objects.SnapshotsObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Input;
using static System.Net.WebRequestMethods;


namespace ElroRia.ViewModel
{
    public class SnapshotsVM : ActivatorBaseVM
    {
        /// <summary>
        /// Written into analysis_type of every request, whatever the model holds.
        /// </summary>
        public const string RENVOLIN_FOR_REVIT = "renvolin_for_revit";

        private string _statusDescription;
        private HttpStatusCode _statusCode;
        private string _statusMessage;

        /// <summary>
        /// The Model to represent
        /// </summary>
        public SnapshotsModel Model { get; private set; }

        /// <summary>
        /// The status description (status and code)
        /// </summary>
        public string StatusDescription
        {
            get => _statusDescription;
            set
            {
                _statusDescription = value;
                OnPropertyChanged(() => StatusDescription);
            }
        }

        /// <summary>
        /// The status code of the last request
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get => _statusCode;
            set
            {
                _statusCode = value;
                OnPropertyChanged(() => StatusCode);
            }
        }

        /// <summary>
        /// The message to set
        /// </summary>
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand that runs ExportSnapshots.
        /// </summary>
        public ICommand CreateSnapshotsCommand => new DelegateCommand(ExportSnapshots);

        public SnapshotsVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
        {
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Clears text left from an earlier export, so returning to the page starts with an
            // empty status.
            StatusMessage = StatusDescription = string.Empty;
        }

        /// <summary>
        /// Runs as an async void command handler. Everything from model creation through the logging
        /// sits inside the try, so a failure there becomes status text instead of an unhandled
        /// exception. CreateModel reports its own errors and rethrows them, so nothing is sent.
        /// </summary>
        private async void ExportSnapshots()
        {
            StatusDescription = string.Empty;
            // Set before the await so the view shows progress while the request is in flight.
            StatusMessage = Properties.Resources.SendingRequest;

            try
            {
                Model = CreateModel();

                var snapshotsModel = GetExportModel(Model);

                var viewModel = await DorneVex.Communication.HttpCommunicationBase<Reports, ReportResponse>.Instance.SendAsync(snapshotsModel);
                // The status comes from the shared instance rather than from the returned value,
                // so it is read only after SendAsync has completed.
                var status = DorneVex.Communication.HttpCommunicationBase<Reports, ReportResponse>.Instance.CurrentStatus;

                StatusCode = status.StatusCode;
                StatusDescription = $"{Properties.Resources.StatusCode} {StatusCode}";

                // Only OK counts as success. Any other code, even another 2xx such as Created,
                // takes the branch that shows the service's error message.
                if (status.StatusCode == HttpStatusCode.OK)
                {
                    StatusMessage = Properties.Resources.OnlineReportsCreated;

                    // The report page address is the fixed base plus the _id returned by the
                    // service, so it is built only when the request succeeded.
                    var url = DorneVex.Communication.EndPoints.REPORT_BASE_URL + viewModel._id;

                    // Open the URL in the default web browser
                    Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
                }
                else
                {
                    StatusMessage = status.ErrorMessage;
                }

                // Fires after 1000 * 5 = 5000 ms. Each export creates its own timer, which clears
                // the status set above.
                var timer = new System.Timers.Timer(1000 * 5);
                timer.Elapsed += Timer_Elapsed;
                timer.Start();

                // Logged for every request that returns without throwing, whatever its status
                // code.
                FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.SnapshotCreate);

            }
            catch (Exception ex)
            {

                // No timer is started on this path, so the error stays visible until the next
                // export or until the page is activated again.
                StatusDescription = Properties.Resources.StatusCode + " " + Properties.Resources.InternalError;
                StatusMessage = ex.Message;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. System.Timers.Timer repeats by default, so stopping the
        /// sender here makes the clearing happen once.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            StatusMessage = StatusDescription = string.Empty;
            var timer = (System.Timers.Timer)sender;
            timer.Stop();
        }

        private CommonFile GetExportModel(SnapshotsModel model)
        {
            // Maps the model's properties onto the request's snake_case fields and adds the fixed
            // analysis_type.
            return new CommonFile()
            {
                name = model.Name,
                report_type = model.ReportType,
                file_engine = model.FileEngine,
                project_details = model.ProjectDetails,
                building_manager = model.BuildingManager,
                file_name = model.FileName,
                file_id = model.FileId,
                dashboard = model.Dashboard,
                data = model.SurfacesData,
                analysis_type = RENVOLIN_FOR_REVIT
            };
        }

        private SnapshotsModel CreateModel()
        {
            // Replaced below by the full model; if building it throws, the error is reported and
            // rethrown to the caller.
            SnapshotsModel exportSnapshotsModel = new SnapshotsModel();

            try
            {
                // FileName appends DateTime.Now.ToFileTime(), a count of 100-nanosecond intervals,
                // so repeated exports of the same document get different names.
                exportSnapshotsModel = new SnapshotsModel()
                {
                    Name = DorneVex.StaticInit.DocumentTitle,
                    FileId = "File Id",
                    FileName = $"{DorneVex.StaticInit.DocumentTitle} {DateTime.Now.ToFileTime()}",
                    BuildingManager = GetBuildingManager(),
                    ProjectDetails = GetProjectDetails(),
                    Dashboard = GetDashboard(),
                    SurfacesData = GetSurfacesData(),
                };

            }
            catch (Exception e)
            {

                // The status shows the internal-error label with the exception text.
                StatusDescription = StatusDescription = Properties.Resources.StatusCode + " " + Properties.Resources.InternalError;
                StatusMessage = e.Message;
                throw;
            }

            return exportSnapshotsModel;
        }

        private BuildingManagerSnapshotsObject GetBuildingManager()
        {
            // Hours and months are shifted down by one. Use from 08:00 in March to 18:00 in
            // October gives time [7, 17] and months [2, 9]. The first five days entries are always
            // true, and the last two are true only when IsFiveDays is false.
            FPBuildingManagerModel fpBuildingManagerModel = Building.BuildingManager;
            BuildingManagerSnapshotsObject buildingManager = new BuildingManagerSnapshotsObject()
            {
                time = new int[] { fpBuildingManagerModel.BuildingInUseFromDate.Hour - 1, (int)Math.Ceiling(fpBuildingManagerModel.BuildingInUseToDate.TimeOfDay.TotalHours) - 1 },
                days = new List<bool>() { true, true, true, true, true, !fpBuildingManagerModel.IsFiveDays, !fpBuildingManagerModel.IsFiveDays },
                months = new int[] { fpBuildingManagerModel.BuildingInUseFromDate.Month - 1, fpBuildingManagerModel.BuildingInUseToDate.Month - 1 },
                lat = Building.Project.Latitude,
                lng = Building.Project.Longitude,
                location_settings = fpBuildingManagerModel.SiteLocation.MaintenanceFactor,
                terrain_type = (int)fpBuildingManagerModel.TerrainType.TerrainType,
                maintenance_factor = fpBuildingManagerModel.SiteLocation.MaintenanceFactor,
                building_use = "NOT_IMPLEMENTED_YET"
            };

            return buildingManager;
        }

        private ProjectDetailsSnapshotsObject GetProjectDetails()
        {
            // building_name falls back to the literal "Building Name" when the project value is
            // null or empty; every other field is passed through unchanged.
            return new ProjectDetailsSnapshotsObject()
            {
                true_north = Building.Project.TrueNorthRotationAngle,
                is_metric = DorneVex.Utils.FPConvert.IsMetric,
                latitude = Building.Project.Latitude,
                longitude = Building.Project.Longitude,
                time_zone = Building.Project.TimeZone,
                project_name = Building.Project.DocumentTitle,
                project_address = Building.Project.Address,
                project_number = Building.Project.ProjectNumber,
                project_status = Building.Project.ProjectStatus,
                project_issue_date = Building.Project.IssueDate,
                client_name = Building.Project.ClientName,
                building_name = string.IsNullOrEmpty(Building.Project.BuildingName) ? "Building Name" : Building.Project.BuildingName
            };
        }

        private DashboardSnapshotObject GetDashboard()
        {
            // Only FPWallSurfaceModel surfaces take part; other analytical surface types never
            // reach the dashboard.
            var surafaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList();

            // Glazing, daylighting, shading and U-value are averages over the wall surfaces,
            // weighted by each surface's Area. Shading first reduces each surface's
            // ShadingPercentage values to their mean and skips surfaces that have none. Heat gain
            // skips surfaces without HeatGain and uses WeightedHeatGain, keyed by each surface's
            // space ElementId and PerimeterZone instead of by area.
            return new DashboardSnapshotObject()
            {
                percentage_glazing = surafaces
                    .WeightedAverage(i => i.PercentageGlazing, j => j.Area),

                heat_gain = surafaces
                    .Where(i => i.HeatGain != null)
                    .WeightedHeatGain(i => i.HeatGain.YearlyAverage, j => j.Space.Id.ElementId, k => k.PerimeterZone),

                daylighting = surafaces
                    .WeightedAverage(i => i.Daylighting, j => j.Area),

                percentage_shading = surafaces
                    .Where(i => i.ShadingPercentage != null)
                    .WeightedAverage(i => i.ShadingPercentage.Average(s => s.Value), j => j.Area),

                u_value = surafaces
                    .WeightedAverage(i => i.Performance, j => j.Area),

            };
        }

        private SurfaceDataSnapshotObject GetSurfacesData()
        {
            var surfaces = GetSurfaces();

            // Openings are gathered from every surface's opening_objects and deduplicated by dbId,
            // so an opening listed under more than one surface appears once in the top-level list.
            var surfaceData = new SurfaceDataSnapshotObject()
            {
                surfaces = surfaces,
                openings = surfaces.SelectMany(i => i.opening_objects).DistinctByItem(s => s.dbId).ToList(),
                hosts = GetHosts().ToList()
            };

            return surfaceData;
        }

        private List<SurfaceSnapshotObject> GetSurfaces()
        {
            var surfaceData = new List<SurfaceSnapshotObject>();

            var walls = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();

            foreach (var surface in walls)
            {
                // A surface with null SurfaceElements gets an empty openings list, so both
                // openings and opening_objects below are empty rather than null.
                var openings = surface.SurfaceElements != null ? GetSurfaceOpenings(surface).ToList() : new List<OpeningSnapshotObject>();

                // areaGlazed is Area * PercentageGlazing / 100, so 20 at 40 gives 8. Both
                // transmittances are area-weighted over elements with VisualLightTransmittance
                // above zero, and are 0 when SurfaceElements is null. hostId picks the wall with
                // the smallest Coverage, because OrderBy sorts ascending; with no walls it is the
                // string "null", and hosts is a list holding "null". facade_id is just the number
                // when the friendly name is exactly "Facade", so Facade 3 gives "3" and North 2
                // gives "North 2".
                var snapShotSurface = new SurfaceSnapshotObject()
                {
                    orientation = surface.Orientation.ShortString,
                    points = new Points()
                    {
                        bottomOrigin = new Point(),
                        bottomEnd = new Point(),
                        topOrigin = new Point(),
                        topEnd = new Point(),
                    },
                    solarLoad = surface.SolarLoad.SolarLoadResults.MonthlyAverages,
                    solarLoadPeaks = surface.SolarLoad.SolarLoadResults.MonthlyPeaks,
                    shadingPercentage = GetShading(surface),
                    heatGain = surface.HeatGain?.MonthlyAverages,
                    heatGainPeaks = surface.HeatGain?.MonthlyPeaks,
                    openings = openings.Select(i => i.dbId).ToList(),
                    opening_objects = openings,
                    id = surface.Id.ElementId.ToString(),
                    area = surface.Area,
                    areaGlazed = surface.Area * surface.PercentageGlazing / 100,
                    areaOfInternalSurfaces = surface.AreaOfInternalSurfaces,
                    avgReflectanceOfIntSurfaces = 0.6,
                    percentageGlazed = surface.PercentageGlazing,
                    frittingFactor = 1,
                    solarTransmittance = surface.SurfaceElements != null ? surface.SurfaceElements
                                        .Where(i => i.Properties.VisualLightTransmittance > 0)
                                        .WeightedAverage(i => i.Properties.SolarHeatGainCoeff, j => j.Area) : 0,
                    diffuseTransmittance = surface.SurfaceElements != null ? surface.SurfaceElements
                                        .Where(i => i.Properties.VisualLightTransmittance > 0)
                                        .WeightedAverage(i => i.Properties.VisualLightTransmittance, j => j.Area) : 0,
                    thermalPerformance = surface.Performance,
                    maintenanceFactor = Building.BuildingManager.SiteLocation.MaintenanceFactor,
                    percentageFrame = 10,
                    cillHeight = surface.CillHeight,
                    headHeight = surface.HeadHeight,
                    shadingExtension = 0.001,
                    shadingSideExtension = 0.001,
                    shadingVerticalOffset = 0.1,
                    surroundingAveHeight = 0.001,
                    surroundAveDistance = 0.001,
                    altitude = surface.Altitude,
                    angleToNorth = surface.Orientation.AngleToNorth,
                    angleToFloor = surface.AngleToFloor,
                    perimeterZone = surface.PerimeterZone,
                    locked = false,
                    daylighting = surface.Daylighting,
                    verticalSkyAngle = surface.VerticalSkyAngle,
                    inclination = surface.AngleToFloor,
                    host = surface.FacadeNumber,
                    hostId = surface.Walls != null && surface.Walls.Any()
                           ? surface.Walls.OrderBy(i => i.Coverage).First().Element.Id.ElementId.ToString()
                           : "null",
                    hosts = surface.Walls != null && surface.Walls.Any() ? surface.Walls.Select(i => i.Element.Id.ElementId.ToString()).ToList() : new List<string> { "null" },
                    facade_id = surface.FacadeFriendlyName.Equals("Facade") ? surface.FacadeNumber.ToString() : $"{surface.FacadeFriendlyName} {surface.FacadeNumber}",
                    facade_name = $"{surface.FacadeFriendlyName} {surface.FacadeNumber} [{surface.Orientation.ShortString}]",
                    width = surface.Width,
                    height = surface.Height,
                    glass = GetGlassFromSurface(surface),
                    orientation_name = surface.Orientation.Name,

                };

                surfaceData.Add(snapShotSurface);
            }

            return surfaceData;
        }

        private List<double?> GetShading(FPWallSurfaceModel surface)
        {
            // Groups the shading entries by the month of their key and averages each group, giving
            // one value per month present in order of first appearance. Without shading data it
            // returns a fixed list of nulls.
            return surface.ShadingPercentage != null ? surface.ShadingPercentage
                                                            .GroupBy(i => i.Key.Month)
                                                            .Select(s => s.Average(t => (double?)t.Value)).ToList()
                   : new List<double?>() { null, null, null, null, null, null, null, null, null, null, null, null };
        }

        private IEnumerable<OpeningSnapshotObject> GetSurfaceOpenings(FPWallSurfaceModel surface)
        {
            // Only elements whose CategoryId equals one of the two listed values become openings;
            // all other surface elements are left out.
            foreach (var element in surface.SurfaceElements.Where(i => i.CategoryId == -2000014 || i.CategoryId == -2000170))
            {
                // Height and width come from the element's bounds. hostId follows the same
                // smallest-Coverage rule as the surface, but its fallback is the number -1 rather
                // than the string "null".
                yield return new OpeningSnapshotObject()
                {
                    dbId = element.Id.ElementId.ToString(),
                    familyName = element.Properties.FamilyName,
                    name = element.Properties.TypeName + "; Category : " + ((ElroRia.Utils.Enums.BuiltInCategoryEnum)element.CategoryId).ToFriendlyName(),
                    glass_id = element.Properties.TypeId.ToString(),
                    analytic_construction = element.Properties.AnalyticalPropertiesName,
                    height = element.GetBounds().GetElementHeight(),
                    width = element.GetBounds().GetElementWidth(),
                    area = element.Area,
                    uv = element.Properties.UValue,
                    shgc = element.Properties.SolarHeatGainCoeff,
                    vlt = element.Properties.VisualLightTransmittance,
                    thermalResistance = element.Properties.ThermalResistance,
                    thermalMass = element.Properties.ThermalMass,
                    absorbtance = element.Properties.Absorbtance,
                    roughness = element.Properties.Roughness,
                    surface_id = new List<string>() { surface.Id.ElementId.ToString() },
                    hostId = surface.Walls != null && surface.Walls.Any()
                        ? surface.Walls.OrderBy(i => i.Coverage).First().Element.Id.ElementId
                        : -1,
                };
            }
        }

        private GlassModel GetGlassFromSurface(FPWallSurfaceModel surface)
        {
            // With no surface elements, an empty GlassModel is returned instead of null.
            if (surface.SurfaceElements == null || surface.SurfaceElements.Count == 0)
            {
                return new GlassModel();
            }

            // Only the first glazing element is used, so a surface with several glazing types is
            // described by whichever comes first.
            var element = surface.SurfaceElements.FirstOrDefault(i => i is FPGlazingElementModel);

            if (element == null)
            {
                return new GlassModel();
            }

            // The single SHGC value is sent as one entry at angle 0, and the regions and vendor
            // lists stay empty.
            return new GlassModel()
            {
                _id = element.Id.ElementId.ToString(),
                regions = new List<string>(),
                vendor = new List<Vendor>(),
                name = element.Properties.FamilyName,
                description = element.Properties.TypeName,
                uv = element.Properties.UValue,
                vlt = element.Properties.VisualLightTransmittance,
                shgc = new List<DorneVex.Model.Shgc>() { new DorneVex.Model.Shgc { angle = 0, value = element.Properties.SolarHeatGainCoeff } },
                opening_type = "FixedWindow",
                epd = false,
                _v = 0
            };
        }

        private IEnumerable<HostShapshotObject> GetHosts()
        {
            var surfaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();

            // Collects wall elements across all surfaces and deduplicates them by UniqueId, so a
            // wall hosting several surfaces is sent once. Elements that are not FPWallElementModel
            // are dropped.
            var walls = surfaces.Where(i => i.Walls != null).SelectMany(i => i.Walls).Select(w => w.Element).DistinctByItem(i => i.Id.UniqueId).OfType<FPWallElementModel>();

            foreach (var element in walls)
            {
                // surface_id lists every analytical surface the wall reports, and is an empty list
                // when that collection is null.
                yield return new HostShapshotObject()
                {
                    dbId = element.Id.ElementId.ToString(),
                    area = element.Area,
                    name = element.Properties.TypeName,
                    thermalPerformance = element.Properties.UValue,
                    surface_id = element.AnalyticalSurfaces != null ? element.AnalyticalSurfaces.Select(s => s.Id.ElementId.ToString()).ToList() : new List<string>()
                };
            }
        }
    }
}
