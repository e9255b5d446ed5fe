/*
 * Supplies the grouping and filtering choices for a tree of a building's analytical surfaces and
 * reports every change of the current selection through SurfacesFiltered. The constructor builds
 * seven fixed groups, appends the custom groups held in the permanent cache, builds five filters,
 * gathers the surfaces' orientations and the building's levels, then creates Model with the first
 * entry of each list selected. Any property change on Model passes that Model to SurfacesFiltered.
 * The commands open CustomGroupVM through NavigationService, and when it reports DataSaved the
 * custom entries in SurfacesGroups are replaced by the saved groups.
 */
using System.Collections.Generic;
using System.Linq;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;

namespace ElroRia.ViewModel
{
    public class BuildingTreeGroupsAndFiltersVM : FPViewModelBase
    {
        #region fields

        /// <summary>
        /// Built-in groups come first, then custom ones. After a save the list is replaced as a
        /// whole rather than changed in place, so the setter raises the change notification.
        /// </summary>
        private List<SurfacesTreeGroupObject> _surfacesGroups;
        private List<SurfacesTreeFilterObject> _surfaceFilters;
        private List<Orientation> _orientations;
        private List<FPLevelModel> _levels;
        private FPBuildingTreeGroupsAndFiltersModel _model;
        #endregion
        #region properties

        public CustomGroupVM CustomGroup { get; private set; }

        public List<SurfacesTreeGroupObject> SurfacesGroups
        {
            get { return _surfacesGroups; }
            set { _surfacesGroups = value; OnPropertyChanged(() => this.SurfacesGroups); }
        }
        public List<SurfacesTreeFilterObject> SurfaceFilters
        {
            get { return _surfaceFilters; }
            set { _surfaceFilters = value; OnPropertyChanged(() => this.SurfaceFilters); }
        }
        public List<Orientation> Orientations
        {
            get { return _orientations; }
            set { _orientations = value; OnPropertyChanged(() => this.Orientations); }
        }
        public List<FPLevelModel> Levels
        {
            get { return _levels; }
            set { _levels = value; OnPropertyChanged(() => this.Levels); }
        }
        public FPBuildingTreeGroupsAndFiltersModel Model
        {
            get { return _model; }
            set { _model = value; OnPropertyChanged(() => this.Model); }
        }
        #endregion
        #region commands

        /// <summary>
        /// Each get returns a new DelegateCommand. The add and modify commands differ only in the
        /// flag passed to OpenCustomGroups.
        /// </summary>
        public System.Windows.Input.ICommand OpenCustomGroupsAddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.OpenCustomGroups(true);
                });
            }
        }
        public System.Windows.Input.ICommand OpenCustomGroupsModifyCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.OpenCustomGroups(false);
                });
            }
        }
        public System.Windows.Input.ICommand AddToGroupCommand
        {
            get
            {
                return new DelegateCommand(this.AddSurfaceToGroup);
            }
        }
        #endregion

        public System.Action<FPBuildingTreeGroupsAndFiltersModel> SurfacesFiltered { get; set; }

        public BuildingTreeGroupsAndFiltersVM()
        {
            this.SurfacesGroups = new List<SurfacesTreeGroupObject>()
            {
                 new SurfacesTreeGroupObject()
                 {
                     // Built-in groups use GroupId 0 to 6. Custom entries take their GroupId from
                     // the cache and are told apart by Group being Custom.
                     GroupId = 0,
                     GroupName = Resources.Facade_Group,
                     Group = SurfacesTreeGroupEnum.Facade
                 },
                 new SurfacesTreeGroupObject()
                 {
                    GroupId = 1,
                     GroupName = Resources.Orientation_Group,
                     Group = SurfacesTreeGroupEnum.Orientation
                 },  new SurfacesTreeGroupObject()
                 {
                    GroupId = 2,
                     GroupName = Resources.Level_Group,
                     Group = SurfacesTreeGroupEnum.Level
                 },  new SurfacesTreeGroupObject()
                 {
                    GroupId = 3,
                     GroupName = Resources.Space_Group,
                     Group = SurfacesTreeGroupEnum.Space
                 },  new SurfacesTreeGroupObject()
                 {
                    GroupId = 4,
                     GroupName = Resources.PercentageGlazing_Group,
                     Group = SurfacesTreeGroupEnum.PercentageGlazing
                 },  new SurfacesTreeGroupObject()
                 {
                    GroupId = 5,
                     GroupName = Resources.Heatgain_Group,
                     Group = SurfacesTreeGroupEnum.HeatgainGroup
                 },  new SurfacesTreeGroupObject()
                 {
                    GroupId = 6,
                     GroupName = Resources.Daylighting_Group,
                     Group = SurfacesTreeGroupEnum.Daylighting
                 },
            };

            // If the cache or its CustomGroups is null, only the seven built-in groups are
            // offered.
            FPPermamentCacheModel cache = PermamentCacheManager.Instance.GetCache();
            if (cache != null)
            {
                var customGroups = cache.CustomGroups;
                if (customGroups != null)
                {
                    foreach (var customGroup in customGroups)
                    {
                        this.SurfacesGroups.Add(new SurfacesTreeGroupObject()
                        {
                            GroupId = customGroup.Group.GroupId,
                            GroupName = customGroup.Group.GroupName,
                            Group = SurfacesTreeGroupEnum.Custom
                        });
                    }
                }
            }

            this.SurfaceFilters = new List<SurfacesTreeFilterObject>()
            {
                new SurfacesTreeFilterObject()
                {
                    FilterName = Resources.No_Filter,
                    Filter = SurfacesTreeFilterEnum.None
                },
                new SurfacesTreeFilterObject()
                {
                    FilterName = Resources.PercentageGlazing_Filter,
                     Filter = SurfacesTreeFilterEnum.PercentageGlazing
                },
                new SurfacesTreeFilterObject()
                {
                    FilterName = Resources.Area_Filter,
                     Filter = SurfacesTreeFilterEnum.Area
                },
                new SurfacesTreeFilterObject()
                {
                    FilterName = Resources.Orientation_Filter,
                     Filter = SurfacesTreeFilterEnum.Orientation
                },
                new SurfacesTreeFilterObject()
                {
                    FilterName = Resources.Level_Filter,
                     Filter = SurfacesTreeFilterEnum.Level
                }
            };

            // Surfaces without an orientation are skipped. The rest are reduced with
            // DistinctByItem on Orientation.Number before their Orientation objects are taken.
            this.Orientations = Building.AnalyticalSurfaces
                .Where(i => i.Orientation != null)
                .DistinctByItem(i => i.Orientation.Number)
                .Select(i => i.Orientation)
                .ToList();
            this.Levels = Building.Levels;

            // First() throws on an empty list, so there must be at least one orientation and one
            // level. Groups and filters always have entries.
            this.Model = new FPBuildingTreeGroupsAndFiltersModel()
            {
                SelectedSurfaceGroup = this.SurfacesGroups.First(),
                SelectedSurfaceFilter = this.SurfaceFilters.First(),
                SelectedOrientation = this.Orientations.First(),
                SelectedLevel = this.Levels.First(),
                ShowRoofsAndFloors = true
            };
            // Fires for any property of Model, including the selected filter, level and the
            // roof-and-floor toggle. If SurfacesFiltered is unset, nothing is invoked.
            this.Model.PropertyChanged += (sender, e) => { this.SurfacesFiltered?.Invoke(this.Model); };
        }

        /// <summary>
        /// Navigate receives the Model and the add flag as arguments. CurrentGroupName is then set
        /// from the selected group, and every call subscribes to DataSaved on the newly returned
        /// view model.
        /// </summary>
        private void OpenCustomGroups(bool addNew)
        {
            this.CustomGroup = NavigationService.Instance.Navigate<CustomGroupVM>(new object[] { this.Model, addNew });
            this.CustomGroup.CurrentGroupName = this.Model.SelectedSurfaceGroup.GroupName;
            this.CustomGroup.DataSaved += OnCustomGroupDataSaved;
        }
        private void AddSurfaceToGroup(object obj)
        {
            // The cast throws if obj is some other type. A null argument passes the cast and
            // returns without navigating.
            FPAnalyticalSurfaceModel surface = (FPAnalyticalSurfaceModel)obj;
            if (surface == null)
            {
                return;
            }
            // Set on the shared navigation options before Navigate. It returns true only when the
            // CustomGroupVM being shown has at least one custom group.
            NavigationService.Instance.Options.ShowValidationFunc = (arg) => { return (arg as CustomGroupVM).GetCustomGroups().Any(); };
            // Receives the surface's ElementId where OpenCustomGroups passes the add flag.
            this.CustomGroup = NavigationService.Instance.Navigate<CustomGroupVM>(new object[] { this.Model, surface.Id.ElementId });
            this.CustomGroup.DataSaved += OnCustomGroupDataSaved;
        }
        private void OnCustomGroupDataSaved(List<FPCustomGroupModel> groups, string errorMessage)
        {
            // Works on a copy so that the assignment below raises the change notification.
            // Built-in entries keep their order, and the saved groups are appended in the order
            // given. For example, seven built-in entries plus two old custom ones, followed by a
            // save of three groups, leaves ten entries.
            List<SurfacesTreeGroupObject> surfacesGroups = this.SurfacesGroups.ToList();
            surfacesGroups.RemoveAll(i => i.Group == SurfacesTreeGroupEnum.Custom);
            surfacesGroups.AddRange(groups.Select(i => i.Group));
            this.SurfacesGroups = surfacesGroups;
        }
    }
}
