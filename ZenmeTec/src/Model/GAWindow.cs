/*
 * Models one glazed unit read from a Revit family instance. The main constructor records its id,
 * names, opening dimensions and type label, then loads saved solar-gain and light-transmission
 * factors keyed by family symbol name plus instance name. LayeredFace components supply the
 * glazed, solid and frame areas. GetZones turns each zoned component into a GAZoneOverview and
 * relays that overview's events through PropertyChanged, HighlightingChanged, ShowZone and
 * UpdateDashboard. OverallUValue picks one of two heat-loss sums from the shared options and
 * divides it by the opening area. Zones starts empty and only GetZones adds to it, so frame area
 * and both U-value paths depend on GetZones having run.
 */
using DorneVex.Utils.Attributes;
using Common_Revit;
using DorneVex_22.Enums;
using DorneVex.UserControls;
using ZenmeTec.Persistance;
using ZenmeTec.Utils.AppSettings;
using ZenmeTec.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NLog;
using Autodesk.Revit.DB;

namespace ZenmeTec.Model
{
    [Logger]
    public class GAWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Display labels that SetGlazingUnitType maps the GlazingUnitType enum to; the
        /// GlazingUnitType string property always holds one of these or an empty string.
        /// </summary>
        public const string WINDOW = "Window";
        public const string CURTAIN_WALL_PANEL = "Curtain Wall Panel";
        public const string CURTAIN_WALL_SUB_PANEL = "Curtain Wall Sub-panel";
        private const string INVALID_GEOMETRY = "No geometry returned for this Family instance";

        private double _overallUValue;
        /// <summary>
        /// Holds the delegate added in Subscribe so that UnSubscribe can remove the same instance;
        /// every Subscribe call replaces it.
        /// </summary>
        private GAMaterial.MaterialAssignedHandler _materialAssignedHandler;
        /// <summary>
        /// Backing values for SHGC and VLT. The setters keep them within 0..1.
        /// PopulateSHGCandVLTValues writes them directly, which skips the save step inside the
        /// setters.
        /// </summary>
        private double _shgc;
        private double _vlt;
        private NLog.Logger _log;
        /// <summary>
        /// Holds one overview per zoned component and is filled only by GetZones. Zones returns
        /// this same list, not a copy.
        /// </summary>
        private List<GAZoneOverview> _zones = new List<GAZoneOverview>();

        public event PropertyChangedEventHandler PropertyChanged;
        public List<GAWindow> ChildUnits { get; } = new List<GAWindow>();

        /// <summary>
        /// Builds a unit for a real element. Components starts empty and AllComponents is not set
        /// here, so AllComponents must be assigned before Materials or either U-value path is read.
        /// PopulateSHGCandVLTValues runs last because its key is FamilySymbolName plus
        /// InstanceName, which must already be set.
        /// </summary>
        public GAWindow(ElementId id, string instanceName, string familySymbolName, GlazingUnitType type, OpeningDimension opeDims)
        {

            _log = LogManager.GetCurrentClassLogger();
            Id = id;
            Components = new List<LayeredFace>();
            InstanceName = instanceName;
            FamilySymbolName = familySymbolName;
            OpeningDims = opeDims;
            GlazingUnitType = SetGlazingUnitType(type);
            PopulateSHGCandVLTValues();
        }

        /// <summary>
        /// Builds a placeholder with the invalid element id and the invalid-geometry label; it sets
        /// no names, opening dimensions or saved factors.
        /// </summary>
        public GAWindow(GlazingUnitType invalidType)
        {
            Id = ElementId.InvalidElementId;
            GlazingUnitType = SetGlazingUnitType(invalidType);
            Orientation = Orientation.Invalid();
            Components = new List<LayeredFace>();
            AllComponents = new List<LayeredFace>();
        }

        /// <summary>
        /// Returns a new placeholder on every read, so two reads never give the same object.
        /// </summary>
        public static GAWindow Invalid
        {
            get
            {
                return new GAWindow(Model.GlazingUnitType.Invalid);
            }
        }

        /// <summary>
        /// Distinct materials across AllComponents, taking the first material seen for each name,
        /// so two materials with the same name count once. For example, faces using glass, glass
        /// and aluminium yield two entries.
        /// </summary>
        public List<GAMaterial> Materials
        {
            get
            {
                return AllComponents
                    .GroupBy(m => m.Material.Name)
                    .Select(group => group.First().Material)
                    .ToList();
            }
        }

        public List<GAZoneOverview> Zones
        {
            get
            {
                return _zones;
            }
        }

        public OpeningDimension OpeningDims { get; set; }

        /// <summary>
        /// The same opening area converted into Revit internal units through RevitConvert;
        /// OpeningArea itself is in m2, as the log lines label it.
        /// </summary>
        public double OpeningArea_Imperial { get { return RevitConvert.ConvertToInternalUnits(OpeningArea, RevitUnitType.Area); } }

        /// <summary>
        /// Treats a zero or negative dimension area as 0. TotalExposedArea returns the same area
        /// without this clamp.
        /// </summary>
        public double OpeningArea
        {
            get
            {
                if (OpeningDims.Area > 0)
                {
                    return OpeningDims.Area;
                }
                return 0;
            }
        }

        public Orientation Orientation { get; set; }
        public ElementId Id { get; set; }

        public string IdString
        {
            get
            {
                return Id.IntegerValue.ToString();
            }
        }
        public ElementId HostId { get; set; }

        /// <summary>
        /// Returns the raw dimension area without clamping; it is the divisor for the
        /// vision-glazing percentage.
        /// </summary>
        public double TotalExposedArea
        {
            get
            {
                return OpeningDims.Area;
            }
        }
        /// <summary>
        /// Sums the exposed area of faces whose material is in the glazed-unit category and is not
        /// excluded; it is the divisor for both weighted-average factors.
        /// </summary>
        public double TotalGlazedPanelArea
        {
            get
            {
                if (Components != null)
                {
                    return Components
                        .Where(c => !c.MaterialExcluded && c.Material.Category == Constants.MaterialCategory.GlazedUnit)
                        .Sum(c => c.ExposedArea);
                }
                return 0;
            }
        }
        /// <summary>
        /// Adds only the solid zones of each component and skips components that have none; a
        /// component with solid zones of 0.4 and 0.6 m2 adds 1.0.
        /// </summary>
        public double TotalSolidPanelArea
        {
            get
            {
                if (Components != null)
                {

                    double solidPanelArea = 0;
                    IEnumerable<List<GAZone>> selectedZones = Components
                        .Where(z => z.Zones.Any(pz => pz.IsSolid))
                        .Select(c => c.Zones);

                    foreach (List<GAZone> zoneList in selectedZones)
                    {
                        double sum = zoneList.Where(z => z.IsSolid).Sum(a => a.Area);
                        solidPanelArea += sum;
                    }

                    return solidPanelArea;
                }
                return 0;
            }
        }
        /// <summary>
        /// Frame area is the part of the opening that the zones do not cover, floored at 0. A 2.0
        /// m2 opening with zones totalling 1.6 gives 0.4, and zones totalling 2.1 give 0 rather
        /// than -0.1. Before GetZones runs, the whole opening counts as frame.
        /// </summary>
        public double TotalFrameArea
        {
            get
            {
                double area = 0;

                double zonesArea = Zones.Sum(z => z.Area);

                area = OpeningArea - zonesArea;

                area = area > 0 ? area : 0;

                return area;
            }
        }

        /// <summary>
        /// Frame share as a percentage of the raw opening area: 0.4 of 2.0 m2 gives 20.
        /// </summary>
        public double TotalPercentageFrame
        {
            get
            {
                return (TotalFrameArea / OpeningDims.Area) * 100;
            }
        }

        /// <summary>
        /// Reads the calculation basis from the shared options on every get, so changing the option
        /// alters the next value read. The default basis uses each zone's EOP totals; any other
        /// basis uses each zone's psi results.
        /// </summary>
        public double OverallUValue
        {
            get
            {
                if (FPOptionsBase<GAOptions>.Instance.Options.CalculationBasis == GAOptionsModel.Default)
                {
                    return GetOverallUValue_WeightedArea();
                }
                else
                {
                    return GetOverallUValue_LinearHeatLoss();
                }
            }
        }

        /// <summary>
        /// Divides by 5.678263, the factor the result log uses to turn W/m2 K into BTU/hr ft2; a
        /// metric 1.4 gives about 0.247.
        /// </summary>
        public double OverallUValue_Imperial
        {
            get
            {
                return OverallUValue / Constants.Analysis.IMPERIAL_CONV_CONST;
            }
        }

        /// <summary>
        /// Takes the reciprocal of the metric U-value and scales it by the same factor: a U of 2.0
        /// gives 0.5 * 5.678263, about 2.84.
        /// </summary>
        public double OverallRValue_Imperial
        {
            get
            {
                return (1 / OverallUValue) * Constants.Analysis.IMPERIAL_CONV_CONST;
            }
        }


        /// <summary>
        /// Only a value that differs from the stored one is accepted. It is clamped to 0..1 and
        /// then saved, so 1.3 is stored as 1 and -0.2 as 0.
        /// </summary>
        public double SHGC
        {
            get
            {
                return _shgc;
            }
            set
            {
                if (_shgc != value)
                {
                    _shgc = ValidateFactor(value);
                    SaveSHGandVLTValues();
                }
            }
        }

        /// <summary>
        /// Area-weighted mean of each glazed face's SHG. Faces of 1 m2 at 0.4 and 3 m2 at 0.6 give
        /// (0.4 + 1.8) / 4 = 0.55. The faces are picked by IsGlazed, while the divisor uses the
        /// glazed-unit category and the exclusion flag. With no glazing, 0/0 gives NaN, which is
        /// returned as 0.
        /// </summary>
        public double SHGC_WeightedAve
        {
            get
            {
                IEnumerable<LayeredFace> glazedUnits = Components.Where(c => c.Material.IsGlazed);
                double sumProps = 0;

                foreach (LayeredFace unit in glazedUnits)
                {
                    sumProps += unit.ExposedArea * unit.Material.SHG;

                }
                var aveProp = sumProps / TotalGlazedPanelArea;
                return double.IsNaN(aveProp) ? 0 : aveProp;
            }
        }

        /// <summary>
        /// Uses the same weighting as SHGC_WeightedAve, but over each glazed material's analytical
        /// vlt value.
        /// </summary>
        public double VLT_WeightedAve
        {
            get
            {
                IEnumerable<LayeredFace> glazedUnits = Components.Where(c => c.Material.IsGlazed);
                double sumProps = 0;

                foreach (LayeredFace unit in glazedUnits)
                {
                    sumProps += unit.ExposedArea * unit.Material.AnalyticalProperty.vlt;

                }
                var aveProp = sumProps / TotalGlazedPanelArea;
                return double.IsNaN(aveProp) ? 0 : aveProp;

            }
        }

        /// <summary>
        /// Clamped and saved the same way as SHGC; either setter writes both factors together.
        /// </summary>
        public double VLT
        {
            get
            {
                return _vlt;
            }
            set
            {
                if (_vlt != value)
                {
                    _vlt = ValidateFactor(value);
                    SaveSHGandVLTValues();
                }
            }
        }
        public double TotalExposedArea_Imperial { get { return RevitConvert.ConvertToInternalUnits(TotalExposedArea, RevitUnitType.Area); } }
        /// <summary>
        /// Faces that feed the area, zone and frame calculations. AllComponents, which callers
        /// assign, feeds only Materials and therefore the material validation.
        /// </summary>
        public List<LayeredFace> Components { get; private set; }
        public List<LayeredFace> AllComponents { get; set; }
        public string InstanceName { get; set; }
        public string FamilySymbolName { get; set; }
        public string GlazingUnitType { get; private set; }
        /// <summary>
        /// Latest id strings received from a zone overview, or null after ClearHighlighting.
        /// HighlightingChanged is raised after every change so that listeners can read this
        /// property.
        /// </summary>
        public List<string> HighlightedIdStrings { get; private set; }
        public Action HighlightingChanged;


        /// <summary>
        /// Builds one overview per component that has zones, merging saved zone data by matching
        /// zone ids. Invalid zones are logged and left out of the overview. Each problem material
        /// name is collected once across all faces and shown in a single error box after the loop.
        /// It only appends to Zones and never clears it.
        /// </summary>
        internal void GetZones(NLog.Logger log)
        {
            // Loaded once per call, so every zone is matched against the same saved set.
            var tempZones = Persistance.PersistenceUtils.LoadZones();

            var glazedComponents = Components.Where(c => c.Zones.Count > 0);

            List<string> materialsToLog = new List<string>();

            foreach (LayeredFace unit in glazedComponents)
            {
                List<GAZone> zoneOverviews = new List<GAZone>();

                // Names of all zones on this face, including invalid ones; each zone's neighbour
                // list is taken from these.
                List<string> zoneNames = unit.Zones.Select(z => z.Name).ToList();

                // Groups the invalid zones by material name, so a face with several bad zones of
                // one material adds that name only once.
                var invalidZones = unit.Zones.Where(z => !z.IsValid())
                    .GroupBy(zg => zg.LayeredMaterial.Material.Name);

                if (invalidZones.Count() > 0)
                {
                    foreach (var zone in invalidZones)
                    {
                        // materialsToLog spans all faces, so a material that is bad on two faces
                        // is logged and listed only once.
                        if (!materialsToLog.Contains(zone.Key))
                        {
                            materialsToLog.Add(zone.Key);
                            log.Error("Frame-like polygons detected for material " + zone.Key);

                        }
                    }
                }

                foreach (GAZone zone in unit.Zones)
                {
                    if (!zone.IsValid())
                    {
                        log.Error("Frame-like polygons detected.. Skipping zone");
                        continue;

                    }
                    TempZone tmpZone = new TempZone();


                    // A zone's neighbours are all the other zone names on the same face; any zone
                    // sharing this zone's name is also left out.
                    zone.SetNeighbours(zoneNames.Where(zn => zn != zone.Name).ToList());

                    // A saved record with the same id overwrites this zone's data through
                    // UpdateZone. The zone is added to the overview whether or not a record
                    // matches.
                    if (tempZones.Any(zn => zn.Id == zone.Id))
                    {
                        tmpZone = tempZones.Where(zn => zn.Id == zone.Id).Select(zn => zn).FirstOrDefault();

                        if (tmpZone != null)
                        {
                            zone.UpdateZone(tmpZone);
                        }
                        zoneOverviews.Add(zone);
                    }
                    else
                    {
                        zoneOverviews.Add(zone);
                    }
                }


                // The overview is titled by the face's material name. Its events are wired before
                // it joins Zones, so later edits reach this unit.
                var overView = new GAZoneOverview(unit.MaterialName, zoneOverviews);

                overView.OnZoneOverviewChanged += ZoneOverviewChanged;
                overView.HighlightsStringChanged += OnZoneHighlightingStringChanged;
                overView.ShowZone += OnShowZone;

                Zones.Add(overView);
            }

            // Shows one message box after the loop listing every distinct problem material,
            // instead of one box per zone.
            if (materialsToLog.Count > 0)
            {
                CustomMessageBox.Show("At least one material categorised as a panel does not read as a single panel. Please check the material, re-categorise as frame, exclude or revise the family first. Problem material(s):\n" + string.Join(", ", materialsToLog),
                    "Performance zone error", DorneVex.Enums.CustomMessageBoxTypeEnum.Error, null);
            }

            // Raised once at the end so that bindings see all the new overviews together.
            OnPropertyChanged("Zones");

        }
        /// <summary>
        /// Vision-glazing area as a percentage of the raw opening area: 0.9 of 1.5 m2 gives 60.
        /// </summary>
        internal double GetPercentageVisionGlazing()
        {
            return GetVisionGlazingArea() / TotalExposedArea * 100;
        }
        /// <summary>
        /// Sums each overview's glazed vision area; the result is 0 while Zones is empty.
        /// </summary>
        internal double GetVisionGlazingArea()
        {
            double area = 0;

            foreach (GAZoneOverview zone in Zones)
            {
                area += zone.GetGlazedVisionArea();
            }
            return area;
        }

        /// <summary>
        /// Stores the overview's id list before raising HighlightingChanged, so handlers read the
        /// new list.
        /// </summary>
        private void OnZoneHighlightingStringChanged(List<string> obj)
        {
            HighlightedIdStrings = obj;
            HighlightingChanged?.Invoke();
        }
        public Action<ZoneVM> ShowZone;

        /// <summary>
        /// Forwards a zone request from any overview to the ShowZone delegate; nothing happens when
        /// it is unset.
        /// </summary>
        private void OnShowZone(ZoneVM vm)
        {
            ShowZone?.Invoke(vm);
        }

        public Action UpdateDashboard;

        /// <summary>
        /// Any change in a zone overview can alter both U-value properties and the zone list, so
        /// all three are raised before UpdateDashboard is called.
        /// </summary>
        private void ZoneOverviewChanged()
        {
            OnPropertyChanged("OverallUValue");
            OnPropertyChanged("OverallUValue_Imperial");
            OnPropertyChanged("Zones");
            UpdateDashboard.Invoke();
        }

        /// <summary>
        /// Writes each overview name and its zones' names and ids at debug level; a null logger
        /// writes nothing.
        /// </summary>
        private void LogZones(NLog.Logger log)
        {
            foreach (GAZoneOverview zone in Zones)
            {
                log?.Debug("Zone overview " + zone.Name);
                foreach (GAZone z in zone.Zones)
                {
                    log?.Debug("Zone " + z.Name + ", id: " + z.Id);

                }

            }
        }


        /// <summary>
        /// Loads the saved factors for the family symbol name plus instance name, with result[0] as
        /// SHGC and result[1] as VLT. When nothing is saved, both become 0 and a save is attempted.
        /// That save writes only positive values, so with no glazed components nothing is stored.
        /// </summary>
        public void PopulateSHGCandVLTValues()
        {
            if (FamilySymbolName != string.Empty)
            {
                var result = Persistance.PersistenceUtils.LoadSHGCandVLTValues(Constants.ModelName, FamilySymbolName + InstanceName);

                if (result != null)
                {
                    _shgc = result[0];
                    _vlt = result[1];
                }
                else
                {
                    _shgc = 0;
                    _vlt = 0;
                    SaveSHGandVLTValues();
                }
            }
        }

        /// <summary>
        /// Relabels the unit as a curtain wall panel; only the display string changes.
        /// </summary>
        public void SetGlazedUnitTypeToCWPanel()
        {
            GlazingUnitType = SetGlazingUnitType(Model.GlazingUnitType.CurtainWallPanel);
        }


        /// <summary>
        /// Overrides the dimension area under this instance's name, then raises the properties
        /// derived from that area so bound views refresh.
        /// </summary>
        internal void OverrideOpeningArea(double value)
        {
            OpeningDims.OverrideArea(InstanceName, value);
            OnPropertyChanged("TotalExposedArea");
            OnPropertyChanged("TotalExposedArea_Imperial");
            OnPropertyChanged("TotalPercentageFrame");
            OnPropertyChanged("OverallUValue");
            OnPropertyChanged("OverallUValue_Imperial");

        }

        /// <summary>
        /// Writes only when both values are positive. The explicit SHGC and VLT are tried first,
        /// then the area-weighted averages from the glazed faces. With SHGC 0.4 and VLT 0, the
        /// weighted pair is tried instead, so a single explicit value is never stored on its own.
        /// </summary>
        private void SaveSHGandVLTValues()
        {
            if (FamilySymbolName != string.Empty)
            {
                if (_shgc > 0 && _vlt > 0)
                {
                    PersistenceUtils.SaveSHGandVLTValues(Constants.ModelName, FamilySymbolName + InstanceName, _shgc, _vlt);

                }
                else if (SHGC_WeightedAve > 0 && VLT_WeightedAve > 0)
                {
                    PersistenceUtils.SaveSHGandVLTValues(Constants.ModelName, FamilySymbolName + InstanceName, SHGC_WeightedAve, VLT_WeightedAve);

                }
            }
        }

        /// <summary>
        /// Clamps into 0..1: 0.35 stays, -0.1 becomes 0 and 1.2 becomes 1. NaN fails both tests and
        /// becomes 1.
        /// </summary>
        private double ValidateFactor(double value)
        {
            if (value >= 0 && value <= 1)
            {
                return value;
            }
            else if (value < 0)
            {
                return 0;
            }
            return 1;
        }

        private void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Maps the enum to its display label; any value not listed gives an empty string.
        /// </summary>
        private string SetGlazingUnitType(GlazingUnitType type)
        {
            switch (type)
            {
                case Model.GlazingUnitType.Window:
                    return WINDOW;
                case Model.GlazingUnitType.CurtainWallPanel:
                    return CURTAIN_WALL_PANEL;
                case Model.GlazingUnitType.SubPanel:
                    return CURTAIN_WALL_SUB_PANEL;
                case Model.GlazingUnitType.Invalid:
                    return INVALID_GEOMETRY;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns 0 when any material fails validation. Each zone adds its COP U-value times its
        /// COP area, plus its EOP totals. Each frame-category face adds an equal share of
        /// TotalFrameArea times its U-value. The sum is then divided by the raw opening area. Zones
        /// giving 2.0 and two frame faces of U 5 sharing 0.4 m2 give (2.0 + 2.0) / 2.0 = 2.0 for a
        /// 2.0 m2 opening.
        /// </summary>
        private double GetOverallUValue_WeightedArea()
        {
            if (!MaterialsAreValidated()) return 0;

            double uValue = 0;

            _log?.Debug("\n");
            _log?.Debug("*** GetOverallUValue_WeightedArea() ElementId: " + Id.IntegerValue.ToString() + "Opening Area: " + OpeningDims.Area.ToString() + " m2 ***");
            _log?.Debug("\n");

            _log?.Debug("");
            _log?.Debug("zone overview: ");

            double zoneOverviewTotal = 0;

            foreach (GAZoneOverview zoneOverview in Zones)
            {
                _log?.Debug("\t" + zoneOverview.Name + " overview, area: " + zoneOverview.Area.ToString() + " m2");
                _log?.Debug("\trunning total " + zoneOverviewTotal.ToString());
                _log?.Debug("");

                foreach (GAZone zone in zoneOverview.Zones)
                {
                    double zoneCOPTotals = zone.U_ValueCOP * zone.AreaCOP;
                    double zoneEOPTotals = zone.GetEOPTotals(_log);

                    _log?.Debug("");
                    _log?.Debug("\t\t" + zone.Name);
                    _log?.Debug("\t\tu-value COP: " + zone.U_ValueCOP.ToString() + ", COP area: " + zone.AreaCOP.ToString() + " m2");
                    _log?.Debug("\t\tzone COP result: " + zoneCOPTotals.ToString() + ", EOP result: " + zoneEOPTotals.ToString());
                    zoneOverviewTotal += zoneCOPTotals;
                    zoneOverviewTotal += zoneEOPTotals;
                    _log?.Debug("\t\trunning total: " + zoneOverviewTotal.ToString());
                }
            }

            _log?.Debug("");
            _log?.Debug("zone results: " + zoneOverviewTotal.ToString());

            double frameOverviewTotal = 0;

            // Frame, mullion, transom and divider faces all count as frame; faces in any other
            // category add nothing to the frame sum.
            IEnumerable<LayeredFace> frameComponents = Components.Where(c => c.Material.Category == Constants.MaterialCategory.Frame
              || c.Material.Category == Constants.MaterialCategory.Mullion
              || c.Material.Category == Constants.MaterialCategory.Transom
              || c.Material.Category == Constants.MaterialCategory.Divider
              );

            // Assumption that frame is split equally over the components
            double frameComponentArea = TotalFrameArea / frameComponents.Count();

            _log?.Debug("");
            _log?.Debug("total frame area: " + TotalFrameArea.ToString() + " m2");
            _log?.Debug("assumed frame component area: " + frameComponentArea.ToString() + " m2");
            _log?.Debug("frame components:");
            _log?.Debug("");

            foreach (LayeredFace component in frameComponents)
            {
                // A material with a U-value of 0 uses 1/R instead. Validation over AllComponents
                // has already rejected any non-excluded material that has both at 0.
                double componentUValue = component.Material.U_Value != 0 ? component.Material.U_Value : 1 / component.Material.R_Value;
                _log?.Debug("\tcomponent: " + component.MaterialName + ", u-value: " + componentUValue.ToString());

                frameOverviewTotal += frameComponentArea * componentUValue;

                _log?.Debug("\trunning total: " + frameOverviewTotal.ToString());
                _log?.Debug("");
            }

            _log?.Debug("");
            _log?.Debug("zone results: " + zoneOverviewTotal.ToString() + ", frame results: " + ", opening area: " + OpeningDims.Area.ToString());

            uValue = (zoneOverviewTotal + frameOverviewTotal) / OpeningDims.Area;

            _log?.Debug($"RESULT: Metric: {uValue:f3} W/m2 K ; Imperial: {(uValue / Constants.Analysis.IMPERIAL_CONV_CONST):f3} BTU/hr ft2");

            return uValue;
        }

        /// <summary>
        /// Fails when any material is uncategorised, or when a non-excluded material has neither a
        /// U nor an R value. The check runs on Materials, which is built from AllComponents.
        /// </summary>
        private bool MaterialsAreValidated()
        {
            if (Materials.Any(m => m.Category == Constants.MaterialCategory.None))
                return false;


            if (Materials.Any(m => m.Category != Constants.MaterialCategory.Excluded && m.U_Value == 0 && m.R_Value == 0))
                return false;

            return true;
        }

        /// <summary>
        /// Follows the same structure as the weighted-area path, but each zone adds its COP U-value
        /// times its full area, plus the psi results from its boundaries. Frame faces are handled
        /// the same way, and the sum is divided by the raw opening area.
        /// </summary>
        private double GetOverallUValue_LinearHeatLoss()
        {
            double uValue = 0;

            if (!MaterialsAreValidated()) return uValue;

            _log?.Debug("\n");
            _log?.Debug("*** GetOverallUValue_LinearHeatLoss() ElementId: " + Id.IntegerValue.ToString() + "Opening Area: " + OpeningDims.Area.ToString() + " m2 ***");
            _log?.Debug("\n");

            _log?.Debug("");
            _log?.Debug("zone overview: ");

            double zoneOverviewTotal = 0;

            foreach (GAZoneOverview zoneOverview in Zones)
            {
                _log?.Debug("\t" + zoneOverview.Name + " overview, area: " + zoneOverview.Area.ToString() + " m2");
                _log?.Debug("\trunning total " + zoneOverviewTotal.ToString());
                _log?.Debug("");

                foreach (GAZone zone in zoneOverview.Zones)
                {
                    double zoneCOPTotals = zone.U_ValueCOP * zone.Area;
                    double boundaryPsiResultTotals = zone.GetPsiResults(_log);

                    _log?.Debug("");
                    _log?.Debug("\t\t" + zone.Name);
                    _log?.Debug("\t\tu-value COP: " + zone.U_ValueCOP.ToString() + ", zone area: " + zone.Area.ToString() + " m2");
                    _log?.Debug("\t\tzone COP result: " + zoneCOPTotals.ToString() + ", boundary psi result total: " + boundaryPsiResultTotals.ToString());
                    zoneOverviewTotal += zoneCOPTotals;
                    zoneOverviewTotal += boundaryPsiResultTotals;
                    _log?.Debug("\t\trunning total: " + zoneOverviewTotal.ToString());
                }
            }

            _log?.Debug("");
            _log?.Debug("zone results: " + zoneOverviewTotal.ToString());

            double frameOverviewTotal = 0;

            IEnumerable<LayeredFace> frameComponents = Components.Where(c => c.Material.Category == Constants.MaterialCategory.Frame
              || c.Material.Category == Constants.MaterialCategory.Mullion
              || c.Material.Category == Constants.MaterialCategory.Transom || c.Material.Category == Constants.MaterialCategory.Divider);

            // Assumption that frame is split equally over the components
            double frameComponentArea = TotalFrameArea / frameComponents.Count();

            _log?.Debug("");
            _log?.Debug("total frame area: " + TotalFrameArea.ToString() + " m2");
            _log?.Debug("assumed frame component area: " + frameComponentArea.ToString() + " m2");
            _log?.Debug("frame components:");
            _log?.Debug("");

            foreach (LayeredFace component in frameComponents)
            {
                double componentUValue = component.Material.U_Value != 0 ? component.Material.U_Value : 1 / component.Material.R_Value;
                _log?.Debug("\tcomponent: " + component.MaterialName + ", u-value: " + componentUValue.ToString());

                frameOverviewTotal += frameComponentArea * componentUValue;

                _log?.Debug("\trunning total: " + frameOverviewTotal.ToString());
                _log?.Debug("");
            }

            _log?.Debug("");
            _log?.Debug($"zone results: {zoneOverviewTotal}, frame results: {frameOverviewTotal}, opening area: {OpeningDims.Area}");

            uValue = (zoneOverviewTotal + frameOverviewTotal) / OpeningDims.Area;

            _log?.Debug($"RESULT: Metric: {uValue:f3} W/m2 K ; Imperial: {(uValue / Constants.Analysis.IMPERIAL_CONV_CONST):f3} BTU/hr ft2");

            return uValue;
        }

        /// <summary>
        /// Creates a fresh handler and adds it to the given material. The field keeps only the
        /// latest handler, so UnSubscribe removes that handler from whichever material it is given.
        /// </summary>
        internal void Subscribe(GAMaterial m, EventArgs e)
        {
            _materialAssignedHandler = new GAMaterial.MaterialAssignedHandler(MaterialWasAssigned);
            m.MaterialAssigned += _materialAssignedHandler;
        }

        internal void UnSubscribe(GAMaterial m, EventArgs e)
        {
            if (_materialAssignedHandler != null)
            {
                m.MaterialAssigned -= _materialAssignedHandler;
            }
        }

        /// <summary>
        /// Only an assignment that leaves the material assigned refreshes the U-value and frame
        /// properties; an unassignment raises nothing.
        /// </summary>
        private void MaterialWasAssigned(GAMaterial m, EventArgs e)
        {
            if (m.IsAssigned)
            {

                OnPropertyChanged("OverallUValue");
                OnPropertyChanged("OverallUValue_Imperial");
                OnPropertyChanged("TotalFrameArea");
                OnPropertyChanged("TotalPercentageFrame");
            }
        }

        /// <summary>
        /// A null list tells listeners that no zone ids are highlighted.
        /// </summary>
        internal void ClearHighlighting()
        {
            HighlightedIdStrings = null;
            HighlightingChanged?.Invoke();
        }
    }
}
