/*
 * Backs a dialog that builds or edits user-defined groups of wall surfaces, where each group holds
 * headers and each header holds surface entries. A constructor loads the surface tree and the
 * stored groups, preselects surfaces, and then builds the editable group list. The commands then
 * change the selected group in memory: they add or remove headers, add the selected surfaces to a
 * header, remove surfaces, and delete groups. SaveChanges merges those edits into the permanent
 * cache and reports the outcome through DataSaved. The group list loaded at construction is kept
 * unchanged, so that a save can tell which stored groups were deleted.
 */
using DorneVex.Base;
using DorneVex.Enums;
using DorneVex.Utils.Command;
using ElroRia.Utils.CacheUtils;
using DorneVex.Objects;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public class CustomGroupVM : FPViewModelBase
    {


        #region properties
        private FPBuildingTreeGroupsAndFiltersModel _model;
        /// <summary>
        /// Snapshot of the cached groups taken at construction; SaveChanges compares it with
        /// CustomGroups to find deleted group ids.
        /// </summary>
        private List<FPCustomGroupModel> _databaseItems;

        private IEnumerable<SurfaceTreeObject> _surfaces;
        public IEnumerable<SurfaceTreeObject> Surfaces
        {
            get { return _surfaces; }
            set
            {
                _surfaces = value;
                OnPropertyChanged(() => Surfaces);
            }
        }

        private List<object> _selectedSurfaces;
        public List<object> SelectedSurfaces
        {
            get { return _selectedSurfaces; }
            set
            {
                _selectedSurfaces = value;
                OnPropertyChanged(() => SelectedSurfaces);
                // Both flags come from the new list: an empty selection enables select-all and
                // clears AnySurfaceSelected, and a non-empty one does the reverse.
                SelectAllEnabled = !_selectedSurfaces.Any();
                AnySurfaceSelected = value.Any();

            }
        }

        private bool _anySurfaceSelected;
        public bool AnySurfaceSelected
        {
            get { return _anySurfaceSelected; }
            set
            {
                _anySurfaceSelected = value;
                OnPropertyChanged(() => AnySurfaceSelected);
            }
        }

        private bool _selectAllEnabled;
        public bool SelectAllEnabled
        {
            get { return _selectAllEnabled; }
            set
            {
                _selectAllEnabled = value;
                OnPropertyChanged(() => SelectAllEnabled);
            }
        }

        private string _currentGroupName;
        public string CurrentGroupName
        {
            get { return _currentGroupName; }
            set
            {
                _currentGroupName = value;
                OnPropertyChanged(() => CurrentGroupName);
            }
        }

        private bool _addNew;
        public bool AddNew
        {
            get { return _addNew; }
            set
            {
                _addNew = value;
                OnPropertyChanged(() => AddNew);
            }
        }

        private bool _addSurfaceToGroup;
        public bool AddSurfaceToGroup
        {
            get { return _addSurfaceToGroup; }
            set
            {
                _addSurfaceToGroup = value;
                OnPropertyChanged(() => AddSurfaceToGroup);
            }
        }

        private ObservableCollection<FPCustomGroupModel> _customGroups;
        public ObservableCollection<FPCustomGroupModel> CustomGroups
        {
            get { return _customGroups; }
            set
            {
                _customGroups = value;
                OnPropertyChanged(() => CustomGroups);
            }
        }

        private FPCustomGroupModel _selectedCustomGroup;
        public FPCustomGroupModel SelectedCustomGroup
        {
            get { return _selectedCustomGroup; }
            set
            {
                _selectedCustomGroup = value;
                OnPropertyChanged(() => SelectedCustomGroup);
            }
        }

        private bool _anyHeaderInSelectedGroup;
        public bool AnyHeaderInSelectedGroup
        {
            get { return _anyHeaderInSelectedGroup; }
            set
            {
                _anyHeaderInSelectedGroup = value;
                OnPropertyChanged(() => AnyHeaderInSelectedGroup);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each getter builds a new DelegateCommand; the header and surface handlers read the
        /// command parameter as an int id.
        /// </summary>
        public ICommand AddGroupHeaderCommand
        {
            get
            {
                return new DelegateCommand(AddGroupHeader);
            }
        }

        public ICommand RemoveGroupHeaderCommand
        {
            get
            {
                return new DelegateCommand(RemoveGroupHeader);
            }
        }

        public ICommand AddSurfaceToGroupHeaderCommand
        {
            get
            {
                return new DelegateCommand(AddSurfaceToGroupHeader);
            }
        }

        public ICommand RemoveSurfaceFromGroupHeaderCommand
        {
            get
            {
                return new DelegateCommand(RemoveSurfaceFromGroupHeader);
            }
        }

        public ICommand RemoveGroupCommand
        {
            get
            {
                return new DelegateCommand(RemoveGroup);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(SaveChanges);
            }
        }

        public ICommand SelectDeselectAllCommand
        {
            get
            {
                return new DelegateCommand(SelectDeselectAll);
            }
        }

        /// <summary>
        /// Called after a save attempt, with the saved list and an empty string on success, or with
        /// null and the exception message on failure.
        /// </summary>
        public Action<List<FPCustomGroupModel>, string> DataSaved { get; set; }
        #endregion
        /// <summary>
        /// Create mode: the group list holds one new unnamed group, the surfaces whose tree
        /// checkbox is already ticked start out selected, and the session log records the
        /// operation.
        /// </summary>
        public CustomGroupVM(FPBuildingTreeGroupsAndFiltersModel model, bool addNew)
        {
            _model = model;
            AddNew = addNew;
            Surfaces = GetSurfaces();
            SelectedSurfaces = Surfaces
               .GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>()
               .Where(i => i.IsChecked.GetValueOrDefault())
               .OfType<object>()
               .ToList();
            AddSurfaceToGroup = false;
            _databaseItems = GetCustomGroups();
            GetGroups();
            FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.CreateCustomGroup);
        }

        /// <summary>
        /// Edit mode for one surface: AddNew keeps its default false, so the stored groups are
        /// edited, and only the tree element whose ElementId equals choosenSurfaceId starts out
        /// selected.
        /// </summary>
        public CustomGroupVM(FPBuildingTreeGroupsAndFiltersModel model, int choosenSurfaceId)
        {
            _model = model;
            Surfaces = GetSurfaces();
            SelectedSurfaces = Surfaces
                .GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>()
                .Where(i => i.Id.ElementId == choosenSurfaceId)
                .OfType<object>()
                .ToList();
            AddSurfaceToGroup = true;
            _databaseItems = GetCustomGroups();
            GetGroups();
        }

        /// <summary>
        /// Falls back to an empty list when either the cache or its CustomGroups list is null, so
        /// callers never get null.
        /// </summary>
        public List<FPCustomGroupModel> GetCustomGroups()
        {
            var dbCache = PermamentCacheManager.Instance.GetCache();
            if (dbCache == null)
            {
                return new List<FPCustomGroupModel>();
            }
            return dbCache.CustomGroups != null ? dbCache.CustomGroups : new List<FPCustomGroupModel>();
        }

        private void GetGroups()
        {
            // The new id is the last stored group's GroupId plus one, or, with no stored groups,
            // the last value of SurfacesTreeGroupEnum; for example, a last stored GroupId of 12
            // gives 13.
            var newlyAddedId = (int)(_databaseItems.Any() ? (SurfacesTreeGroupEnum)(_databaseItems.Last().Group.GroupId + 1) : ((SurfacesTreeGroupEnum[])Enum.GetValues(typeof(SurfacesTreeGroupEnum))).Last());
            // In create mode only the new group is shown, named with the UnnamedGroup resource
            // plus its id and typed Custom; otherwise the stored groups are shown.
            CustomGroups = AddNew ?
                new ObservableCollection<FPCustomGroupModel>(new List<FPCustomGroupModel>()
                {
                    new FPCustomGroupModel()
                    {
                        Group = new SurfacesTreeGroupObject()
                        {
                            GroupId = newlyAddedId,
                            GroupName = $"{Resources.UnnamedGroup} {newlyAddedId}",
                            Group = SurfacesTreeGroupEnum.Custom
                        },
                        Headers = new ObservableCollection<CustomGroupItemObject>()
                    }
                })
                : new ObservableCollection<FPCustomGroupModel>(_databaseItems);
            SelectedCustomGroup = CustomGroups.FirstOrDefault();
            // This is reached only in edit mode with no stored groups; the user is warned and
            // AnyHeaderInSelectedGroup keeps its previous value.
            if (SelectedCustomGroup == null)
            {
                MessageBox.Show(Resources.CantFindGroupCreatedByUser, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            AnyHeaderInSelectedGroup = SelectedCustomGroup.Headers != null && SelectedCustomGroup.Headers.Any();
        }

        /// <summary>
        /// Creates the headers collection on first use, because a group loaded from the cache may
        /// have a null Headers list.
        /// </summary>
        private void AddGroupHeader(object obj)
        {
            if (SelectedCustomGroup == null) return;
            if (SelectedCustomGroup.Headers == null)
            {
                SelectedCustomGroup.Headers = new ObservableCollection<CustomGroupItemObject>();
            }
            var headers = SelectedCustomGroup.Headers;
            // The id is the highest existing id plus one, or 0 when there are no headers; with ids
            // 0 and 2 the new header gets 3. The name suffix counts the headers whose name
            // contains the Unnamed text, so two such headers give suffix 2.
            var newHeader = new CustomGroupItemObject()
            {
                Id = SelectedCustomGroup.Headers.Any() ? SelectedCustomGroup.Headers.Max(i => i.Id) + 1 : 0,
                Name = $"{Resources.Unnamed} {SelectedCustomGroup.Headers.Count(i => i.Name.Contains(Resources.Unnamed))}",
                Surfaces = new ObservableCollection<SurfaceItemGroupObject>(),
            };
            headers.Add(newHeader);
            // Raised by hand because adding to the collection does not reassign
            // SelectedCustomGroup.
            OnPropertyChanged(() => SelectedCustomGroup.Headers);
            AnyHeaderInSelectedGroup = SelectedCustomGroup.Headers != null && SelectedCustomGroup.Headers.Any();
        }

        /// <summary>
        /// The parameter is a header id; if no header matches, Remove receives null and the
        /// collection stays unchanged.
        /// </summary>
        private void RemoveGroupHeader(object obj)
        {
            SelectedCustomGroup.Headers.Remove(SelectedCustomGroup.Headers.FirstOrDefault(i => i.Id == (int)obj));
            AnyHeaderInSelectedGroup = SelectedCustomGroup.Headers != null && SelectedCustomGroup.Headers.Any();
        }

        /// <summary>
        /// The parameter is the target header's id; a missing header shows a warning and nothing is
        /// added.
        /// </summary>
        private void AddSurfaceToGroupHeader(object obj)
        {
            var header = SelectedCustomGroup.Headers.FirstOrDefault(i => i.Id == (int)obj);
            if (header == null)
            {
                MessageBox.Show(string.Format(Resources.NoheaderWithIdFound, obj), Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var currentSurfaces = header.Surfaces;
            // Looks across every header of the selected group, not just the target, for items that
            // also appear in the current selection.
            var intersectedSurfaces = SelectedCustomGroup.Headers
                 .SelectMany(i => i.Surfaces).Select(i => i.SurfaceId)
                 .Intersect(SelectedSurfaces.OfType<FPAnalyticalSurfaceModel>().Select(i => i.Id.ElementId))
                 .ToList();
            if (intersectedSurfaces.Any())
            {
                // Builds one message from the resource heading, one line per overlapping item, and
                // the closing resource text.
                var intersectedText = intersectedSurfaces.Aggregate(
                    Resources.SelectedItemsAlreadyBelongsToGroup + ":\n",
                    (current, item) => current + $"  Surface {item}\n") + Resources.AnotherSelectedSurfacesWillBeAdded;
                MessageBox.Show(intersectedText, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Only selected items that are FPAnalyticalSurfaceModel become entries; each entry
            // copies the element id, friendly name and short orientation text.
            foreach (var selectedSurface in SelectedSurfaces.Where(i => !intersectedSurfaces.Contains(((FPAnalyticalSurfaceModel)i).Id.ElementId)))
            {
                if (selectedSurface is not FPAnalyticalSurfaceModel s) continue;
                currentSurfaces.Add(new SurfaceItemGroupObject()
                {
                    SurfaceId = s.Id.ElementId,
                    SurfaceName = Resources.Surface,
                    FriendlyName = s.FriendlyName,
                    Orientation = s.Orientation.ShortString,
                });
            }
            // After adding, every tree checkbox is cleared and the selection is emptied through
            // SelectedSurfaces.
            SelectDeselectAll();
        }

        /// <summary>
        /// The parameter is a surface id; in each header of the selected group, the first entry
        /// with that id is removed.
        /// </summary>
        private void RemoveSurfaceFromGroupHeader(object obj)
        {
            foreach (var header in SelectedCustomGroup.Headers)
            {
                var surfaceToRemove = header.Surfaces.FirstOrDefault(i => i.SurfaceId == (int)obj);
                if (surfaceToRemove != null)
                {
                    header.Surfaces.Remove(surfaceToRemove);
                }
            }
        }

        private void RemoveGroup()
        {
            if (SelectedCustomGroup == null) return;
            // When other groups remain, the first of them becomes selected; the removal is kept in
            // memory until SaveChanges, which drops the missing ids from the cache.
            if (CustomGroups.Remove(SelectedCustomGroup) && CustomGroups.Any())
            {
                SelectedCustomGroup = CustomGroups.First();

            }
            AnyHeaderInSelectedGroup = SelectedCustomGroup.Headers != null && SelectedCustomGroup.Headers.Any();
        }

        private void SelectDeselectAll()
        {
            var selector = Surfaces.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>().ToList();
            // The flag is true when nothing was checked before the reset.
            SelectAllEnabled = selector.Count(i => i.IsChecked.GetValueOrDefault()) == 0;
            selector.ForEach(i => { i.IsChecked = false; });
            // Every checkbox was just cleared, so this assigns an empty list, and the setter
            // recomputes SelectAllEnabled and AnySurfaceSelected from it.
            SelectedSurfaces = selector.Where(i => i.IsChecked.GetValueOrDefault()).OfType<object>().ToList();
        }

        /// <summary>
        /// Reads the current cache again, not _databaseItems, so that the edits are merged into the
        /// latest stored list.
        /// </summary>
        private void SaveChanges()
        {
            try
            {
                var dbGroups = PermamentCacheManager.Instance.GetCache().CustomGroups ?? new List<FPCustomGroupModel>();
                if (AddNew)
                {
                    // Group names must be unique only when creating; a clash shows a warning and
                    // leaves the cache unchanged.
                    if (dbGroups.Any(i => i.Group.GroupName == SelectedCustomGroup.Group.GroupName))
                    {
                        MessageBox.Show(Resources.GroupWithTheSameNameAlreadyExists, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // New groups go to the front of the stored list.
                    dbGroups.Insert(0, SelectedCustomGroup);
                }
                else
                {
                    if (SelectedCustomGroup != null)
                    {
                        // Replaces the stored group that has the same GroupId with the edited one;
                        // an id that is not found leaves the list unchanged.
                        var index = dbGroups.IndexOf(dbGroups.Find(i => i.Group.GroupId == SelectedCustomGroup.Group.GroupId));
                        if (index != -1 && dbGroups[index] != null)
                        {
                            dbGroups[index] = SelectedCustomGroup;
                        }
                    }

                    // Only ids that were present at construction and are now missing from
                    // CustomGroups count as deleted; for example, stored ids 5, 6 and 7 with 6
                    // removed in the dialog leave 5 and 7.
                    var deletedIds = _databaseItems.Select(i => i.Group.GroupId).Where(i => !CustomGroups.Select(s => s.Group.GroupId).Contains(i)).ToList();
                    if (deletedIds.Any())
                        dbGroups.RemoveAll(i => deletedIds.Contains(i.Group.GroupId));
                }
                // Writes the merged list back to the cache before the caller is notified.
                PermamentCacheManager.Instance.SetCacheModel(dbGroups);
                DataSaved?.Invoke(dbGroups, string.Empty);
            }
            catch (Exception exception)
            {
                // Any exception during the merge or the write is passed to the caller as a message
                // instead of being thrown.
                DataSaved?.Invoke(null, exception.Message);
            }
        }

        /// <summary>
        /// Only wall surfaces from the building's analytical surfaces are passed to the tree
        /// generator, together with the analytical-surfaces view type and the model.
        /// </summary>
        private List<SurfaceTreeItemsObject> GetSurfaces()
        {
            var elments = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                .Select(i => i as FPMeshElementModel).ToList();
            return TreeViewListGenerator.Instance.GetElements(elments, ViewTypeEnum.ViewAnalyticalSurfaces, _model);
        }
    }
}
