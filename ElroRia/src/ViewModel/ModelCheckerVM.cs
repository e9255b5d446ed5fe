/*
 * Runs the automatic building tests, turns their results into a warnings tree, and drives
 * highlighting and selection of the affected elements in the shared 3D viewer. Activation switches
 * the viewer to building elements and, once viewer data exists, gathers every mesh element plus
 * analytical surfaces and spaces before testing. The quick fix opens a separate screen and re-runs
 * the tests when that screen is disposed. Continuing setup is blocked when spaces or surfaces are
 * missing, may offer the quick fix once, and otherwise stores the non-empty warning groups on the
 * building and in the permanent cache.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Enums;
using DorneVex.Objects;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public class ModelCheckerVM : ActivatorBaseVM
    {
        /// <summary>
        /// Result of the last automatic test, one entry per subcategory; Test needs a
        /// GlassAnalyticalProperties entry to exist, since First throws when none matches.
        /// </summary>
        public List<FPElementTestModel> Warnings { get; set; }

        /// <summary>
        /// Mesh building elements united with analytical surfaces and spaces; Union drops
        /// duplicates. Null until InitData runs, so Test and the commands rely on viewer data being
        /// initialized first.
        /// </summary>
        public List<FPMeshElementModel> AllElements { get; private set; }

        public bool IsQuickFixAvailable
        {
            get
            {
                return AppInit.Instance.IsQuickBuildingFixAvailable;
            }
        }

        private ModelCheckerModeEnum _mode;
        public ModelCheckerModeEnum Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                OnPropertyChanged(() => Mode);
            }
        }

        private BuildingQuickFixVM _buildingQuickFix;
        /// <summary>
        /// Set once the quick fix has been offered or opened, so SuggestQuickFix prompts at most
        /// once per instance.
        /// </summary>
        private bool _quickFixSuggested;

        private WizardVM _wizard;
        public WizardVM Wizard
        {
            get
            {
                return _wizard;
            }
            set
            {
                _wizard = value;
                OnPropertyChanged(() => Wizard);
            }
        }

        private bool _hasNoAnalyticalProperties;
        public bool HasNoAnalyticalProperties
        {
            get
            {
                return _hasNoAnalyticalProperties;
            }
            set
            {
                _hasNoAnalyticalProperties = value;
                OnPropertyChanged(() => HasNoAnalyticalProperties);
            }
        }

        private bool _hasNoAnalyticalSpaces;
        public bool HasNoAnalyticalSpaces
        {
            get
            {
                return _hasNoAnalyticalSpaces;
            }
            set
            {
                _hasNoAnalyticalSpaces = value;
                OnPropertyChanged(() => HasNoAnalyticalSpaces);
            }
        }

        private bool _hasNoAnalyticalSurfaces;
        public bool HasNoAnalyticalSurfaces
        {
            get
            {
                return _hasNoAnalyticalSurfaces;
            }
            set
            {
                _hasNoAnalyticalSurfaces = value;
                OnPropertyChanged(() => HasNoAnalyticalSurfaces);
            }
        }

        /// <summary>
        /// Turned off while the quick fix screen is open and back on after it closes, so only one
        /// can be open at a time.
        /// </summary>
        private bool _quickFixEnabled = true;
        public bool QuickFixEnabled
        {
            get
            {
                return _quickFixEnabled;
            }
            set
            {
                _quickFixEnabled = value;
                OnPropertyChanged(() => QuickFixEnabled);
            }
        }

        private List<SurfaceTreeObject> _warningsTree;
        public List<SurfaceTreeObject> WarningsTree
        {
            get
            {
                return _warningsTree;
            }
            set
            {
                _warningsTree = value;
                OnPropertyChanged(() => WarningsTree);
                // Reads the generator's count, which GetWarnings updates; the tree must therefore
                // be assigned after GetWarnings has run.
                NumberOfWarnings = TreeViewWarningsGenerator.Instance.WarningsCount;
            }
        }

        private int _numberOfWarnings;
        public int NumberOfWarnings
        {
            get
            {
                return _numberOfWarnings;
            }
            set
            {
                _numberOfWarnings = value;
                OnPropertyChanged(() => NumberOfWarnings);
            }
        }

        public ICommand HighlightWarningCommand
        {
            get
            {
                return new DelegateCommand(parameter =>
                {
                    var node = parameter as WarningItemObject;
                    if (node == null)
                        return;
                    // For subcategory 0 and the thermal-property categories the affected ids name
                    // element types, matched against Properties.TypeId; other categories name
                    // instances, matched by UniqueId. Highlighting by type uses only the first
                    // affected id.
                    if (node.WarningSubCategory == 0 || node.WarningSubCategory == WarningSubCategoryEnum.WallsThermalProperties ||
                        node.WarningSubCategory == WarningSubCategoryEnum.RoofsThermalProperties || node.WarningSubCategory == WarningSubCategoryEnum.FloorsThermalProperties)
                    {
                        var id = node.AffectedElementsId.FirstOrDefault();
                        // Only FPBuildingElementModel items can match here because only they
                        // expose Properties.TypeId.
                        if (id != null)
                            BuildingViewer.HighlightedBuildingMeshElements = AllElements.OfType<FPBuildingElementModel>().Where(i => i.Properties.TypeId == id.ElementId).OfType<FPMeshElementModel>().ToList();
                    }
                    else
                        BuildingViewer.HighlightedBuildingMeshElements = AllElements.Where(i => node.AffectedElementsId.Select(s => s.UniqueId).Contains(i.Id.UniqueId)).ToList();
                });
            }
        }

        public ICommand ClearHighlightWarningCommand
        {
            get
            {
                return new DelegateCommand(parameter =>
                {
                    BuildingViewer.HighlightedBuildingMeshElements = null;
                });
            }
        }

        public ICommand SelectWarningCommand
        {
            get
            {
                return new DelegateCommand(parameter =>
                {
                    // SelectWarningIdCommand sets this flag when a sub-item inside a warning row
                    // is clicked; the next call here only consumes the flag, so that click does
                    // not also toggle the row.
                    if (_subitemSelectionHandled)
                    {
                        _subitemSelectionHandled = false;
                        return;
                    }

                    var node = parameter as WarningItemObject;
                    if (node == null)
                        return;

                    // Selection is single across the whole tree: every other warning item is
                    // cleared before this one is toggled, and toggling the selected item off
                    // clears the viewer selection.
                    var others = WarningsTree.GetAllElementsFromSurfaceTreeObject<WarningItemObject>().Except(new List<WarningItemObject> { node }).ToList();
                    others.ForEach(i => i.IsSelected = false);

                    node.IsSelected = !node.IsSelected;
                    if (!node.IsSelected)
                    {
                        BuildingViewer.SelectedBuildingMeshElements = null;
                        return;
                    }

                    // Same type-versus-instance split as highlighting, but selection by type
                    // matches all affected ids, not just the first.
                    if (node.WarningSubCategory == 0 || node.WarningSubCategory == WarningSubCategoryEnum.WallsThermalProperties ||
                        node.WarningSubCategory == WarningSubCategoryEnum.FloorsThermalProperties || node.WarningSubCategory == WarningSubCategoryEnum.RoofsThermalProperties)
                        BuildingViewer.SelectedBuildingMeshElements = AllElements.OfType<FPBuildingElementModel>().Where(i => node.AffectedElementsId.Select(s => s.ElementId).Contains(i.Properties.TypeId)).Select(i => (FPMeshElementModel)i).ToList();
                    else
                        BuildingViewer.SelectedBuildingMeshElements = AllElements.Where(i => node.AffectedElementsId.Select(s => s.UniqueId).Contains(i.Id.UniqueId)).ToList();
                });
            }
        }

        public ICommand SelectWarningIdCommand
        {
            get
            {
                return new DelegateCommand(obj =>
                {
                    _subitemSelectionHandled = true;
                });
            }
        }

        public ICommand QuickFixCommand
        {
            get
            {
                return new DelegateCommand(QucikFix);
            }
        }

        public ICommand RunWizardCommand
        {
            get
            {
                return new DelegateCommand(RunWizard);
            }
        }

        public ICommand ContinueSetupCommand
        {
            get
            {
                return new DelegateCommand(ContinueSetup);
            }
        }

        public Action OnContinueSetup { get; set; }
        public Action OnTestDone { get; set; }

        public ModelCheckerVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
        {
            // Stays None until the first Test switches to WarningsMode.
            Mode = ModelCheckerModeEnum.None;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (BuildingViewer.ViewType != ViewTypeEnum.ViewBuildingElements)
                BuildingViewer.ViewType = ViewTypeEnum.ViewBuildingElements;

            // When data is already initialized the tests re-run on every activation; otherwise
            // InitData waits for DataInitialized, and OnDeactivated unsubscribes so handlers never
            // stack.
            if (BuildingViewer.IsDataInitialized)
            {
                InitData();
            }
            else
            {
                BuildingViewer.DataInitialized += InitData;
            }

            FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.ModelCheckerOpen);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Clears the viewer's selection and highlight so warning markers do not remain after
            // leaving this screen.
            if (BuildingViewer.SelectedBuildingMeshElements != null)
                BuildingViewer.SelectedBuildingMeshElements = null;

            if (BuildingViewer.HighlightedBuildingMeshElements != null)
                BuildingViewer.HighlightedBuildingMeshElements = null;

            BuildingViewer.DataInitialized -= InitData;
        }

        private void InitData()
        {
            // Must run before Test, which counts spaces and surfaces from this list.
            AllElements = Building.BuildingElements.GetAllElements().OfType<FPMeshElementModel>().Union(Building.AnalyticalSurfaces).Union(Building.AnalyticalSpaces).ToList();
            Test();
        }

        private void QucikFix()
        {
            // Navigate may return null; in that case the button stays enabled and no retest is
            // scheduled. Opening manually also counts as the suggestion, so ContinueSetup will not
            // offer it again.
            _buildingQuickFix = NavigationService.Instance.Navigate<BuildingQuickFixVM>(BuildingViewer);
            if (!_quickFixSuggested)
            {
                _quickFixSuggested = true;
            }
            if (_buildingQuickFix != null)
            {
                QuickFixEnabled = false;
                _buildingQuickFix.Disposed += QuickFixDisposed;
            }
        }

        private void QuickFixDisposed()
        {
            // Unsubscribed first so each opened quick fix screen triggers exactly one retest.
            _buildingQuickFix.Disposed -= QuickFixDisposed;

            // The retest refreshes HasNoAnalyticalProperties, which decides whether the fixed or
            // not-fixed message is shown.
            Test();

            if (HasNoAnalyticalProperties)
            {
                MessageBox.Show(Resources.AnalyticalPropertiesNotFixed, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                MessageBox.Show(Resources.AnalyticalPropertiesFixed, Resources.Info, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            QuickFixEnabled = true;
        }

        public void Test()
        {
            Warnings = ElroRia.Utils.BuildingTests.Utils.Instance.AutomaticTest();

            // True only when the glass analytical properties group holds at least one red-level
            // warning; other levels do not count.
            HasNoAnalyticalProperties = Warnings.First(i => i.SubCategory == WarningSubCategoryEnum.GlassAnalyticalProperties).Warnings.Where(i => i.WarningLevel == WarningLevelEnum.RedWarning).Any();
            // Space and surface flags come from AllElements rather than from the test results;
            // surfaces count only FPWallSurfaceModel items.
            HasNoAnalyticalSpaces = !AllElements.OfType<FPAnalyticalSpaceModel>().Any();
            HasNoAnalyticalSurfaces = !AllElements.OfType<FPWallSurfaceModel>().Any();

            // Assigned after the flags so the setter reads the count GetWarnings just produced.
            WarningsTree = TreeViewWarningsGenerator.Instance.GetWarnings(Warnings);

            Mode = ModelCheckerModeEnum.WarningsMode;

            // Fires after every test, including the retest that follows the quick fix.
            OnTestDone?.Invoke();
        }

        private void RunWizard()
        {
            // Repeated requests keep the existing wizard instead of replacing it.
            if (Mode == ModelCheckerModeEnum.WizardMode)
                return;

            Wizard = new WizardVM(this);
            Mode = ModelCheckerModeEnum.WizardMode;
        }

        private void ContinueSetup()
        {
            // Missing spaces are checked before missing surfaces; either case always stops here,
            // closing the main view on Yes and staying on the checker on No.
            if (HasNoAnalyticalSpaces)
            {
                if (MessageBox.Show(Resources.NoAnalyticalSpacesWarningMessage, Resources.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    StaticInit.MainView.Close();
                }
                return;
            }
            else if (HasNoAnalyticalSurfaces)
            {
                if (MessageBox.Show(Resources.NoAnalyticalSurfacesWarningMessage, Resources.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    StaticInit.MainView.Close();
                }
                return;
            }

            // Without glazing elements, missing glass properties never trigger the quick fix
            // prompt, e.g. a red glass warning on a model with no glazing goes straight on.
            bool doesContainGlazingElements = Building.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>().Any();

            // Setup pauses only when SuggestQuickFix opened the quick fix; a declined or earlier
            // suggestion lets setup continue with the warnings as they stand.
            if (HasNoAnalyticalProperties && doesContainGlazingElements && SuggestQuickFix())
            {
                return;
            }

            // Only groups with at least one warning are kept; the same list is set on the building
            // and written to the cache.
            List<FPElementTestModel> result = Warnings.Where(i => i.Warnings.Count > 0).ToList();
            Building.ElementWarnings = result;
            PermamentCacheManager.Instance.SetCacheModel(result);

            OnContinueSetup?.Invoke();
        }

        private bool _subitemSelectionHandled;

        private bool SuggestQuickFix()
        {
            // The flag is set before the dialog, so a No answer, or an unavailable quick fix with
            // no dialog at all, also suppresses any later prompt.
            if (_quickFixSuggested)
                return false;
            _quickFixSuggested = true;
            if (IsQuickFixAvailable && MessageBox.Show(Resources.ModelContainsElementsWithoutProperties, Resources.UseQuickFix, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                QucikFix();
                return _buildingQuickFix != null;
            }
            return false;
        }
    }
}
