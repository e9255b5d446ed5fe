/*
 * Drives the main analysis window. On construction it collects the model's windows and curtain
 * walls, their reference planes and wall openings. It then keeps one selected index per level
 * (window, curtain wall, panel, sub panel), and each index setter selects the element in Revit and
 * rebuilds a GAWindow from its exposed faces. ViewContext decides which of those setters act, so
 * SetContext and the selection handlers change the context or write the backing field before
 * assigning an index. Revit selection changes come back through CheckRevitSelection, and
 * _selectedRevitElement stops the window's own selections from echoing. Exports run on a
 * BackgroundWorker owned by an Exporter, while the dashboard, 3D viewer and zone panels are
 * refreshed through unit events and property notifications.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorneVex;
using DorneVex.Base;
using DorneVex.Utils;
using DorneVex.Utils.Attributes;
using Common_Revit;
using Common_Revit.Transactions;
using ZenmeTec.Model;
using static ZenmeTec.Model.Constants;
using ZenmeTec.Persistance;
using ZenmeTec.Reporting;
using ZenmeTec.Revit;
using RevitUtils = ZenmeTec.Revit.RevitUtils;
using ZenmeTec.Utils;
using ZenmeTec.View;
using DorneVex.Utils.Command;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenmeTec.ViewModels
{
    [Logger]
    class MainWindowVM : BindableBase
    {
        #region Class Variables

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// UpdateViewer and ClearViewer are raised by InvokeViewerUpdate and InvokeViewerClear, so
        /// the view can redraw or empty the 3D viewer.
        /// </summary>
        public event System.Action UpdateViewer;
        public event System.Action ClearViewer;

        /// <summary>
        /// Labels for the material context command. Which one shows depends on whether the selected
        /// component's material is currently excluded.
        /// </summary>
        private const string MATERIAL_CAN_BE_EXCLUDED = "Exclude Material";
        private const string MATERIAL_CAN_BE_INCLUDED = "Include Material";
        /// <summary>
        /// Tooltip texts that the CanExport getter swaps in, so the export buttons say why export
        /// is unavailable when there is nothing to export.
        /// </summary>
        private const string EXPORT_TOOLTIP_ENABLED = "Export all windows and populated curtain walls to CSV file formatted data";
        private const string EXPORT_TOOLTIP_DISABLED = "Add windows to the model or populate selected curtain walls to export glazed unit analysis results";
        private const string EXPORT_HTML_TOOLTIP_ENABLED = "Export all windows and populated curtain walls to online assembly report on the ElroRia Platform";

        private UIApplication _application;
        private Document _document;
        private RevitTransactionManager _transMan;
        private Logger _log;
        /// <summary>
        /// Curtain walls found at construction. Every curtain wall index (SelectedCurtainWall,
        /// _selectedCurtainWall) points into this list.
        /// </summary>
        private List<GACurtainWall> _curtainWalls;
        /// <summary>
        /// Reference planes keyed by panel id, used when a panel's host wall has no entry in
        /// _curtainWallPlanes. Both dictionaries are filled by ModelUtils.GetCurtainWallPanelPlanes
        /// and filled again after an orientation flip.
        /// </summary>
        private Dictionary<ElementId, Plane> _panelPlanes;
        private Dictionary<ElementId, Plane> _curtainWallPlanes;
        private List<FamilyInstance> _windows;
        private System.Collections.ObjectModel.ObservableCollection<INode> _familyInstances;
        private int _selectedWindow;
        /// <summary>
        /// Openings per host wall id, built together with _wallPlanes. A window's opening is found
        /// by its FamilyInstanceId inside its host's list.
        /// </summary>
        private Dictionary<ElementId, List<ZenmeTec.Model.WallOpening>> _wallOpenings;
        private Dictionary<ElementId, Plane> _wallPlanes;
        private GAWindow _selectedGlazedUnit;
        private int _selectedCurtainWall;
        private int _selectedCurtainWallPanel;
        private int _selectedSubPanel;
        private int _progressValue;
        private int _progressMaximum;
        private bool _showExport;
        /// <summary>
        /// Maps a material name to its excluded flag, loaded from and saved to persistence under
        /// the document title. It is passed to every face extraction, so an exclusion changes the
        /// exposed areas of later units.
        /// </summary>
        private Dictionary<string, bool> _excludedMaterials;
        private BackgroundWorker _worker;
        private string _materialContextString;
        private object _selectedObject;
        /// <summary>
        /// Maps a family name to the material ids used by that family. It is the basis of
        /// FamilyTypeTotal and CategorisedFamilyTypeTotal.
        /// </summary>
        private Dictionary<string, List<ElementId>> _familyMaterials = new Dictionary<string, List<ElementId>>();
        /// <summary>
        /// Last element this view model selected in Revit. It starts at id 0, so the first real
        /// selection is never mistaken for an echo.
        /// </summary>
        private ElementId _selectedRevitElement = new ElementId(0);
        private bool _canExport;
        private string _exportCSVTooltipText;
        private string _exportHTMLToolTipText;
        /// <summary>
        /// Populated curtain wall units keyed by the wall's integer id. One entry is enough to
        /// enable export, and entries are reused when the overview of the same wall is opened
        /// again.
        /// </summary>
        private Dictionary<int, GACurtainWallUnit> _curtainWallUnitMap = new Dictionary<int, GACurtainWallUnit>();
        private SolidColorBrush _materialContextBackground;
        private LayeredFace _selectedGlazingComponent;
        private GAMaterial _material;
        private bool _showGlazedUnit;
        private bool _showCurtainWallOverview;
        private GACurtainWallUnit _selectedCurtainWallUnit;
        private bool _showSubPanel;
        private bool _showCurtainWall;
        private ViewerVM _viewerVM;
        private Exporter _exporter;
        private ZoneVM _zoneVM;
        private bool _showPopulatedCurtainWalls;
        private bool _showUsageInfo;
        private bool _showZoneInfo;
        private DashboardVM _dashboardVM;
        private bool _showOrientationTools;
        private bool _showOrientationInView;

        #endregion

        #region Public Interface

        public Dictionary<int, GACurtainWallUnit> CurtainWallUnitMap
        {
            get
            {
                return _curtainWallUnitMap;
            }
        }

        public string CurtainWallPopulationText
        {
            get 
            { 
                // Once the selected wall has been populated, the same button reopens the cached
                // overview instead of building it.
                if (_curtainWalls.Any() && _curtainWalls[SelectedCurtainWall].CurtainWallIsPopulated)
                {
                    return "Show Curtain Wall";
                } 
                else
                {
                    return "Populate Curtain Wall";
                }
            } 
        }

        /// <summary>
        /// Text entered for an element id. It is parsed only when SelectByElementId runs.
        /// </summary>
        public string SelectedRevitId { get; set; }
        /// <summary>
        /// Integer id of the element last selected through SelectElementInView, which also raises
        /// this property.
        /// </summary>
        public int SelectedUIRevitId { get { return _selectedRevitElement.IntegerValue; } }
        public int FamilyTypeTotal { get { return _familyMaterials.Keys.Count; } }
        /// <summary>
        /// Counts family types whose materials are all categorised: every material id of the family
        /// must match a persisted material with IsAssigned set. For example, with three families
        /// where one has a single unassigned material, the result is 2. A family with no material
        /// ids also counts, because its flag list holds no false. Materials are reloaded from
        /// persistence on every read.
        /// </summary>
        public int CategorisedFamilyTypeTotal 
        { 
            get 
            {
                int total = 0;
                List<GAMaterial> materials = PersistenceUtils.LoadMaterials(_document.Title);
                
                foreach (var map in _familyMaterials)
                {
                    List<bool> isAssigned = new List<bool>();

                    foreach (ElementId id in map.Value)
                    {
                        
                        GAMaterial mat = materials.Where(mt => mt.Id == id.IntegerValue).FirstOrDefault();

                        if (mat != null && mat.IsAssigned)
                        {
                            isAssigned.Add(true);
                        }
                        else
                        {
                            isAssigned.Add(false);
                        }
                    }

                    if (!isAssigned.Contains(false))
                    {
                        total += 1;
                    }
                }

                return total; 
            } 
        }
        /// <summary>
        /// Percentage of categorised family types, truncated by the int cast: 2 of 3 gives 66.67,
        /// shown as 66.
        /// </summary>
        public int FamilyTypeProgress { get { return FamilyTypeTotal == 0 ? 0 : (int)Math.Abs((((double)CategorisedFamilyTypeTotal / (double)FamilyTypeTotal) * 100)); } }
        public bool WindowsPresent { get; set; }
        public bool CWsPresent { get; set; }
        /// <summary>
        /// Export needs at least one window or one populated curtain wall. The getter also sets
        /// both tooltip texts, so raising a change for CanExport refreshes the tooltips when the
        /// binding reads it again.
        /// </summary>
        public bool CanExport 
        { 
            get 
            {
                bool windowsPresent = _windows.Count > 0;
                bool populatedCwsPresent = _curtainWallUnitMap.Count > 0;
                bool result = windowsPresent || populatedCwsPresent;
                
                if (result)
                {
                    ExportCSVToolTipText = EXPORT_TOOLTIP_ENABLED;
                    ExportHTMLToolTipText = EXPORT_HTML_TOOLTIP_ENABLED;
                }
                else
                {
                    ExportCSVToolTipText = EXPORT_TOOLTIP_DISABLED;
                    ExportHTMLToolTipText = EXPORT_TOOLTIP_DISABLED;
                }

                return result; 
            }
        }

        public string ExportCSVToolTipText 
        { 
            get
            {
                return _exportCSVTooltipText;
            }
            set
            {
                _exportCSVTooltipText = value;
                OnPropertyChanged(nameof(ExportCSVToolTipText));
            }
        }

        public string ExportHTMLToolTipText
        {
            get
            {
                return _exportHTMLToolTipText;
            }
            set
            {
                _exportHTMLToolTipText = value;
                OnPropertyChanged(nameof(ExportHTMLToolTipText));
            }
        }

        public bool ShowExport 
        { 
            get { return _showExport; } 
            set 
            { 
                _showExport = value;
                OnPropertyChanged(nameof(ShowExport));
                OnPropertyChanged(nameof(ShowCancel));
            } 
        }

        /// <summary>
        /// Cancel shows exactly while the export buttons are hidden, that is while an export runs.
        /// ShowExport's setter raises the change for both.
        /// </summary>
        public bool ShowCancel { get { return !_showExport; } }

        /// <summary>
        /// Setting this also raises ShowCurtainWall and refills the dashboard from the selected
        /// unit.
        /// </summary>
        public bool ShowGlazedUnit
        {
            get { return _showGlazedUnit; }
            set
            {
                _showGlazedUnit = value;
                OnPropertyChanged(nameof(ShowGlazedUnit));
                OnPropertyChanged(nameof(ShowCurtainWall));
                SetDashboard();
            }
        }

        /// <summary>
        /// Copies the selected unit's figures into the dashboard, taking the metric or imperial
        /// U-value by FPConvert.IsMetric. When no dashboard exists yet, it creates one and calls
        /// itself once more to fill it. With no selected unit nothing happens.
        /// </summary>
        private void SetDashboard()
        {
            if (SelectedGlazedUnit != null)
            {
                if (_dashboardVM != null)
                {
                    if (FPConvert.IsMetric)
                    {
                        _dashboardVM.UFactor = SelectedGlazedUnit.OverallUValue;
                    }
                    else
                    {
                        _dashboardVM.UFactor = SelectedGlazedUnit.OverallUValue_Imperial;
                    }

                    _dashboardVM.PercentageFrame = SelectedGlazedUnit.TotalPercentageFrame;
                    _dashboardVM.PercentageGlazing = SelectedGlazedUnit.GetPercentageVisionGlazing();
                    _dashboardVM.RevitId = this.SelectedUIRevitId;
                    _dashboardVM.FamilySymbol = SelectedGlazedUnit.FamilySymbolName;
                    _dashboardVM.FamilyType = SelectedGlazedUnit.InstanceName;
                    _dashboardVM.Orientation = SelectedGlazedUnit.Orientation.ShortString;
                    // An undefined orientation angle is shown as 0, so the dashboard never
                    // receives NaN.
                    if (Double.IsNaN(SelectedGlazedUnit.Orientation.Angle))
                    {
                        _dashboardVM.OrientationValue = 0;
                    }
                    else
                    {
                        _dashboardVM.OrientationValue = SelectedGlazedUnit.Orientation.Angle;
                    }
                    
                }
                else
                {
                    _dashboardVM = new DashboardVM();
                    SetDashboard();
                }
            }
        }
        
        public bool ShowCurtainWall 
        {
            get
            {
                return _showCurtainWall;
            }
            set
            {
                _showCurtainWall = value;
                OnPropertyChanged(nameof(ShowCurtainWall));
            }
        }

        public bool ShowSubPanel
        {
            get
            {
                return _showSubPanel;
            }
            set
            {
                _showSubPanel = value;
                OnPropertyChanged(nameof(ShowSubPanel));
            }
        }

        public bool ShowCurtainWallOverview
        {
            get
            {
                return _showCurtainWallOverview;
            }
            set
            {
                _showCurtainWallOverview = value;

                // Opening the overview builds the curtain wall unit once. A cached entry under the
                // wall's integer id is reused; otherwise every panel becomes a GAWindow, the
                // panels are wrapped in a GACurtainWallUnit, the unit is stored in the map and the
                // wall is marked populated. Setting false only hides the overview and keeps the
                // cache.
                if (_showCurtainWallOverview)
                {
                    int cwId = _curtainWalls[SelectedCurtainWall].WallId.IntegerValue;
                    
                    List<GAWindow> subPanelUnits = new List<GAWindow>();
                    GACurtainWall selectedCW = _curtainWalls[SelectedCurtainWall];

                    if (_curtainWallUnitMap.ContainsKey(cwId))
                    {
                        SelectedCurtainWallUnit = _curtainWallUnitMap[cwId];
                    }
                    else
                    {
                        foreach (GACurtainPanel panel in selectedCW.Panels)
                        {
                            GAWindow glazedUnit = GetGlazedUnitFromCurtainWallPanel(panel);
                            subPanelUnits.Add(glazedUnit);
                        }
                        
                        var elem = _document.GetElement(_curtainWalls[SelectedCurtainWall].WallId);
                        
                        SelectedCurtainWallUnit = new GACurtainWallUnit(elem as Wall, subPanelUnits, _document, _log);
                        _curtainWallUnitMap.Add(SelectedCurtainWallUnit.WallId, SelectedCurtainWallUnit);
                        _curtainWalls[SelectedCurtainWall].CurtainWallIsPopulated = true;
                    }
                }

                OnPropertyChanged(nameof(ShowCurtainWallOverview));
                OnPropertyChanged(nameof(ShowCurtainWallPlaceHolder));
                // A newly populated wall can make export available, so CanExport is read again.
                OnPropertyChanged(nameof(CanExport));
            }
        }

        public bool ShowCurtainWallPlaceHolder
        {
            get
            {
                return !_showCurtainWallOverview;
            }
        }

        /// <summary>
        /// Each read of a command property creates a new DelegateCommand. The command holds no
        /// state of its own.
        /// </summary>
        public System.Windows.Input.ICommand MaterialContextCommand
        {
            get { return new DelegateCommand((obj) => { this.ChangeMaterialContext(); }); }
        }
        public System.Windows.Input.ICommand RefreshZones
        {
            get 
            { 
                // Reassigning the current index runs the matching setter again. That rebuilds the
                // glazed unit from the model with the current material settings and so
                // recalculates its zones. Other unit types are ignored.
                return new DelegateCommand((obj) => 
                {
                    if (SelectedGlazedUnit.GlazingUnitType == "Window")
                    {                        
                        this.SelectedWindow = SelectedWindow;
                    }
                    else if (SelectedGlazedUnit.GlazingUnitType == "Curtain Wall Panel")
                    {
                        this.SelectedCurtainWallPanel = SelectedCurtainWallPanel;
                    }

                }); 
            }
        }
        public System.Windows.Input.ICommand SelectByElementId
        {
            get { return new DelegateCommand((obj) => { this.SelectGlazedUnitByRevitId(); }); }
        }
        public ICommand ShowOrientationCommand
        {
            get { return new DelegateCommand((obj) => { this.ShowOrientation(); }); }
        }
        public ICommand FlipOrientationCommand
        {
            get { return new DelegateCommand((obj) => { this.FlipOrientation(); }); }
        }
        public System.Windows.Input.ICommand PopulateCurtainWallOverviewCommand
        {
            get { return new DelegateCommand((obj) => { this.PopulateCurtainWallOverview(); }); }
        }
        public System.Windows.Input.ICommand ShowOptionsCommand
        {
            get { return new DelegateCommand((obj) => { this.ShowOptions(); }); }
        }
        public System.Windows.Input.ICommand CancelExportToCSVCommand
        {
            get { return new DelegateCommand((obj) => { this.CancelExport(); }); }
        }
        public System.Windows.Input.ICommand ExportToCSVCommand
        {
            get { return new DelegateCommand((obj) => { this.StartExport(ExportType.Csv); }); }
        }
        public System.Windows.Input.ICommand ExportHTMLReportCommand
        {
            get { return new DelegateCommand((obj) => { this.StartExport(ExportType.Html);  }); }
        }
        public System.Windows.Input.ICommand ClearCurtainWallCommand
        {
            get { return new DelegateCommand((obj) => { this.ClearCurtainWall(); }); }
        }
        public System.Windows.Input.ICommand RefreshCurtainWallCommand
        {
            // Recomputes the overall U-value of the selected curtain wall unit in place. Nothing
            // here raises a property change.
            get { return new DelegateCommand((obj) => { this.SelectedCurtainWallUnit.GetOverallUValue(); }); }
        }

        
        public bool ShowClearCWButton
        {
            get
            {
                // The empty list is checked before indexing, so the button stays hidden in models
                // without curtain walls.
                return _curtainWalls != null && _curtainWalls.Count > 0 && _curtainWalls[SelectedCurtainWall].CurtainWallIsPopulated == true;
            }
                
        }

        public bool ShowZoneInfo
        {
            get
            {
                return _showZoneInfo;
            }
            private set
            {
                _showZoneInfo = value;
                OnPropertyChanged(nameof(ShowZoneInfo));
            }
        }

        public bool ShowPopulatedCurtainWalls
        {
            get
            {
                return _showPopulatedCurtainWalls;
            }
            private set
            {
                _showPopulatedCurtainWalls = value;
                OnPropertyChanged(nameof(ShowPopulatedCurtainWalls));
            }
        }

        public bool ShowUsageInfo
        {
            get
            {
                return _showUsageInfo;
            }
            private set
            {
                _showUsageInfo = value;
                OnPropertyChanged(nameof(ShowUsageInfo));
            }
        }

        public ZoneVM ZoneVM
        {
            get
            {
                return _zoneVM;
            }
            set
            {
                _zoneVM = value;
                OnPropertyChanged(nameof(ZoneVM));
            }
        }

        public string GettingStartedText
        {
            get
            {
                return "1. Materials: Assign categories and U- or R-Factors to geometry based on its material. "
                    + "\n"
                    + "2. Exposed Faces: Update Centre-of-panel and Edge-of-panel U-Factors. "
                    + "\n"
                    + "3. Populate all window and curtain wall panel family types that are useful."
                    + "\n"
                    + "4. Export to an online report for an overview of the glazed assemblies in the project or export to CSV file format for a full breakdown of the assemblies."
                    + "\n"
                    + "5. Exporting to Online report or CSV file will save analytical properties to be read by ElroRia for Revit.";
                    
            }
        }

        public string MaterialsTooltip
        {
            get
            {
                return "Materials: "
                    + "\n"
                    + "Assign categories and U- or R-Factors to geometry based on its material. "
                    + "\n"
                    + "Use the 'Excluded' category to ignore geometry modelled with that material if necessary. "
                    + "\n"
                    + "Click 'Refresh Zones' to update the exposed performance zones for the overall unit. ";
            }
        }

        public string ExposedFacesTooltip
        {
            get
            {
                return "Exposed Faces: " +
                    "\n" +
                    "Update Centre-of-panel and Edge-of-panel U-Factors";
            }
        }

        public string ExpFacesTooltip { get; set; }
        public List<FamilyInstance> Windows 
        { 
            get 
            {
                return _windows;
            } 
        }

        public System.Collections.ObjectModel.ObservableCollection<INode> WindowInstances
        {
            get
            {
                return _familyInstances;
            }
        }

        public List<GACurtainWall> CurtainWalls
        {
            get
            {
                return _curtainWalls;
            }
        }

        public IEnumerable<GACurtainWall> PopulatedCurtainWalls
        {
            get
            {
                // Evaluated again on each read. PopulatedCurtainWalls has to be raised after a
                // wall's populated flag changes for the bound list to refresh.
                return _curtainWalls.Where(cw => cw.CurtainWallIsPopulated);
            }
        }

        public object SelectedObject
        {
            get
            {
                return _selectedObject;
            }
            set
            {
                _selectedObject = value;

                if (_selectedObject == null)
                {
                    return;
                }

                // Maps the tree item to an index in its own list. When the view is already in the
                // item's context, the public setter does the selection. Otherwise the backing
                // field is written first: SetContext only runs the setter when the stored index
                // equals the index passed, so it then finds them equal and selects the item.
                int selectedIndex = 0;

                if (_selectedObject is FamilyInstance)
                {
                    selectedIndex = _windows.IndexOf(_selectedObject as FamilyInstance);

                    if (this.ViewContext == ViewContext.Windows)
                    {
                        SelectedWindow = selectedIndex;
                    }
                    else
                    {
                        _selectedWindow = selectedIndex;
                        SetContext(ViewContext.Windows, selectedIndex);
                    }

                    
                }
                else if (_selectedObject is GACurtainWall)
                {
                    selectedIndex = _curtainWalls.IndexOf(_selectedObject as GACurtainWall);

                    if (this.ViewContext == ViewContext.CurtainWalls)
                    {
                        SelectedCurtainWall = selectedIndex;
                    }
                    else
                    {
                        _selectedCurtainWall = selectedIndex;
                        SetContext(ViewContext.CurtainWalls, selectedIndex);
                    }
                    
                }
                else if (_selectedObject is GACurtainPanel)
                {
                    GACurtainPanel selectedPanel = _selectedObject as GACurtainPanel;
                    // A panel is matched to its wall by comparing HostId with the wall's Id. The
                    // wall index is stored directly, so the panel index that follows refers to
                    // this wall's Panels.
                    GACurtainWall selectedWall = _curtainWalls.Where(w => w.Id == selectedPanel.HostId.IntegerValue).First();
                    int cwIndexer = _curtainWalls.IndexOf(selectedWall);

                    _selectedCurtainWall = cwIndexer;
                    selectedIndex = selectedWall.Panels.IndexOf(selectedPanel);

                    if (this.ViewContext == ViewContext.CurtainWallPanels)
                    {
                        SelectedCurtainWallPanel = selectedIndex;
                    }
                    else
                    {
                        _selectedCurtainWallPanel = selectedIndex;
                        SetContext(ViewContext.CurtainWallPanels, selectedIndex);
                    }
                }

                OnPropertyChanged(nameof(SelectedObject));
            }
        }
        public GAWindow SelectedGlazedUnit 
        {
            get { return _selectedGlazedUnit; }
            // Every new unit refreshes the 3D viewer, zones and dashboard through
            // InvokeViewerUpdate, then refreshes the categorisation progress.
            set 
            {
                _selectedGlazedUnit = value;
                OnPropertyChanged(nameof(SelectedGlazedUnit));
                InvokeViewerUpdate();
                CheckProgress();
            }
        }

        public LayeredFace SelectedGlazingComponent
        {
            get
            {
                return _selectedGlazingComponent;
            }
            set 
            {
                // Setting null keeps the previous context label.
                _selectedGlazingComponent = value;

                
                // update the context to switch from removing the material from consideration to restoring it
                if (this._selectedGlazingComponent != null)
                {
                    if (_selectedGlazingComponent.MaterialExcluded)
                    {
                        this.MaterialContextString = MATERIAL_CAN_BE_INCLUDED;                    
                    }
                    else
                    {
                        this.MaterialContextString = MATERIAL_CAN_BE_EXCLUDED;
                    }
                }
                
            }
        }
        
        public GAMaterial SelectedMaterial
        {
            get
            {
                return _material;
            }
            set
            {
                _material = value;
            }
        }

        public string MaterialContextString
        {
            get
            {
                return _materialContextString;
            }
            private set
            {
                _materialContextString = value;
                OnPropertyChanged(nameof(MaterialContextString));
            }
        }

        public int SelectedWindow
        {
            get
            {
                return _selectedWindow;
            }
            set
            {                
                _selectedWindow = value;

                // Outside the Windows context only the index is stored; nothing is selected in
                // Revit or rebuilt. Inside it, the window is selected in Revit before its unit is
                // rebuilt from its faces.
                if (this.ViewContext == ViewContext.Windows)
                {
                    _log.Info("SelectedWindow: " + value.ToString());
                    SelectElementInView(_windows[value].Id);
                    SelectedGlazedUnit = GetGlazedUnitFromWindow(this.SelectedWindow);
                }

                
                // The analysis display is cleared on every change, whatever the context.
                RevitUtils.ClearAVF(_document, _application);
                
                OnPropertyChanged(nameof(SelectedWindow));                
            }
        }

        public string BreakdownView
        {
            get
            {
                // Label for the current level; each label ends with a space, and any other context
                // gives an empty string.
                switch (this.ViewContext)
                {
                    case ViewContext.Windows:
                        return "Window ";
                    case ViewContext.CurtainWalls:
                        return "Curtain Wall ";
                    case ViewContext.CurtainWallPanels:
                        return "Curtain Wall Panel ";
                    case ViewContext.CurtainWallSubPanels:
                        return "Sub Panel ";

                    default:
                        return string.Empty;
                        
                }
            }
        }

        public int SelectedCurtainWall
        {
            get 
            { 
                return _selectedCurtainWall; 
            }
            set 
            {
                // Changing the wall resets the panel index to 0, so the index never points past
                // the new wall's panel list. The orientation tools also return to their initial
                // state.
                _selectedCurtainWall = value;
                _selectedCurtainWallPanel = 0;
                ShowOrientationInView = true;
                ShowOrientationTools = false;

                // Only in the CurtainWalls context is the overview closed and the wall selected in
                // Revit. The panel and sub panel lists are refreshed in every context.
                if (this.ViewContext == ViewContext.CurtainWalls)
                {
                    _log.Info("SelectedCurtainWall: " + value.ToString());
                    ShowCurtainWallOverview = false;
                    SelectElementInView(_curtainWalls[value].WallId);
                    OnPropertyChanged(nameof(SelectedCurtainWallUnit));
                    OnPropertyChanged(nameof(CurtainWallPopulationText));
                }


                OnPropertyChanged(nameof(CurtainWallPanels));
                OnPropertyChanged(nameof(SubPanels));
                OnPropertyChanged(nameof(ShowClearCWButton));
                RevitUtils.ClearAVF(_document, _application);
            }
        }

        public GACurtainWallUnit SelectedCurtainWallUnit
        {
            get
            {
                return _selectedCurtainWallUnit;
            }
            set
            {
                _selectedCurtainWallUnit = value;
                OnPropertyChanged(nameof(SelectedCurtainWallUnit));
            }
        }

        public List<GACurtainPanel> CurtainWallPanels
        {
            get
            {
                // Requires at least one curtain wall, because it indexes _curtainWalls directly.
                return _curtainWalls[this.SelectedCurtainWall].Panels;
            }
            
        }

        public int SelectedCurtainWallPanel
        {
            get
            {
                return _selectedCurtainWallPanel;
            }
            set
            {
                // A list control reports -1 when nothing is selected; that is treated as the first
                // panel.
                if (value == -1)
                {
                    value = 0;                    
                }

                // The backing field changes only in the panel context. In other contexts an
                // assignment just clears the analysis display and refreshes SubPanels.
                if (this.ViewContext == ViewContext.CurtainWallPanels)
                {                    
                    _selectedCurtainWallPanel = value;
                    _log.Info("SelectedCurtainWallPanel: " + value.ToString());
                    ElementId selectId = _curtainWalls[_selectedCurtainWall].Panels[value].PanelId;
                    SelectElementInView(selectId);
                    SelectedGlazedUnit = GetGlazedUnitFromCurtainWallPanel(_curtainWalls[_selectedCurtainWall].Panels[value]);
                }

                RevitUtils.ClearAVF(_document, _application);
                OnPropertyChanged(nameof(SubPanels));
            }
        }

        public string WindowTitle
        {
            get
            {
                return "ElroRia";
            }
        }

        public string WindowTitle1
        {
            get
            {
                return " Thermal Analysis";
            }
        }
        public List<GASubPanel> SubPanels
        {
            get
            {
                // Returns the selected panel's sub panels only when some panel on the selected
                // wall has any. In every other case, including no walls or no panels, it returns a
                // new empty list.
                if (_curtainWalls.Count > 0)

                    if (_curtainWalls[SelectedCurtainWall].Panels.Count() > 0)
                    {
                        if (_curtainWalls[SelectedCurtainWall].Panels.Any(p => p.HasSubPanels))
                        {
                            return _curtainWalls[SelectedCurtainWall].Panels[SelectedCurtainWallPanel].SubPanels;
                        }
                    }
                
                return new List<GASubPanel>();
            }
        }

        public int SelectedSubPanel
        {
            get
            {
                return _selectedSubPanel;
            }
            set
            {
                if (value == -1)
                {
                    value = 0;
                }

                // Acts only in the sub panel context and when the selected panel has sub panels.
                // Otherwise the assignment is dropped and the stored index is unchanged.
                if (this.ViewContext == ViewContext.CurtainWallSubPanels && _curtainWalls[_selectedCurtainWall].Panels[SelectedCurtainWallPanel].HasSubPanels)
                {
                    _log.Info("SelectedSubPanel: " + value.ToString());
                    _selectedSubPanel = value;
                    ElementId selectId = _curtainWalls[_selectedCurtainWall].Panels[SelectedCurtainWallPanel].SubPanels[value].SubPanelId;
                    SelectElementInView(selectId);
                    SelectedGlazedUnit = GetGlazedUnit(_selectedSubPanel, GlazingUnitType.SubPanel);
                }               
                
            }
        }

        public DashboardVM DashboardVM 
        { 
            get 
            {
                return _dashboardVM;
            } 
        }
        public string Version { get; private set; }
        public int ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        public string ExportPath { get; set; }

        public SolidColorBrush MaterialContextBackground
        {
            get
            {
                return _materialContextBackground;
            }
            private set
            {
                _materialContextBackground = value;
                OnPropertyChanged(nameof(MaterialContextBackground));
            }
        }

        public ViewContext ViewContext { get; private set; }

        public ViewerVM ViewerVM
        {
            get
            {
                return _viewerVM;
            }
            private set
            {
                _viewerVM = value;
                OnPropertyChanged(nameof(ViewerVM));
            }
        }

        public string AreaUnits
        {
            get
            {
                if (FPConvert.IsMetric)
                {
                    return " m\u00B2 ";
                }
                else
                {
                    return " ft\u00B2 ";
                }
            }
        }

        /// <summary>
        /// ShowOrientationTools and ShowOrientationInView are kept opposite by ShowOrientation,
        /// FlipOrientation and the SelectedCurtainWall setter.
        /// </summary>
        public bool ShowOrientationTools 
        { 
            get 
            {
                return _showOrientationTools;
            } 
            set 
            {
                _showOrientationTools = value;
                OnPropertyChanged(nameof(ShowOrientationTools));
            } 
        }

        public bool ShowOrientationInView 
        { 
            get 
            {
                return _showOrientationInView;
            }
            set 
            {
                _showOrientationInView = value;
                OnPropertyChanged(nameof(ShowOrientationInView));
            } 
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Leaves every field unset. Members that read _document, _windows or _curtainWalls need
        /// the other constructor.
        /// </summary>
        public MainWindowVM()
        {

        }

        public MainWindowVM(UIApplication application, RevitTransactionManager transMan, Logger log, string version)
        {
            _application = application;
            _document = _application.ActiveUIDocument.Document;
            _transMan = transMan;
            // Subscribed here and removed in OnWindowClosing, so Revit selection changes reach
            // CheckRevitSelection for as long as the window is open.
            _transMan.RevitSelectedElementsChanged += CheckRevitSelection;
            // Excluded materials are loaded with the log parameter, because _log is assigned on
            // the next line.
            _excludedMaterials = PersistenceUtils.Load(_application.ActiveUIDocument.Document.Title, CollectionType.ExcludedMaterials, log);
            _log = log;            
            _curtainWallPlanes = new Dictionary<ElementId, Plane>();
            _panelPlanes = new Dictionary<ElementId, Plane>();
            _curtainWalls = ModelUtils.GetCurtainWalls(_document, _log);
            
            // Planes must exist before any panel or sub panel is analysed, because
            // GetPanelsPerpendicularFaces and GetGlazedUnitFromPanelSubPanel look them up.
            ModelUtils.GetCurtainWallPanelPlanes(_document, _curtainWalls, _panelPlanes, _curtainWallPlanes, _log);
            _windows = RevitUtils.GetWindows(_document);
            // Raised after _windows is set, since the CanExport getter reads _windows.Count.
            OnPropertyChanged(nameof(CanExport));
            _familyInstances = ModelUtils.GetFamilyInstances(_windows);

            // populate our dictionary of family names & materials here.
            _familyMaterials = RevitUtils.GetFamilyMaterialsMap(_document, _windows, _curtainWalls, SubPanels);

            // GetWallOpenings fills _wallPlanes, so the dictionary is created first and passed in.
            // Window analysis later reads the host wall's plane from it.
            _wallPlanes = new Dictionary<ElementId, Plane>();
            _wallOpenings = RevitUtils.GetWallOpenings(_document, _windows, _wallPlanes, _log);
            
            // SetContext only acts when the requested context differs from the current one, so
            // ViewContext is first set to another value. With windows present the first window is
            // selected; otherwise the first panel of the first curtain wall is. With neither, no
            // context is set and nothing is selected.
            if (_windows.Count > 0)
            {
                ViewContext = ViewContext.CurtainWalls;
                SetContext(ViewContext.Windows, 0);
            }
            else
            {
                if (_curtainWalls.Count > 0)
                {
                    if (_windows.Count > 0)
                    {
                        _selectedCurtainWall = 0;
                    }
                    else
                    {
                        ViewContext = ViewContext.Windows;
                        _selectedCurtainWall = 0;
                        SetContext(ViewContext.CurtainWallPanels, 0);
                    }
                }
            }
            

            this.Version = version;
            // Showing export also hides the cancel button, and the info area starts with the usage
            // notes.
            this.ShowExport = true;
            this.ShowOrientationInView = true;
            this.MaterialContextString = MATERIAL_CAN_BE_EXCLUDED;
            SetInfoPanelVisibility(InfoPanel.UsageNotes);
            SetDashboard();            
        }

        /// <summary>
        /// Text that does not parse as a double is ignored, and the unit's opening area stays as it
        /// was.
        /// </summary>
        internal void OverrideOpeningArea(string text)
        {
            double d;
            if (Double.TryParse(text, out d))
            {
                SelectedGlazedUnit.OverrideOpeningArea(d);
            }
            
        }

        /// <summary>
        /// Switches the level shown, and does nothing when the context is already current. The
        /// selection setter and the visibility flags run only when the stored index for that level
        /// already equals index, which is why callers write the backing field first. On a real
        /// switch the curtain wall overview is always closed.
        /// </summary>
        internal void SetContext(ViewContext context, int index)
        {            
            if (this.ViewContext != context)
            {
                this.ShowCurtainWallOverview = false;

                switch (context)
                {
                    case ViewContext.Windows:
                        this.ViewContext = ViewContext.Windows;

                        if (this.SelectedWindow == index)
                        {
                            // Assigning the same index runs the setter now that ViewContext has
                            // changed, which selects and rebuilds the unit.
                            SelectedWindow = index;
                            this.ShowCurtainWall = false;
                            this.ShowGlazedUnit = true;
                            this.ShowSubPanel = false;
                        }
                        break;
                    case ViewContext.CurtainWalls:
                        this.ViewContext = ViewContext.CurtainWalls;

                        if (this.SelectedCurtainWall == index)
                        {
                            SelectedCurtainWall = index;
                            this.ShowCurtainWall = true;
                            this.ShowGlazedUnit = false;
                            this.ShowSubPanel = false;
                        }
                        break;
                    case ViewContext.CurtainWallPanels:
                        this.ViewContext = ViewContext.CurtainWallPanels;

                        if (this.SelectedCurtainWallPanel == index)
                        {
                            SelectedCurtainWallPanel = index;
                            this.ShowCurtainWall = false;
                            this.ShowGlazedUnit = true;
                            this.ShowSubPanel = false;
                        }
                        break;
                    case ViewContext.CurtainWallSubPanels:
                        this.ViewContext = ViewContext.CurtainWallSubPanels;

                        if (this.SelectedSubPanel == index)
                        {
                            SelectedSubPanel = index;
                            this.ShowCurtainWall = false;
                            this.ShowGlazedUnit = false;
                            this.ShowSubPanel = true;
                        }
                        break;
                }

                OnPropertyChanged(nameof(BreakdownView));
            }
        }

        /// <summary>
        /// The selection handler is removed first, so no Revit selection event reaches this object
        /// during teardown. The analysis display is then cleared, the transaction manager and the
        /// RevitSelection instance are disposed, and the ribbon panel is enabled again.
        /// </summary>
        internal void OnWindowClosing()
        {
            _transMan.RevitSelectedElementsChanged -= CheckRevitSelection;
            RevitUtils.ClearAVF(_document, _application);
            (_transMan as Main).Dispose();
            
            EnableRibbonButtons();                      
            Revit.RevitSelection.Instance.Dispose();
        }

        internal void EnableRibbonButtons()
        {
            // Finds the panel by the name held by AppInit. If no panel has that name, nothing
            // changes.
            RibbonPanel rp = _application.GetRibbonPanels().Find(rp => rp.Name == AppInit.Instance.RibbonPanelName);
            if (rp != null)
            {
                rp.Enabled = true;
            }
        }

        /// <summary>
        /// Leaves the zone panel and returns to either the usage notes or the populated curtain
        /// wall list.
        /// </summary>
        internal void HidePerformanceZone()
        {
            SetInfoPanelVisibility(InfoPanel.Context);
        }

        #endregion

        #region Private Methods

        private void ShowOptions()
        {
            // The options dialog receives the current categorisation counts. ShowDialog blocks, so
            // the viewer update runs only after the dialog closes.
            OptionsWindow options = new OptionsWindow(new OptionsVM(this.CategorisedFamilyTypeTotal, this.FamilyTypeTotal, this.FamilyTypeProgress));
            options.ShowDialog();
            this.InvokeViewerUpdate();
        }
        
        private void PopulateCurtainWallOverview()
        {
            // Setting the overview flag builds or reuses the curtain wall unit. The notifications
            // after it let the population text, the clear button and the populated list catch up.
            this.ShowCurtainWallOverview = true;
            this.OnPropertyChanged(nameof(SelectedCurtainWall));
            this.OnPropertyChanged(nameof(ShowClearCWButton));
            this.OnPropertyChanged(nameof(PopulatedCurtainWalls));
            SetInfoPanelVisibility(InfoPanel.CurtainWallInfo);
        }
        
        private void ShowOrientation()
        {                       
            // The flags swap, so the view offers the orientation tools while the selected wall's
            // orientation is drawn in Revit.
            this.ShowOrientationInView = false;
            this.ShowOrientationTools = true;
            this._curtainWalls[SelectedCurtainWall].ShowOrientationAVF(_application);
        }

        private void FlipOrientation()
        {
            // After the wall's orientation is flipped, the panel and wall planes are recomputed
            // because face extraction measures against them. Units built earlier keep their old
            // values until they are rebuilt.
            RevitUtils.ClearAVF(_document, _application);
            this.ShowOrientationInView = true;
            this.ShowOrientationTools = false;
            this._curtainWalls[SelectedCurtainWall].FlipOrientation();
            ModelUtils.GetCurtainWallPanelPlanes(_document, _curtainWalls, _panelPlanes, _curtainWallPlanes, _log);
        }

        private void ClearCurtainWall()
        {
            // Removes the cached unit and clears the populated flag, then raises every property
            // that depends on them. This includes CanExport, which can switch the export tooltips
            // back to their disabled text.
            this._curtainWallUnitMap.Remove(this._curtainWalls[SelectedCurtainWall].Id);
            this._curtainWalls[SelectedCurtainWall].CurtainWallIsPopulated = false;
            OnPropertyChanged("CurtainWallIsPopulated");
            OnPropertyChanged(nameof(CurtainWallPopulationText));
            OnPropertyChanged(nameof(CanExport));
            OnPropertyChanged(nameof(ShowClearCWButton));
            OnPropertyChanged(nameof(PopulatedCurtainWalls));
            SetInfoPanelVisibility(InfoPanel.Context);
        }

        /// <summary>
        /// Keeps exactly one of the three info panels visible. Context picks the populated curtain
        /// wall list when at least one wall has been populated, and the usage notes otherwise. Any
        /// other value changes nothing.
        /// </summary>
        private void SetInfoPanelVisibility(InfoPanel context)
        {
            switch (context)
            {
                case InfoPanel.UsageNotes:
                    this.ShowUsageInfo = true;
                    this.ShowPopulatedCurtainWalls = false;
                    this.ShowZoneInfo = false;                    
                    break;
                case InfoPanel.CurtainWallInfo:
                    this.ShowPopulatedCurtainWalls = true;
                    this.ShowUsageInfo = false;
                    this.ShowZoneInfo = false;
                    break;
                case InfoPanel.ZoneInfo:
                    this.ShowZoneInfo = true;
                    this.ShowPopulatedCurtainWalls = false;
                    this.ShowUsageInfo = false;
                    break;
                case InfoPanel.Context:
                    if (_curtainWallUnitMap.Count > 0)
                    {
                        this.ShowPopulatedCurtainWalls = true;
                        this.ShowUsageInfo = false;
                    }
                    else
                    {
                        this.ShowUsageInfo = true;
                        this.ShowPopulatedCurtainWalls = false;
                    }
                    this.ShowZoneInfo = false;
                    
                    break;
                default:
                    break;
            }
        }

        private void CheckProgress()
        {
            // Raising these makes the bindings read CategorisedFamilyTypeTotal again, which
            // reloads the materials from persistence.
            OnPropertyChanged(nameof(CategorisedFamilyTypeTotal));
            OnPropertyChanged(nameof(FamilyTypeProgress));
        }

        private void SelectGlazedUnitByRevitId()
        {
            // Unparsable text and 0 are ignored. Any other id goes through the same lookup as a
            // selection made in Revit.
            int revitId = 0;
            if (Int32.TryParse(this.SelectedRevitId, out revitId))
            {
                if (revitId != 0)
                {
                    SelectGlazedUnitFromRevitId(revitId);
                }
                
            }
        }

        private void ChangeMaterialContext()
        {
            // Toggles the exclusion flag for the selected component's material name, adding it as
            // excluded on first use. SelectedGlazingComponent must be set.
            if (_excludedMaterials.Keys.Contains(this.SelectedGlazingComponent.MaterialName))
            {

                if (_excludedMaterials[this.SelectedGlazingComponent.MaterialName])
                {
                    _excludedMaterials[this.SelectedGlazingComponent.MaterialName] = false;
                }
                else
                {
                    _excludedMaterials[this.SelectedGlazingComponent.MaterialName] = true;
                }
            }
            else
            {
                _excludedMaterials.Add(this.SelectedGlazingComponent.MaterialName, true);


            }

            // The map is saved before the unit is rebuilt, so the persisted flags match the ones
            // the new unit's faces are extracted with.
            PersistenceUtils.Save(_document.Title, CollectionType.ExcludedMaterials, _excludedMaterials, _log);

            // The rebuild recomputes exposed areas with the new flag. It uses the selected window in
            // the window context; otherwise the selected curtain wall panel, or that panel's
            // selected sub panel when the panel has sub panels.
            if (this.ViewContext == ViewContext.Windows)
            {
                SelectedGlazedUnit = GetGlazedUnitFromWindow(this.SelectedWindow);
            }
            else if (!_curtainWalls[_selectedCurtainWall].Panels[_selectedCurtainWallPanel].HasSubPanels)
            {
                SelectedGlazedUnit = GetGlazedUnit(_selectedCurtainWallPanel, GlazingUnitType.CurtainWallPanel);
            }
            else
            {
                SelectedGlazedUnit = GetGlazedUnit(_selectedSubPanel, GlazingUnitType.SubPanel);
            }
        }

        private void CancelExport()
        {
            // CancelAsync only requests cancellation on the worker. The export work and
            // WorkerStopped handle the rest.
            if (_exporter != null && _exporter.Worker != null)
            {
                _exporter.Worker.CancelAsync();
            }
        }
        private void StartExport(ExportType exportType)
        {            
            // Hides the export buttons, resets progress and starts a fresh Exporter's worker.
            // DoWork calls the exporter with this view model, progress reports set ProgressValue,
            // and completion restores the buttons. Each export gets its own Exporter, which
            // WorkerStopped drops again.
            ShowExport = false;
            ProgressValue = 0;
            _exporter = new Exporter(exportType);
            _exporter.Worker.DoWork += ExportWork;
            _exporter.Worker.ProgressChanged += WorkerProgressChanged;
            _exporter.Worker.RunWorkerCompleted += WorkerStopped;
            _exporter.Worker.RunWorkerAsync();     
        }

        private void WorkerStopped(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run only logs the percentage reached, and ExportPath is kept.
            if (e.Cancelled)
            {
                _log.Debug("User cancelled the export at " + this.ProgressValue + "% complete");
            }
            else
            {
                _log.Debug("Export is complete");
                _log.Info("Opening explorer to export path");
                // On normal completion the file or folder in ExportPath is opened through the
                // shell. A failure to open is only logged and does not stop the cleanup below.
                if (!string.IsNullOrWhiteSpace(this.ExportPath))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = this.ExportPath,
                            UseShellExecute = true
                        });
                    }
                    catch (Exception e1)
                    {
                        _log.Error(e1);
                    }
                    

                }

                // Cleared so a later export does not open an earlier path.
                this.ExportPath = string.Empty;
            }

            this.ProgressValue = 0;
            ShowExport = true;

            // The worker is disposed and the exporter dropped, so CancelExport does nothing until
            // the next export starts.
            _exporter.Worker.Dispose();
            _exporter = null;
        }
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises ProgressChanged on the thread that started it, so
            // ProgressValue is set directly from here.
            ProgressValue = e.ProgressPercentage;
        }
        private void ExportWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and hands the DoWorkEventArgs, this view model and the
            // document to the exporter.
            this._exporter.Export(e, this, _log, _document);
        }

        /// <summary>
        /// Tries to determine if the selected element in Revit is an object that is categorised as a Window, 
        /// CurtainWall, CurtainWallPanel, or a CurtainWallSubPanel. If so it tries to select the corresponding
        /// glazed unit in the UI
        /// </summary>
        /// <param name="selection"></param>
        internal void CheckRevitSelection(List<ElementId> selection)
        {
            // Reads the current selection from the active document and acts only when exactly one
            // element is selected. Empty or multiple selections leave the UI as it is.
            UIDocument uidoc = _application.ActiveUIDocument;
            if (uidoc.Selection != null)
            {
                if (uidoc.Selection.GetElementIds().Any())
                {
                    if (uidoc.Selection.GetElementIds().Count == 1)
                    {
                        ElementId elem = uidoc.Selection.GetElementIds().FirstOrDefault();
                        SelectGlazedUnitFromRevitId(elem.IntegerValue);
                    }
                }
            }
        }

        private void SelectGlazedUnitFromRevitId(int id)
        {
            // Determine first if the revit selection was by another method then we do not need to select it in the UI
            if (id != _selectedRevitElement.IntegerValue)
            {
                // Checks windows, then curtain walls, then panels, then sub panels, and the first
                // match wins. An id that matches none still leaves ShowGlazedUnit on and
                // ShowCurtainWall off.
                ShowGlazedUnit = true;
                ShowCurtainWall = false;
                //determine if element is a window                
                if (_windows.Any(w => w.Id.IntegerValue == id))
                {
                    // The context is switched before the index is assigned, so the SelectedWindow
                    // setter selects and rebuilds the unit.
                    this.ViewContext = ViewContext.Windows;
                    int windowIndex = _windows.IndexOf(_windows.Where(w => w.Id.IntegerValue == id).First());
                    SelectedWindow = windowIndex;
                    return;
                }

                else if (_curtainWalls.Any(cw => cw.WallId.IntegerValue == id))
                {
                    ShowCurtainWall = true;
                    ShowGlazedUnit = false;
                    int cwIndexer = _curtainWalls.IndexOf(_curtainWalls.Where(w => w.WallId.IntegerValue == id).First());

                    // Same rule as SetContext: outside CurtainWalls the field is written first so
                    // SetContext runs the setter, and inside it the setter is used directly. The
                    // 3D viewer is then cleared, because a whole wall has no single glazed unit to
                    // show.
                    if (this.ViewContext != ViewContext.CurtainWalls)
                    {
                        _selectedCurtainWall = cwIndexer;
                        SetContext(ViewContext.CurtainWalls, cwIndexer);
                    }
                    else
                    {
                        SelectedCurtainWall = cwIndexer;
                    }
                    
                    InvokeViewerClear();
                    return;
                }

                //determine if element is a CW Panel
                else if (_curtainWalls.Any(cw => cw.Panels.Any(p => p.PanelId.IntegerValue == id)))
                {
                    // The wall is found through the panel's Revit host, then both indices are set.
                    // The wall setter resets the panel index to 0 before the panel setter selects
                    // the real one.
                    this.ViewContext = ViewContext.CurtainWallPanels;

                    FamilyInstance fi = _document.GetElement(new ElementId(id)) as FamilyInstance;
                    GACurtainWall wall = _curtainWalls.Where(w => w.WallId == fi.Host.Id).First();
                    GACurtainPanel panel = wall.Panels.Where(p => p.PanelId.IntegerValue == id).First();
                    
                    SelectedCurtainWall = _curtainWalls.IndexOf(wall);
                    SelectedCurtainWallPanel = wall.Panels.IndexOf(panel);
                    
                    return;
                }

                //determine if element is a sub panel
                else if (_curtainWalls.Any(cw => cw.Panels.Any(p => p.HasSubPanelId(id))))
                {
                    // For each wall holding a panel with this sub panel id, the wall and panel
                    // indices are set. The context becomes CurtainWallSubPanels when the sub panel
                    // itself is found in that panel.
                    this.ViewContext = ViewContext.CurtainWallPanels;

                    foreach (GACurtainWall wall in _curtainWalls)
                    {
                        var result = wall.Panels.Where(p => p.HasSubPanelId(id)).Select(p => p).FirstOrDefault();

                        if (result != null)
                        {
                            var sPanel = result.SubPanels.Where(sp => sp.SubPanelId.IntegerValue == id).FirstOrDefault();
                            if (sPanel != null)
                            {
                                this.ViewContext = ViewContext.CurtainWallSubPanels;
                            }

                            SelectedCurtainWall = _curtainWalls.IndexOf(wall);
                            if (sPanel != null)
                            {
                                _selectedCurtainWallPanel = wall.Panels.IndexOf(result);
                            }
                            SelectedCurtainWallPanel = wall.Panels.IndexOf(result);
                            if (sPanel != null)
                            {
                                SelectedSubPanel = result.SubPanels.IndexOf(sPanel);
                            }
                        }

                    }
                }
            }
        }

        //For determining the orientation of the overall curtain wall run of sub panels that are
        //Located within one Revit panel in a standard CW system
        private Orientation GetOrientationFromSubPanels(List<GAWindow> subPanelUnits)
        {
            // Sorts the units by orientation number and takes the middle element. With five units
            // that is index 2; with four it is also index 2, the upper of the two middles.
            var distinctSubPanels = subPanelUnits.OrderBy(s => s.Orientation.Number).Distinct();
            GAWindow medianSubPanel = distinctSubPanels.ElementAt(distinctSubPanels.Count() / 2);
            return medianSubPanel.Orientation;
        }

        private void SelectElementInView(ElementId id)
        {
            // Selection in Revit happens only outside family documents and when the title equals
            // Constants.ModelName. The id is stored before Revit's selection changes, so
            // SelectGlazedUnitFromRevitId recognises the selection event that follows and ignores
            // it.
            if (!_application.ActiveUIDocument.Document.IsFamilyDocument && _application.ActiveUIDocument.Document.Title == Model.Constants.ModelName)
            {
                _selectedRevitElement = id;
                OnPropertyChanged(nameof(SelectedUIRevitId));
                OnPropertyChanged(nameof(BreakdownView));
                List<ElementId> ids = new List<ElementId>() { id };
                _application.ActiveUIDocument.Selection.SetElementIds(ids);
                _application.ActiveUIDocument.ShowElements(ids);
            }
            
        }

        internal GAWindow GetGlazedUnitFromWindow(int selectedWindow)
        {
            // Builds the unit for the window at SelectedWindow and wires its highlighting, zone
            // and dashboard events back to this view model. It then fills the material layers of
            // the exposed components and computes the zones.
            GAWindow unit = GetGlazedUnit(this.SelectedWindow, GlazingUnitType.Window);
            unit.HighlightingChanged += InvokeViewerUpdate;
            unit.ShowZone += SetUpZoneVM;
            unit.UpdateDashboard += OnDashboardUpdated;
            IEnumerable<LayeredFace> lfs = unit.Components;
            LayeredFace.GetMaterialLayers(ref lfs, unit.AllComponents, _log);
            unit.GetZones(_log);
            
            return unit;
        }

        internal GAWindow GetGlazedUnitFromCurtainWallPanel(GACurtainPanel panel)
        {
            // Builds a panel unit from the panel's faces, then sets id, names, opening dimensions
            // and host from the panel element itself. Sub panels become child units whose
            // components are merged into the parent, so the panel's layers and zones cover all of
            // them.
            List<LayeredFace> layedFaces = GetPanelsPerpendicularFaces(panel.PanelId);
            GAWindow glazedPanelUnit = GetGlazedUnit(layedFaces, null, _selectedCurtainWallPanel, GlazingUnitType.CurtainWallPanel);
            glazedPanelUnit.HighlightingChanged += InvokeViewerUpdate;
            glazedPanelUnit.ShowZone += SetUpZoneVM;
            glazedPanelUnit.UpdateDashboard += OnDashboardUpdated;

            Element panelElement = _document.GetElement(panel.PanelId);
            glazedPanelUnit.Id = panel.PanelId;
            glazedPanelUnit.InstanceName = panelElement.Name;
            // The panel element is read as a Panel to reach its symbol's family name.
            glazedPanelUnit.FamilySymbolName = (((panelElement as FamilyInstance) as Panel).Symbol as ElementType).FamilyName;
            glazedPanelUnit.OpeningDims = RevitUtils.GetOpeningDimensionValues(panelElement as Panel, _log);            
            glazedPanelUnit.HostId = panel.HostId;
            glazedPanelUnit.PopulateSHGCandVLTValues();

            if (panel.HasSubPanels)
            {
                if (glazedPanelUnit.GlazingUnitType != "Curtain Wall Panel")
                {
                    glazedPanelUnit.SetGlazedUnitTypeToCWPanel();
                }
                foreach (var sp in panel.SubPanels)
                {
                    GAWindow subPanelUnit = GetGlazedUnitFromPanelSubPanel(sp);
                    glazedPanelUnit.ChildUnits.Add(subPanelUnit);
                    glazedPanelUnit.AllComponents.AddRange(subPanelUnit.AllComponents);

                    foreach (LayeredFace subPanelLayer in subPanelUnit.Components)
                    {
                        glazedPanelUnit.Components.Add(subPanelLayer);
                    }
                }
            }

            // A panel without a usable angle takes the average angle of its children; for example,
            // 90 and 100 give 95. If any child's angle is NaN, the average is NaN too and the host
            // wall's orientation is used. A panel without children keeps the NaN orientation.
            if (Double.IsNaN(glazedPanelUnit.Orientation.Angle))
            {
                if (glazedPanelUnit.ChildUnits.Count > 0)
                {
                    double avg = glazedPanelUnit.ChildUnits.Select(a => a.Orientation.Angle).Average();
                    if (!Double.IsNaN(avg))
                    {
                        glazedPanelUnit.Orientation = Orientation.ExtractOrientation(avg);
                    }
                    else
                    {
                        glazedPanelUnit.Orientation = _curtainWalls.Where(cw => cw.WallId == glazedPanelUnit.HostId).First().Orientation;
                    }
                }
            }

            IEnumerable<LayeredFace> lfs = glazedPanelUnit.Components;
            LayeredFace.GetMaterialLayers(ref lfs, glazedPanelUnit.AllComponents, _log);
            glazedPanelUnit.GetZones(_log);

            return glazedPanelUnit;
        }

        private GAWindow GetGlazedUnitFromPanelSubPanel(GASubPanel subPanel)
        {
            // Builds a sub panel unit against the host curtain wall's plane, or the panel's plane
            // when the wall has none. Index -1 makes GetFamilyInstanceDetails return empty
            // details, so id, names and host are filled in here and the opening dimensions stay
            // empty.
            FamilyInstance subPanelInstance = _document.GetElement(subPanel.SubPanelId) as FamilyInstance;

            // get the host cw's orientation
            Plane hostPlane;
            if (_curtainWallPlanes.ContainsKey(subPanel.CurtainWallId))
            {
                hostPlane = _curtainWallPlanes[subPanel.CurtainWallId];
            }
            else
            {
                hostPlane = _panelPlanes[subPanel.PanelId];
            }

            List<LayeredFace> subPanelFaces = ModelUtils.GetPerpendicularFaces(_application, subPanelInstance, _excludedMaterials, hostPlane, _log);
            GAWindow unit = GetGlazedUnit(subPanelFaces, null, -1, GlazingUnitType.SubPanel);

            unit.Id = subPanel.SubPanelId;
            unit.InstanceName = subPanelInstance.Name;
            unit.FamilySymbolName = subPanelInstance.Symbol.FamilyName;
            unit.OpeningDims = new OpeningDimension();
            unit.HostId = subPanel.CurtainWallId;

            return unit;
        }

        private GAWindow GetGlazedUnit(int selectedUnit, GlazingUnitType glazingType)
        {
            // Extracts the faces of the unit at selectedUnit, measured against the matching
            // reference plane, and passes them to the face-based overload. Windows use their host
            // wall's plane and opening; panels and sub panels go through
            // GetPanelsPerpendicularFaces. Any other type is logged and yields null.
            FamilyInstance window;

            switch (glazingType)
            {
                case GlazingUnitType.Window:
                    window = _windows[selectedUnit];
                    // Both lookups are keyed on the host wall id, so every analysed window needs
                    // its host recorded by GetWallOpenings.
                    Plane wallPlane = _wallPlanes[window.Host.Id];
                    ZenmeTec.Model.WallOpening opening = _wallOpenings[window.Host.Id].Where(o => o.FamilyInstanceId == window.Id).FirstOrDefault();
                    List<LayeredFace> layeredFaces = ModelUtils.GetPerpendicularFaces(_application, window, _excludedMaterials, wallPlane, _log);

                    return GetGlazedUnit(layeredFaces, opening, selectedUnit, GlazingUnitType.Window);                    

                case GlazingUnitType.CurtainWallPanel:
                    ElementId panelId = _curtainWalls[SelectedCurtainWall].Panels[selectedUnit].PanelId;
                    List<LayeredFace> layeredFacesFromPanel = GetPanelsPerpendicularFaces(panelId);
                    return GetGlazedUnit(layeredFacesFromPanel, null, selectedUnit, GlazingUnitType.CurtainWallPanel);
                    

                case GlazingUnitType.SubPanel:
                    // Sub panels are indexed within the selected panel of the selected wall.
                    ElementId subPanelId = _curtainWalls[SelectedCurtainWall].Panels[SelectedCurtainWallPanel].SubPanels[selectedUnit].SubPanelId;
                    List<LayeredFace> layedFacesFromSubPanel = GetPanelsPerpendicularFaces(subPanelId);
                    return GetGlazedUnit(layedFacesFromSubPanel, null, selectedUnit, GlazingUnitType.SubPanel);
                    

                default:
                    _log.Error("Unsupported glazing type");
                    return null;
                    
            }   
        }

        private List<LayeredFace> GetPanelsPerpendicularFaces(ElementId panelId)
        {
            // Uses the host curtain wall's plane when one was recorded, and the panel's own plane
            // otherwise. Any exception, such as an element that is not a family instance or a
            // missing plane key, is logged and gives an empty list, which the face-based
            // GetGlazedUnit turns into GAWindow.Invalid.
            try
            {
                FamilyInstance panel = _document.GetElement(panelId) as FamilyInstance;
                Plane wallPlane;
                if (_curtainWallPlanes.ContainsKey(panel.Host.Id))
                {
                    wallPlane = _curtainWallPlanes[panel.Host.Id];
                }
                else
                {
                    wallPlane = _panelPlanes[panelId];
                }
                return ModelUtils.GetPerpendicularFaces(_application, panel, _excludedMaterials, wallPlane, _log);
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message + "; " + ex.StackTrace);
                return new List<LayeredFace>();
            }
        }

        private GAWindow GetGlazedUnit(List<LayeredFace> layeredFaces, ZenmeTec.Model.WallOpening opening, int unitIndex, GlazingUnitType glazingType)
        {
            // Computes how much of each face is visible from the reference side. Faces whose
            // normal matches the reference plane are grouped by distance from it, and the first
            // group is the reference, counted at full area. Every face in a later group has the
            // union of all earlier groups subtracted from its polygon, and what remains is its
            // exposed area.
            var groupedLF = layeredFaces.Where(lf => lf.NormalMatchesRefPlane == true).GroupBy(g => g.DistFromRefPlane);
            int count = groupedLF.Count();

            if (count > 0)
            {
                LayeredFace referenceFace = groupedLF.ElementAt(0).First();

                //Debug
                _log.Debug("Reference face group: " + groupedLF.ElementAt(0).Count() + " face(s)" + "\n");

                // Groups are walked from the last down to 1; group 0 never has anything
                // subtracted.
                for (int i = count - 1; i > 0; i--)
                {
                    foreach(LayeredFace face in groupedLF.ElementAt(i))
                    {
                        //Debug
                        _log.Debug("Subject group " + (i + 1) + ", Area: " + RevitConvert.ConvertFromInternalUnits(face.Face.Area, DorneVex_22.Enums.RevitUnitType.SquareMeter) + ", " + face.Face.MaterialElementId);
                        // One Clipper builds the union: the first polygon added is the subject and
                        // all later ones are clip paths. A union with non-zero filling then merges
                        // every face of the groups from i - 1 down to 0.
                        Clipper difference = new Clipper() { StrictlySimple = true };
                        List<List<IntPoint>> unionResult = new List<List<IntPoint>>();
                        bool subjectIsSet = false;
                        double unionGroupArea = 0;

                        for (int j = i - 1; j >= 0; j--)
                        {
                            //Debug
                            _log.Debug("Union group " + (j + 1));

                            foreach (LayeredFace current in groupedLF.ElementAt(j))
                            {
                                //Debug
                                _log.Debug("Subject is set? : " + subjectIsSet);
                                _log.Debug("Adding face " + current.Face.MaterialElementId + ", " + current.MaterialName + ", Area: " + ClipperUtils.GetAreaOfPolygons(current.Polygon) + " to union group");
                                unionGroupArea += ClipperUtils.GetAreaOfPolygons(current.Polygon);

                                if (subjectIsSet)
                                {
                                    difference.AddPaths(current.Polygon, PolyType.ptClip, true);                                    
                                }
                                else
                                {
                                    difference.AddPaths(current.Polygon, PolyType.ptSubject, true);                                    
                                    subjectIsSet = true;
                                }

                            }
                        }

                        difference.Execute(ClipType.ctUnion, unionResult, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
                        // If the union is empty, the face's ExposedArea is not set here.
                        if(unionResult.Count > 0)
                        {
                            

                            // The face polygon is the subject and the union is the clip, so the
                            // difference leaves the part not covered by earlier groups. For
                            // example, a 2 m² face of which 0.5 m² is covered keeps 1.5 m².
                            Clipper subtract = new Clipper();
                            List<List<IntPoint>> subtractResult = new List<List<IntPoint>>();

                            // Debug
                            _log.Debug("Difference check");
                            _log.Debug("Adding face " + face.Face.MaterialElementId + ", " + face.MaterialName + ", Area: " + ClipperUtils.GetAreaOfPolygons(face.Polygon) + " to difference group");
                            subtract.AddPaths(face.Polygon, PolyType.ptSubject, true);

                            foreach (List<IntPoint> resultPath in unionResult)
                            {
                                subtract.AddPath(resultPath, PolyType.ptClip, true);
                            }

                            subtract.Execute(ClipType.ctDifference, subtractResult, PolyFillType.pftPositive, PolyFillType.pftPositive);

                            if (subtractResult.Count > 0)
                            {
                                face.ExposedArea = ClipperUtils.GetAreaOfPolygons(subtractResult);

                                //Debug
                                _log.Debug("Difference result for Face material " + face.Face.MaterialElementId + ", " + face.MaterialName+", Area: " + Math.Round(face.ExposedArea, 2) + " m2");
                            }
                            else
                            {
                                // A face fully covered by earlier groups counts as zero area. It
                                // is dropped below unless its material is excluded.
                                face.ExposedArea = 0;

                                //Debug
                                _log.Debug("No result for Face material " + face.Face.MaterialElementId + ", " + face.MaterialName + ". Area discounted");
                            }                            
                        }
                    }
                }

                foreach(LayeredFace referenceFaceSegment in groupedLF.ElementAt(0))
                {
                    // Reference faces use their full area, converted from Revit internal units to
                    // square metres.
                    referenceFaceSegment.ExposedArea = RevitConvert.ConvertFromInternalUnits(referenceFaceSegment.Face.Area, DorneVex_22.Enums.RevitUnitType.SquareMeter);
                }

                // Only faces with exposed area become components. Excluded materials are kept even
                // at zero area, so they still appear as components.
                IEnumerable<LayeredFace> exposedLayeredFaces = layeredFaces.Where(lf => lf.ExposedArea > 0 || (lf.ExposedArea == 0 && lf.MaterialExcluded));

                // Element id, names and opening dimensions come from the indexed model element;
                // for index -1 they are empty defaults.
                var details = GetFamilyInstanceDetails(unitIndex, glazingType);
                GAWindow glazedUnit = new GAWindow(details.Item1, details.Item2, details.Item3, glazingType, details.Item4);
                // The unit's orientation comes from the first face whose normal matches the
                // reference plane.
                double angleToNorth = layeredFaces.Where(lf => lf.NormalMatchesRefPlane == true).First().AngleToNorth;
                glazedUnit.Orientation = Orientation.ExtractOrientation(angleToNorth);
                
                //Debug
                double overallExposedArea = 0;
                foreach(LayeredFace face in exposedLayeredFaces)
                {
                    overallExposedArea += face.ExposedArea;
                    _log.Debug("Face material " + face.Face.MaterialElementId + " area: " + face.ExposedArea + " m2");
                    glazedUnit.Components.Add(face);
                    glazedUnit.Subscribe(face.Material, null);
                }

                // AllComponents keeps every extracted face, covered and non-matching ones
                // included, while Components holds only the exposed ones.
                glazedUnit.AllComponents = layeredFaces;

                //Debug
                _log.Debug("Overall exposed area: " + overallExposedArea + " m2" + "\n");
                
                return glazedUnit;
            }
            else
            {
                // With no face facing the reference plane there is nothing to measure, so
                // GAWindow.Invalid is returned instead of a unit.
                _log.Error("Face group count was zero");
                return GAWindow.Invalid;
            }            
        }

        private Tuple<ElementId, string, string, OpeningDimension> GetFamilyInstanceDetails(int index, GlazingUnitType glazingType)
        {
            // Returns element id, instance name, family name and opening dimensions for the unit
            // at index. Index -1 returns InvalidElementId, empty names and an empty
            // OpeningDimension. Panel indices use the selected wall, and sub panel indices use its
            // selected panel.
            ElementId elemId = ElementId.InvalidElementId;
            string detailsSymbolName = string.Empty;
            string detailsSymbolFamilyName = string.Empty;
            OpeningDimension openingDimension = new OpeningDimension();

            if (index == -1)
            {
                return new Tuple<ElementId, string, string, OpeningDimension>(elemId, detailsSymbolName, detailsSymbolFamilyName, openingDimension);
            }
            switch (glazingType)
            {
                case GlazingUnitType.Window:
                    elemId = _windows[index].Id;
                    detailsSymbolName = _windows[index].Name;
                    openingDimension = RevitUtils.GetOpeningDimensionsWindows(_windows[index], _windows[index].Host, _log, _document);
                    detailsSymbolFamilyName = _windows[index].Symbol.FamilyName;
                    break;
                case GlazingUnitType.CurtainWallPanel:
                    ElementId panelId = _curtainWalls[_selectedCurtainWall].Panels[index].PanelId;
                    Element panelElement = _document.GetElement(panelId);                    
                    elemId = panelId;
                    detailsSymbolName = panelElement.Name;
                    openingDimension = RevitUtils.GetOpeningDimensionValues(panelElement as Panel, _log);
                    detailsSymbolFamilyName = (((panelElement as FamilyInstance) as Panel).Symbol as ElementType).FamilyName;
                    break;
                case GlazingUnitType.SubPanel:
                    elemId = _curtainWalls[_selectedCurtainWall].Panels[SelectedCurtainWallPanel].SubPanels[index].SubPanelId;
                    Element curtainWall = _document.GetElement(_curtainWalls[_selectedCurtainWall].WallId);
                    Element window = _document.GetElement(elemId);

                    detailsSymbolName = window.Name;
                    openingDimension = new OpeningDimension();
                    // For a sub panel the third value is the symbol's Name rather than its family
                    // name, and the opening dimensions stay empty.
                    detailsSymbolFamilyName = (window as FamilyInstance).Symbol.Name;
                    break;
                default:
                    break;
            }

            return new Tuple<ElementId, string, string, OpeningDimension>(elemId, detailsSymbolName, detailsSymbolFamilyName, openingDimension);
        }

        private void DrawTheFacesInRevit(ZenmeTec.Model.WallOpening opening, List<LayeredFace> layeredFaces)
        {
            foreach (LayeredFace layeredFace in layeredFaces)
            {
                // Each face's projected curve loop is queued on the transaction manager as its own
                // drawing transaction, rather than opening a transaction here.
                _transMan.AddToTransactionQueue(RevitUtils.DrawFaceInView(new List<CurveLoop>() { layeredFace.ProjectedCurveLoop }, false, _application, _document));
            }
        }

        private void InvokeViewerUpdate()
        {
            // Creates the viewer model once, with the first unit shown; later updates go through
            // UpdateViewer. Any open zone view is closed first, the new unit's zones are
            // refreshed, and the dashboard is refilled before the event fires.
            if (_viewerVM == null)
            {
                this.ViewerVM = new ViewerVM(_document, this.SelectedGlazedUnit);
            }

            if (this._zoneVM != null)
            {
                SetInfoPanelVisibility(InfoPanel.Context);
                this.ZoneVM = null;
            }

            if (SelectedGlazedUnit?.Zones != null)
            {
                foreach (var z in SelectedGlazedUnit.Zones)
                {
                    z.RefreshZones();
                }
                
            }
            
            SetDashboard();
            UpdateViewer?.Invoke();
        }

        private void SetUpZoneVM(ZoneVM vm)
        {
            // Handler for a unit's ShowZone event. Highlighting is cleared before the zone panel
            // takes over the info area.
            SelectedGlazedUnit.ClearHighlighting();
            this.ZoneVM = vm;               
            SetInfoPanelVisibility(InfoPanel.ZoneInfo);
        }

        private void OnDashboardUpdated()
        {
            // Handler for a unit's UpdateDashboard event. Unlike SetDashboard, it updates only the
            // U-factor and the frame and glazing percentages, and it does nothing before a
            // dashboard exists.
            if (this._dashboardVM != null)
            {

                if (FPConvert.IsMetric)
                {
                    _dashboardVM.UFactor = SelectedGlazedUnit.OverallUValue;
                }
                else
                {
                    _dashboardVM.UFactor = SelectedGlazedUnit.OverallUValue_Imperial;
                }                
                _dashboardVM.PercentageFrame = SelectedGlazedUnit.TotalPercentageFrame;
                _dashboardVM.PercentageGlazing = SelectedGlazedUnit.GetPercentageVisionGlazing();
            }
        }

        private void InvokeViewerClear()
        {
            // Used when a whole curtain wall is selected: the info area returns to its context
            // panel, any zone view closes and the viewer is told to clear.
            SetInfoPanelVisibility(InfoPanel.Context);
            if (this._zoneVM != null)
            {
                this.ZoneVM = null;
            }

            ClearViewer?.Invoke();
        }

        internal string GetFileName()
        {
            // File name part of the document's path, without its folders.
            return Path.GetFileName(_document.PathName);
        }

        #endregion        
    }
}
