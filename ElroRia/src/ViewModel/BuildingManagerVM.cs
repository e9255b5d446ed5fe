/*
 * Lets the user choose site location, terrain type, usage dates, hours and working week, then runs
 * the building calculator and summarises shading per facade. The date and hour setters check each
 * against its partner, so InitBuildingManagerData must set the "to" values before the "from"
 * values. AnalyzeBuilding writes the chosen hours into the model and subscribes to the
 * calculator's shading event; ShadingCalculationDone unsubscribes and builds the facade summary.
 * BuildingCalculated saves the model to the permanent cache after a successful run, and GetModel
 * restores it in the next session. OnActivated rebuilds the same summary from the shading values
 * already stored on the walls.
 */
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorneVex.Extensions;
using DorneVex.Base;

namespace ElroRia.ViewModel
{
   public class BuildingManagerVM : ActivatorBaseVM
   {
      #region Fields (13)

      /// <summary>
      /// Never assigned in this class, yet AnalyzeBuilding dereferences it, so it must be set (it
      /// is protected) before that command runs.
      /// </summary>
      protected Utils.BuildingAnalyze.BuildingCalculator _buildingCalculator;

      private FPBuildingManagerModel _buildingManager;
      private int _timeFrom;
      private DateTime _dateFrom;
      private int _timeTo;
      private DateTime _dateTo;
      private CalculationProgressVM _calculationProgress;

      private bool _continueSetupAvailable;
      private bool _calculateAvailable;
      private bool _calculateShading;
      private bool _solarLoadsAvailable;
      private bool _shadingAvailable;
      private List<ShadingFacadeItemObject> _shadingResults;

      #endregion Fields

      #region Properties (20)

      public FPBuildingManagerModel BuildingManager
      {
         get { return _buildingManager; }
         set
         {
            _buildingManager = value;
            OnPropertyChanged(() => BuildingManager);
         }
      }

      public List<SiteLocationObject> SiteLocations { get; private set; }

      public List<TerrainTypeObject> TerrainTypes { get; private set; }

      /// <summary>
      /// A new 0–23 list is built on every read; TimesTo offers 1–24, so any start hour has at
      /// least one later end hour.
      /// </summary>
      public List<int> TimesFrom
      {
         get { return GetTimesFrom(); }
      }

      public int TimeFrom
      {
         get { return _timeFrom; }
         set
         {
            // A rejected value shows a warning and leaves the field and the change notification
            // untouched.
            if (value >= TimeTo)
            {
               MessageBox.Show(Resources.BuildingUsageTimeWarning, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
               return;
            }
            _timeFrom = value;
            OnPropertyChanged(() => TimeFrom);
         }
      }
      public DateTime DateFrom
      {
         get { return _dateFrom; }
         set
         {
            // Only the date parts are compared, so start and end on the same day are allowed
            // whatever the time of day.
            if (value.Date > DateTo.Date)
            {
               MessageBox.Show(Resources.BuildingUsageDateWarning, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
               return;
            }
            _dateFrom = value;
            BuildingManager.BuildingInUseFromDate = value;
            OnPropertyChanged(() => DateFrom);
         }
      }

      public List<int> TimesTo
      {
         get { return GetTimesTo(); }
      }
      public int TimeTo
      {
         get { return _timeTo; }
         set
         {
            if (value <= TimeFrom)
            {
               MessageBox.Show(Resources.BuildingUsageTimeWarning, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
               return;
            }
            _timeTo = value;
            OnPropertyChanged(() => TimeTo);
         }
      }
      public DateTime DateTo
      {
         get { return _dateTo; }
         set
         {
            if (value.Date < DateFrom.Date)
            {
               MessageBox.Show(Resources.BuildingUsageDateWarning, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
               return;
            }
            _dateTo = value;
            BuildingManager.BuildingInUseToDate = value;
            OnPropertyChanged(() => DateTo);
         }
      }
      public CalculationProgressVM CalculationProgress
      {
         get { return _calculationProgress; }
         set
         {
            _calculationProgress = value; OnPropertyChanged(() => CalculationProgress);
         }
      }

      public bool ContinueSetupAvailable
      {
         get { return _continueSetupAvailable; }
         set
         {
            _continueSetupAvailable = value;
            OnPropertyChanged(() => ContinueSetupAvailable);
         }
      }

      public bool CalculateAvailable
      {
         get { return _calculateAvailable; }
         set
         {
            _calculateAvailable = value;
            OnPropertyChanged(() => CalculateAvailable);
         }
      }
      public bool CalculateShading
      {
         get { return _calculateShading; }
         set
         {
            _calculateShading = value;
            OnPropertyChanged(() => CalculateShading);
            // The inequality check skips redundant writes, and the null check matters in the
            // constructors, where this setter runs before the model exists.
            if (BuildingManager != null && BuildingManager.CalculateShading != value)
            {
               BuildingManager.CalculateShading = value;
            }
         }
      }

      public bool SolarLoadsAvailable
      {
         get { return _solarLoadsAvailable; }
         set
         {
            _solarLoadsAvailable = value;
            OnPropertyChanged(() => SolarLoadsAvailable);
         }
      }

      public bool ShadingAvailable
      {
         get { return _shadingAvailable; }
         set
         {
            _shadingAvailable = value;
            OnPropertyChanged(() => ShadingAvailable);
         }
      }

      public List<ShadingFacadeItemObject> ShadingResults
      {
         get { return _shadingResults; }
         set { _shadingResults = value; OnPropertyChanged(() => ShadingResults); }
      }

      public ICommand AnalyzeBuildingCommand
      {
         get
         {
            // Each read returns a new command instance wrapping the same method.
            return new DelegateCommand(AnalyzeBuilding);
         }
      }

      public ICommand IsFiveDaysCommand
      {
         get
         {
            return new DelegateCommand(isFveDays =>
            {
               // The command parameter must be a bool; the unboxing cast throws on null or any
               // other type.
               BuildingManager.IsFiveDays = (bool)isFveDays;
            });
         }
      }

      public ICommand ContinueSetupCommand
      {
         get
         {
            return new DelegateCommand(() =>
            {
               if (CalculateShading)
               {
                  // If shading was requested but the run left every wall without shading data, the
                  // flag is turned off before continuing; the setter also pushes false into the
                  // model.
                  if (Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().All(i => i.ShadingPercentage == null))
                     CalculateShading = false;
               }
               // The callback is optional and supplied by whoever hosts this view-model; the
               // button is disabled afterwards so it only fires once per successful run.
               ContinueSetup?.Invoke();
               ContinueSetupAvailable = false;
            });
         }
      }

      public Action ContinueSetup { get; set; }

      #endregion Properties

      #region Constructors (2)

      public BuildingManagerVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
         : base(buildingElements, navigatorEvents)
      {
         // Set before InitBuildingManagerData so GetModel copies it into a freshly created model;
         // a cached model then overrides it in InitBuildingManagerData.
         CalculateShading = true;
         InitBuildingManagerData();
      }

      public BuildingManagerVM()
      {
         CalculateShading = false;
         InitBuildingManagerData();
      }

      #endregion Constructors

      #region Methods (10)

      protected virtual void InitBuildingManagerData()
      {
         CalculationProgress = new CalculationProgressVM();
         SiteLocations = GetSiteLocations();
         TerrainTypes = GetTerrainTypes();
         BuildingManager = GetModel();
         // The "to" values go first: TimeFrom's setter rejects anything not below TimeTo, which
         // still holds 0, and DateFrom's setter rejects anything after DateTo, which still holds
         // DateTime.MinValue.
         TimeTo = (int)Math.Ceiling(BuildingManager.BuildingInUseToDate.TimeOfDay.TotalHours);
         DateTo = BuildingManager.BuildingInUseToDate;
         TimeFrom = BuildingManager.BuildingInUseFromDate.Hour;
         DateFrom = BuildingManager.BuildingInUseFromDate;
         CalculateShading = BuildingManager.CalculateShading;
         SolarLoadsAvailable = BuildingManager.SolarLoads != null;
         // Shading counts as available only when every wall already carries shading values, the
         // same test OnActivated uses.
         ShadingAvailable = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().All(i => i.ShadingPercentage != null);
         CalculateAvailable = true;
      }

      private FPBuildingManagerModel GetModel()
      {
         // A cached model is returned as it was saved by BuildingCalculated; only without one are
         // defaults built.
         var model = PermamentCacheManager.Instance.GetCachedModel<FPBuildingManagerModel>();
         if (model != null)
            return model;

         return new FPBuildingManagerModel()
         {
            SiteLocation = SiteLocations.First(i => i.Location == SiteLocationEnum.Urban),
            TerrainType = TerrainTypes.FirstOrDefault(),
            BuildingInUseFromDate = new DateTime(DateTime.Now.Year, 1, 1, 7, 0, 0),
            BuildingInUseToDate = new DateTime(DateTime.Now.Year, 12, 31, 18, 0, 0),
            IsFiveDays = true,
            CalculateShading = CalculateShading
         };
      }

      public virtual void AnalyzeBuilding()
      {
         // All three flags are cleared while the run is in progress; BuildingCalculated re-enables
         // calculation whatever the outcome.
         CalculateAvailable = false;
         SolarLoadsAvailable = false;
         ShadingAvailable = false;
         var dt = BuildingManager.BuildingInUseFromDate;
         // Keeps the picked day but replaces its time with the chosen hour and zero minutes, so a
         // day picked while TimeFrom is 7 becomes that day at 07:00.
         BuildingManager.BuildingInUseFromDate = new DateTime(dt.Year, dt.Month, dt.Day, TimeFrom, 0, 0);
         dt = BuildingManager.BuildingInUseToDate;
         BuildingManager.BuildingInUseToDate = TimeTo == 24 ? dt.Date.AddDays(1).AddTicks(-1) : new DateTime(dt.Year, dt.Month, dt.Day, TimeTo, 0, 0);
         Utils.BuildingAnalyze.StaticBuildingData.Building.BuildingManager = BuildingManager;
         // The handler removes itself in ShadingCalculationDone, so repeated runs do not stack
         // subscriptions.
         _buildingCalculator.ShadingCalculationDone += ShadingCalculationDone;
         CalculationProgress.Load(_buildingCalculator);
         _buildingCalculator.CalculateBuilding();
      }
      private void ShadingCalculationDone(List<ShadingSurfaceItemObject> results)
      {
         _buildingCalculator.ShadingCalculationDone -= ShadingCalculationDone;
         // Surfaces are grouped by facade; orientation is taken from the first surface in each
         // group, and each surface's mean shade percentage is weighted by its area. For surfaces
         // of area 10 and 30 with means 20 and 60, the facade gets (10·20 + 30·60) / 40 = 50.
         // Facades are listed most shaded first.
         ShadingResults = results
            .GroupBy(i => i.FacadeNumber)
            .Select(s => new ShadingFacadeItemObject()
            {
               FacadeNumber = s.Key,
               OrientationString = Utils.BuildingAnalyze.StaticBuildingData.Building.AnalyticalSurfaces.First(i => i.Id.ElementId == s.First().SurfaceId).Orientation.ShortString,
               PercentageShade = s.WeightedAverage(i => i.ShadePercentage.Average(p => p.Value),
                                                   j => j.SurfaceArea)
            }).OrderByDescending(i => i.PercentageShade).ToList();
         // ToList never returns null, so this is always true once results arrive.
         ShadingAvailable = ShadingResults != null;
      }

      protected override void OnActivated()
      {
         var walls = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();

         // The summary is dropped entirely if any wall lacks shading values; otherwise it is the
         // same area-weighted, most-shaded-first grouping, built from the walls' stored
         // percentages and areas.
         ShadingResults = walls.Any(i => i.ShadingPercentage == null) ? null :
          walls.GroupBy(i => i.FacadeNumber)
          .Select(s => new ShadingFacadeItemObject()
          {
             FacadeNumber = s.Key,
             OrientationString = Utils.BuildingAnalyze.StaticBuildingData.Building.AnalyticalSurfaces.First(i => i.Id.ElementId == s.First().Id.ElementId).Orientation.ShortString,
             PercentageShade = s.WeightedAverage(i => i.ShadingPercentage.Average(p => p.Value),
                                                 j => j.Area)
          }).OrderByDescending(i => i.PercentageShade).ToList();
         ShadingAvailable = ShadingResults != null;
         base.OnActivated();
      }
      protected override void BuildingCalculated(bool success)
      {
         base.BuildingCalculated(success);
         if (success)
         {
            // Only successful runs are cached, so a failed run never replaces the saved settings.
            PermamentCacheManager.Instance.SetCacheModel(BuildingManager);
            // Continuing setup is offered only while the base class reports onboarding.
            ContinueSetupAvailable = Onboarding;
            MessageBox.Show(Resources.DataCalculatedSuccess, Resources.Info, MessageBoxButton.OK, MessageBoxImage.Information);
         }
         else
            MessageBox.Show(Resources.CanNotCalculateData, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
         CalculateAvailable = true;
      }

      public List<SiteLocationObject> GetSiteLocations()
      {
         // A new list is built on each call, so GetModel looks up its default among fresh objects.
         return new List<SiteLocationObject>()
            {
               new SiteLocationObject(){ Name = Resources.Urban, Location = SiteLocationEnum.Urban, MaintenanceFactor = 0.92 },
               new SiteLocationObject(){ Name = Resources.Suburban, Location = SiteLocationEnum.Suburban, MaintenanceFactor = 0.96 },
               new SiteLocationObject(){ Name = Resources.Rural, Location = SiteLocationEnum.Rural, MaintenanceFactor = 0.96 },
            };
      }

      private List<TerrainTypeObject> GetTerrainTypes()
      {
         return new List<TerrainTypeObject>()
            {
               new TerrainTypeObject(){ Name = Resources.TerrainType_Open, TerrainType = TerrainTypeEnum.OPEN, Description=  Resources.TerrainType_Open_Desc },
               new TerrainTypeObject(){ Name = Resources.TerrainType_Depression, TerrainType = TerrainTypeEnum.DEPRESSION, Description=  Resources.TerrainType_Depression_Desc },
               new TerrainTypeObject(){ Name = Resources.TerrainType_SeaLake, TerrainType = TerrainTypeEnum.SEA_LAKE, Description=  Resources.TerrainType_SeaLake_Desc },
               new TerrainTypeObject(){ Name = Resources.TerrainType_City, TerrainType = TerrainTypeEnum.CITY, Description=  Resources.TerrainType_City_Desc },
               new TerrainTypeObject(){ Name = Resources.TerrainType_SouthIncline, TerrainType = TerrainTypeEnum.S_INCLINE, Description=  Resources.TerrainType_SouthIncline_Desc},
               new TerrainTypeObject(){ Name = Resources.TerrainType_WestEastIncline, TerrainType = TerrainTypeEnum.W_E_INCLINE, Description=Resources.TerrainType_WestEastIncline_Desc},
               new TerrainTypeObject(){ Name = Resources.TerrainType_Valley, TerrainType = TerrainTypeEnum.VALLEY, Description=  Resources.TerrainType_Valley_Desc},
               new TerrainTypeObject(){ Name = Resources.TerrainType_SouthValleySide, TerrainType = TerrainTypeEnum.S_VALLEY_SIDE, Description=  Resources.TerrainType_SouthValleySide_Desc},
               new TerrainTypeObject(){ Name = Resources.TerrainType_WestEastValleySide, TerrainType = TerrainTypeEnum.W_E_VALLEY_SIDE, Description=  Resources.TerrainType_WestEastValleySide_Desc},
               new TerrainTypeObject(){ Name = Resources.TerrainType_Summit, TerrainType = TerrainTypeEnum.SUMMIT, Description=  Resources.TerrainType_Summit_Desc},
            };
      }
      private List<int> GetTimesFrom()
      {
         var result = new List<int>();
         for (int i = 0; i <= 23; i++)
         {
            result.Add(i);
         }
         return result;
      }
      private List<int> GetTimesTo()
      {
         var result = new List<int>();
         for (int i = 1; i <= 24; i++)
         {
            result.Add(i);
         }
         return result;
      }

      #endregion Methods
   }
}
