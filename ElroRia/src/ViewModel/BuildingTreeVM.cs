/*
 * Keeps a building model tree, the 3D viewer's highlight and selection, and element visibility in
 * step with each other. GenerateList builds the tree from the viewer's mesh elements, using the
 * current view type and filter. Checkbox changes from the view arrive through SetCheckedItems and
 * become SelectedElements, which raises ElementSelected. When the code itself changes checkboxes,
 * it sets InternalSelection first so those changes are not read back as user input. Visibility and
 * renaming change the tree headers and models, then report out through the Action properties or
 * update the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorneVex.Base;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Objects;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;

namespace ElroRia.ViewModel;

public class BuildingTreeVM : FPViewModelBase
{
    /// <summary>
    /// Viewer model that supplies the mesh elements used to build the tree and receives the hover
    /// highlight list.
    /// </summary>
    private readonly BuildingViewer3DVM _buildingElements;
    /// <summary>
    /// Last filter reported by GroupsAndFilters. It is reused whenever the tree is rebuilt and
    /// stays null until the first filter event.
    /// </summary>
    private FPBuildingTreeGroupsAndFiltersModel _selectedGroupAndFilter;
    public delegate void SelectEventDelegate(List<FPMeshElementModel> elements);
    public event SelectEventDelegate ElementSelected;
    /// <summary>
    /// True only while this class itself changes IsChecked values. SetCheckedItems returns early
    /// during that time, so each change does not overwrite SelectedElements partway through an
    /// update.
    /// </summary>
    public bool InternalSelection { get; private set; }

    /// <summary>
    /// A null value is ignored and leaves the previous selection in place. Any other value is
    /// stored, announced and passed to ElementSelected.
    /// </summary>
    public List<FPMeshElementModel> SelectedElements
    {
        get { return _selectedElements; }
        set
        {
            if (value == null)
            {
                return;
            }

            _selectedElements = value;
            OnPropertyChanged(() => SelectedElements);
            ElementSelected?.Invoke(value);

            // IsChecked is nullable, so a partly checked group (null) counts as unchecked. The
            // toggle offers "select all" only when no top-level group is checked or partly
            // checked.
            SelectAllEnabled =
                SurfaceTreeItems.All(i => !i.IsChecked.GetValueOrDefault());
        }
    }

    private List<FPMeshElementModel> _selectedElements;

    public List<SurfaceTreeItemsObject> SurfaceTreeItems
    {
        get { return _surfaceTreeItems; }
        set
        {
            _surfaceTreeItems = value;
            OnPropertyChanged(() => SurfaceTreeItems);
        }
    }

    private List<SurfaceTreeItemsObject> _surfaceTreeItems;

    public bool SelectAllEnabled
    {
        get { return _selectAllEnabled; }
        set
        {
            _selectAllEnabled = value;
            OnPropertyChanged(() => SelectAllEnabled);
        }
    }

    private bool _selectAllEnabled;

    public bool ShowAllEnabled
    {
        get { return _showAllEnabled; }
        set
        {
            _showAllEnabled = value;
            OnPropertyChanged(() => ShowAllEnabled);
        }
    }

    private bool _showAllEnabled;

    public bool SelectInRevit
    {
        get { return _selectInRevit; }
        set
        {
            _selectInRevit = value;
            OnPropertyChanged(() => SelectInRevit);
        }
    }

    private bool _selectInRevit;

    public ViewTypeEnum ViewType
    {
        get { return _viewType; }
        set
        {
            _viewType = value;
            OnPropertyChanged(() => ViewType);
            // This also fires from the constructor, but ViewTypeChanged can only be assigned after
            // construction, so that first call notifies no one.
            ViewTypeChanged?.Invoke(value);
        }
    }

    private ViewTypeEnum _viewType;

    public BuildingTreeGroupsAndFiltersVM GroupsAndFilters
    {
        get { return _groupsAndFilters; }
        set
        {
            _groupsAndFilters = value;
            OnPropertyChanged(() => GroupsAndFilters);
        }
    }

    private BuildingTreeGroupsAndFiltersVM _groupsAndFilters;

    /// <summary>
    /// Each getter call returns a new command. Hovering one element highlights just that element,
    /// and any parameter that is not a mesh element is ignored.
    /// </summary>
    public ICommand SurfaceTreeItemMouseEnter
    {
        get
        {
            return new DelegateCommand(obj =>
            {
                if (!(obj is FPMeshElementModel surfaceTreeObject))
                {
                    return;
                }

                _buildingElements.HighlightedBuildingMeshElements =
                    new List<FPMeshElementModel> { surfaceTreeObject };
            });
        }
    }

    public ICommand SurfaceTreeItemMouseLeave
    {
        get
        {
            return new DelegateCommand(obj =>
            {
                _buildingElements.HighlightedBuildingMeshElements = null;
            });
        }
    }

    public ICommand SurfaceTreeHeaderMouseEnter
    {
        get
        {
            return new DelegateCommand(obj =>
            {
                // Highlights every mesh element found anywhere under the hovered group. Leaving
                // the header clears the highlight by assigning null.
                if (obj is SurfaceTreeItemsObject surfaceTreeGroupObject)
                {
                    var elements =
                        surfaceTreeGroupObject.Items.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>();
                    _buildingElements.HighlightedBuildingMeshElements = elements.ToList();
                }
            });
        }
    }

    public ICommand SurfaceTreeHeaderMouseLeave
    {
        get
        {
            return new DelegateCommand(obj =>
            {
                _buildingElements.HighlightedBuildingMeshElements = null;
            });
        }
    }

    /// <summary>
    /// SelectAllEnabled works as a toggle state: true means the next click checks everything, and
    /// false means it clears everything.
    /// </summary>
    public ICommand SelectDeselectAllCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                if (SelectAllEnabled)
                {
                    SelectAll();
                }
                else
                {
                    DeselectAll();
                }
            });
        }
    }

    public ICommand ShowHideAllCommand
    {
        get
        {
            return new DelegateCommand(() =>
            {
                if (ShowAllEnabled)
                {
                    ShowAllElements();
                }
                else
                {
                    HideAllElements();
                }
            });
        }
    }

    public ICommand ChangeElementVisibilityCommand { get { return new DelegateCommand(ChangeElementsVisibility); } }

    public ICommand RenameSurfaceCommand { get { return new DelegateCommand(RenameSurface); } }

    public ICommand RenameFacadeCommand { get { return new DelegateCommand(RenameFacade); } }

    public ICommand RenameSpaceCommand { get { return new DelegateCommand(RenameSpace); } }

    public Action<ViewTypeEnum> ViewTypeChanged { get; set; }
    public Action<FPBuildingTreeGroupsAndFiltersModel> SurfacesFiltered { get; set; }

    public Action<List<string>, bool> ElementsVisibilityChanged { get; set; }

    public Action ShowAll { get; set; }

    public Action HideAll { get; set; }

    /// <summary>
    /// The filter handler is attached before anything else, so filter changes reach
    /// OnSurfacesFiltered from the start.
    /// </summary>
    public BuildingTreeVM(BuildingViewer3DVM buildingElements, ViewTypeEnum defaultViewType)
    {
        GroupsAndFilters = new BuildingTreeGroupsAndFiltersVM();
        GroupsAndFilters.SurfacesFiltered += OnSurfacesFiltered;
        ViewType = defaultViewType;

        _buildingElements = buildingElements;
    }

    /// <summary>
    /// Rebuilds the tree and resets it to a known state: every element shown, nothing checked, and
    /// the selection empty.
    /// </summary>
    public void GenerateList()
    {
        SurfaceTreeItems = TreeViewListGenerator.Instance.GetElements(_buildingElements.BuildingMeshElements, ViewType,
            _selectedGroupAndFilter);

        ShowAllElements();
        SurfaceTreeItems.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>().ForEach(i =>
        {
            // The flag is set around each single change, so SetCheckedItems ignores every one of
            // these programmatic unchecks.
            InternalSelection = true;
            i.IsChecked = false;
            InternalSelection = false;
        });
        // The selection is replaced only when it holds something, so an already empty or null
        // selection does not raise ElementSelected again.
        if (SelectedElements != null && SelectedElements.Any())
        {
            SelectedElements = new List<FPMeshElementModel>();
        }

        SelectAllEnabled = SurfaceTreeItems.All(i => !i.IsChecked.GetValueOrDefault());
    }

    /// <summary>
    /// Matches on Id.ElementId, so several tree entries can match. For example, if two entries
    /// share ElementId 42, both are checked and SelectedElements receives two items.
    /// </summary>
    public void SearchElement(int elementId)
    {
        var allElements = SurfaceTreeItems.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>();
        InternalSelection = true;
        allElements.ForEach(i => { i.IsChecked = false; });
        InternalSelection = false;
        var elementsToSelect = allElements.Where(i => i.Id.ElementId == elementId);

        InternalSelection = true;
        // Runs the deferred query once, so the items that get checked are the same ones handed to
        // SelectedElements.
        var elementsArray = elementsToSelect as FPMeshElementModel[] ?? elementsToSelect.ToArray();
        elementsArray.ToList().ForEach(i => { i.IsChecked = true; });
        InternalSelection = false;
        SelectedElements = elementsArray.ToList();
    }

    /// <summary>
    /// Matches on Id.UniqueId. A null tree or a null list returns with checkboxes and selection
    /// unchanged, while an empty list clears both.
    /// </summary>
    public void SelectElements(List<string> elementsId)
    {
        if (SurfaceTreeItems == null)
        {
            return;
        }

        var allElements = SurfaceTreeItems.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>();
        if (elementsId == null)
        {
            return;
        }

        InternalSelection = true;
        allElements.ForEach(i => { i.IsChecked = false; });
        InternalSelection = false;

        if (elementsId.Count == 0)
        {
            SelectedElements = new List<FPMeshElementModel>();
            return;
        }

        InternalSelection = true;
        var elementsToSelect = allElements.Where(i => elementsId.Contains(i.Id.UniqueId));
        var elementsArray = elementsToSelect as FPMeshElementModel[] ?? elementsToSelect.ToArray();
        elementsArray.ToList().ForEach(i =>
        {
            // A matched space also checks its analytical surfaces so they appear selected in the
            // tree. SelectedElements still receives only the matched elements, not those surfaces.
            if (i is FPAnalyticalSpaceModel analyticalSpace)
            {
                i.IsChecked = true;
                analyticalSpace.AnalyticalSurfaces.ForEach(s => { s.IsChecked = true; });
            }
            else
            {
                i.IsChecked = true;
            }
        });
        InternalSelection = false;
        SelectedElements = elementsArray.ToList();
    }

    /// <summary>
    /// Sets IsChecked only on the top-level groups. The selection is then filled with every mesh
    /// element in the whole tree.
    /// </summary>
    public void SelectAll()
    {
        InternalSelection = true;
        SurfaceTreeItems.ForEach(i => { i.IsChecked = true; });
        InternalSelection = false;
        SelectedElements = SurfaceTreeItems.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>();

        SelectAllEnabled = false;
    }

    public void DeselectAll()
    {
        InternalSelection = true;
        SurfaceTreeItems.ForEach(i => { i.IsChecked = false; });
        InternalSelection = false;
        SelectedElements = new List<FPMeshElementModel>();

        SelectAllEnabled = true;
    }

    /// <summary>
    /// ShowAllEnabled is flipped so the next ShowHideAllCommand click does the opposite. Only
    /// headers that are VisualElementTreeHeaderObject are changed.
    /// </summary>
    private void ShowAllElements()
    {
        ShowAllEnabled = false;
        SurfaceTreeItems.GetAllElementsFromSurfaceTreeObject<SurfaceTreeItemsObject>().Select(s => s.Header)
            .OfType<VisualElementTreeHeaderObject>().ToList()
            .ForEach(i => i.IsElementVisible = true);
        ShowAll?.Invoke();
    }

    private void HideAllElements()
    {
        ShowAllEnabled = true;

        SurfaceTreeItems.GetAllElementsFromSurfaceTreeObject<SurfaceTreeItemsObject>().Select(s => s.Header)
            .OfType<VisualElementTreeHeaderObject>().ToList()
            .ForEach(i => i.IsElementVisible = false);
        HideAll?.Invoke();
    }

    /// <summary>
    /// Entry point for checkbox changes made in the view. Items that are not mesh elements, such as
    /// group objects, are left out of the selection.
    /// </summary>
    public void SetCheckedItems(IEnumerable<object> items)
    {
        if (InternalSelection)
        {
            return;
        }

        var elements = items.OfType<FPMeshElementModel>();
        SelectedElements = elements.ToList();
    }

    /// <summary>
    /// Flips the clicked group's header, copies the new state one level down to its direct child
    /// group headers, then brings the parent header into line. The parent is searched for only
    /// among top-level items.
    /// </summary>
    private void ChangeElementsVisibility(object parameter)
    {
        if (!(parameter is SurfaceTreeItemsObject surfaceTreeObject))
        {
            return;
        }

        var visualHeader = (VisualElementTreeHeaderObject)surfaceTreeObject.Header;
        if (visualHeader == null)
        {
            return;
        }

        visualHeader.IsElementVisible = !visualHeader.IsElementVisible;
        surfaceTreeObject.Items.OfType<SurfaceTreeItemsObject>().Select(h => h.Header).OfType<VisualElementTreeHeaderObject>()
            .ToList().ForEach(i => { i.IsElementVisible = visualHeader.IsElementVisible; });

        // The parent follows its children only when they all agree. For example, with three
        // facades under a parent, hiding them one by one turns the parent hidden after the third.
        // A mix of shown and hidden leaves the parent as it was.
        var parent = SurfaceTreeItems.FirstOrDefault(i => i.Items.Contains(surfaceTreeObject));
        if (parent != null)
        {
            if (parent.Items.OfType<SurfaceTreeItemsObject>().Select(s => s.Header).OfType<VisualElementTreeHeaderObject>()
                    .All(i => i.IsElementVisible) && !((VisualElementTreeHeaderObject)parent.Header).IsElementVisible)
            {
                ((VisualElementTreeHeaderObject)parent.Header).IsElementVisible = true;
            }
            else if (parent.Items.OfType<SurfaceTreeItemsObject>().Select(s => s.Header).OfType<VisualElementTreeHeaderObject>()
                         .All(i => !i.IsElementVisible) && ((VisualElementTreeHeaderObject)parent.Header).IsElementVisible)
            {
                ((VisualElementTreeHeaderObject)parent.Header).IsElementVisible = false;
            }
        }

        // Collects every mesh element under the clicked group at any depth and reports their
        // UniqueIds with the new state.
        var elementsToChangeVisibility =
            new List<SurfaceTreeObject> { surfaceTreeObject }.GetAllElementsFromSurfaceTreeObject<FPMeshElementModel>();
        ElementsVisibilityChanged?.Invoke(
            elementsToChangeVisibility.Select(i => i.Id.UniqueId).ToList(),
            visualHeader.IsElementVisible);
    }

    /// <summary>
    /// The filter is stored first, so later GenerateList calls apply it too. Unlike GenerateList,
    /// this rebuild happens only in the analytical surfaces view and does not reset checks or
    /// visibility.
    /// </summary>
    private void OnSurfacesFiltered(FPBuildingTreeGroupsAndFiltersModel groupsAndFilters)
    {
        _selectedGroupAndFilter = groupsAndFilters;
        SurfacesFiltered?.Invoke(_selectedGroupAndFilter);

        if (ViewType == ViewTypeEnum.ViewAnalyticalSurfaces)
        {
            SurfaceTreeItems = TreeViewListGenerator.Instance.GetElements(_buildingElements.BuildingMeshElements,
                ViewTypeEnum.ViewAnalyticalSurfaces, _selectedGroupAndFilter);
        }
    }

    private void RenameSurface(object obj)
    {
        var surface = (FPWallSurfaceModel)obj;
        // A null parameter returns without opening the rename view.
        if (surface == null)
        {
            return;
        }

        // The rename is applied only when NameChanged fires. Surface names are not checked for
        // duplicates before the cache is updated.
        var renameVM = NavigationService.Instance.Navigate<RenameElementVM>();
        renameVM.NameChanged += () =>
        {
            surface.FriendlyName = renameVM.ElementNewName;
            TemporaryCacheManager.Instance.UpdateSurface(surface);
        };
    }

    private void RenameFacade(object obj)
    {
        var visualTreeHeader = (VisualElementTreeHeaderObject)obj;
        if (visualTreeHeader != null)
        {
            // The façade is found by matching the header text to FacadeFriendlyName. If no wall
            // surface matches, facadeNumber stays -1 and a warning is shown instead of the rename
            // view.
            var allSurfaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList();
            var selectedSurfaces = allSurfaces.Where(i => i.FacadeFriendlyName == visualTreeHeader.HeaderText).ToList();
            var facadeNumber = selectedSurfaces.Any() ? selectedSurfaces.First().FacadeNumber : -1;
            if (facadeNumber == -1)
            {
                MessageBox.Show(Resources.SelectWallSurfaceWarning, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var renameVM = NavigationService.Instance.Navigate<RenameElementVM>();
            renameVM.NameChanged += () =>
            {
                // Compares the new name with one surface per other façade number. For example,
                // when renaming façade 2 among façades 1, 2 and 3, only the names of façades 1 and
                // 3 are checked.
                var sameNameSurfaces = allSurfaces.Where(i => i.FacadeNumber != facadeNumber)
                    .ToList()
                    .DistinctByItem(i => i.FacadeNumber)
                    .Any(s => s.FacadeFriendlyName == renameVM.ElementNewName);
                if (sameNameSurfaces)
                {
                    MessageBox.Show(Resources.NameAlreadyExists, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Only surfaces that have both the matched name and the matched façade number are
                // renamed. The tree is then rebuilt, which also clears checks and selection and
                // shows all elements.
                selectedSurfaces.Where(i => i.FacadeNumber == facadeNumber).ToList()
                    .ForEach(i => { i.FacadeFriendlyName = renameVM.ElementNewName; });
                GenerateList();
                TemporaryCacheManager.Instance.UpdateSurfaces(selectedSurfaces);
            };
        }
    }

    private void RenameSpace(object obj)
    {
        // Takes either a space model directly or a header whose text names a space. Any other
        // parameter, or a name with no match, returns without opening the rename view.
        var space = obj is FPAnalyticalSpaceModel model ? model :
            obj is VisualElementTreeHeaderObject ve ? Building.AnalyticalSpaces.FirstOrDefault(i => i.FriendlyName == ve.HeaderText) : null;
        if (space == null)
        {
            return;
        }

        var renameVM = NavigationService.Instance.Navigate<RenameElementVM>();
        renameVM.NameChanged += () =>
        {
            // The name is rejected if any space, including the one being renamed, already has it.
            // In that case the model and the tree are left untouched.
            var sameNameSpace = Building.AnalyticalSpaces.Any(i => i.FriendlyName == renameVM.ElementNewName);
            if (sameNameSpace)
            {
                MessageBox.Show(Resources.NameAlreadyExists, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            space.FriendlyName = renameVM.ElementNewName;
            GenerateList();
            TemporaryCacheManager.Instance.UpdateSpace(space);
        };
    }
}
