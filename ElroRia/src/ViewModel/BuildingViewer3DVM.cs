/*
 * Builds and recolours the 3D scene of a building for a WPF viewer from the shared Building data.
 * GenerateModel assigns colours and materials to building elements, analytical surfaces, spaces
 * and level grids, then publishes the mesh and line lists the view binds to, and finally sets
 * IsDataInitialized. After that, changing the view type, the room-bounding filter or the surface
 * toggles rebuilds BuildingMeshElements through GetModelItems, while a new surface display style
 * recolours the existing face materials in place. Action callbacks such as ViewTypeChanged,
 * SurfacesStyleChanged, DataInitialized and OnReset let the view react. Commands toggle display
 * flags, cycle the camera, open advanced settings and save a viewport snapshot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.UserControls._3DViewport;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace ElroRia.ViewModel;

public class BuildingViewer3DVM : FPViewModelBase
{
    /// <summary>
    /// Filled by GenerateModel from GetAllElements(null); GetModelItems reads it only when
    /// RoomBoundingOnly is set, so that branch depends on GenerateModel having run.
    /// </summary>
    private List<FPBuildingElementModel> _allBuildingElements;


    private bool _advancedSettingsAvailable;
    private List<FPMeshElementModel> _buildingMeshElements;
    private List<FPMeshElementModel> _selectedBuildingMeshElements;
    private List<FPMeshElementModel> _highlightedBuildingMeshElements;
    private List<FPLineElementModel> _buildingLineElements;
    private List<FPLineElementModel> _selectedBuildingLineElements;
    private ViewTypeEnum _viewType;
    private bool _roomBoundingEnabled;
    private bool _roomBoundingOnly;
    private CameraTypeEnum _cameraType;

    private bool _shadowMapping;
    private bool _showZeroLevelGrid;
    private bool _showEnergyModelAndBuildingElements;
    private bool _showRoofsAndFloorsSurfaces;
    private SelectionDisplayEnum _surfaceDisplayStyle;

    public bool IsDataInitialized { get; private set; }
    public bool Reset { get; set; } = true;
    public AdvancedViewerSettingsVM AdvancedViewerSettings { get; set; }

    public bool AdvancedSettingsAvailable
    {
        get => _advancedSettingsAvailable;
        set
        {
            _advancedSettingsAvailable = value;
            OnPropertyChanged(() => AdvancedSettingsAvailable);
        }
    }
    
    public List<FPMeshElementModel> BuildingMeshElements
    {
        get => _buildingMeshElements;
        set
        {
            _buildingMeshElements = value;
            OnPropertyChanged(() => BuildingMeshElements);
        }
    }

    public List<FPMeshElementModel> SelectedBuildingMeshElements
    {
        get => _selectedBuildingMeshElements;
        set
        {
            _selectedBuildingMeshElements = value;
            OnPropertyChanged(() => SelectedBuildingMeshElements);
        }
    }

    public List<FPMeshElementModel> HighlightedBuildingMeshElements
    {
        get => _highlightedBuildingMeshElements;
        set
        {
            _highlightedBuildingMeshElements = value;
            OnPropertyChanged(() => HighlightedBuildingMeshElements);
        }
    }

    public List<FPLineElementModel> BuildingLineElements
    {
        get => _buildingLineElements;
        set
        {
            _buildingLineElements = value;
            OnPropertyChanged(() => BuildingLineElements);
        }
    }

    public List<FPLineElementModel> SelectedBuildingLineElements
    {
        get => _selectedBuildingLineElements;
        set
        {
            _selectedBuildingLineElements = value;
            OnPropertyChanged(() => SelectedBuildingLineElements);
        }
    }

    /// <summary>
    /// The room-bounding filter is offered only in the building-element view, and any active filter
    /// is cleared first, so the rebuild below uses the switch on the new view type rather than the
    /// room-bounding branch.
    /// </summary>
    public ViewTypeEnum ViewType
    {
        get => _viewType;
        set
        {
            _viewType = value;
            RoomBoundingEnabled = value == ViewTypeEnum.ViewBuildingElements;

            if (RoomBoundingOnly)
            {
                RoomBoundingOnly = false;
            }
            OnPropertyChanged(() => ViewType);

            // Before GenerateModel, including the constructor call, only the flags are stored; no
            // list is rebuilt and ViewTypeChanged is not raised.
            if (!IsDataInitialized) return;

            BuildingMeshElements = GetModelItems();
            ViewTypeChanged?.Invoke(value);
        }
    }
 
    public bool RoomBoundingEnabled
    {
        get => _roomBoundingEnabled;
        set
        {
            _roomBoundingEnabled = value;
            OnPropertyChanged(() => RoomBoundingEnabled);
        }
    }

    /// <summary>
    /// When true, this overrides the view type entirely in GetModelItems; the list is rebuilt only
    /// once data exists.
    /// </summary>
    public bool RoomBoundingOnly
    {
        get => _roomBoundingOnly;
        set
        {
            _roomBoundingOnly = value;
            OnPropertyChanged(() => RoomBoundingOnly);
            if (!IsDataInitialized) return;

            BuildingMeshElements = GetModelItems();
        }
    }
    public CameraTypeEnum CameraType
    {
        get => _cameraType;
        set
        {
            _cameraType = value;
            OnPropertyChanged(() => CameraType);
        }
    }

    public bool ShadowMapping
    {
        get => _shadowMapping;
        set
        {
            _shadowMapping = value;
            OnPropertyChanged(() => ShadowMapping);
        }
    }

    public bool ShowZeroLevelGrid
    {
        get => _showZeroLevelGrid;
        set
        {
            _showZeroLevelGrid = value;
            OnPropertyChanged(() => ShowZeroLevelGrid);
        }
    }

    /// <summary>
    /// Rebuilds the mesh list once data exists; EnergyModelStyleSwitch also reports the new value
    /// through EnergyModelStyleChanged.
    /// </summary>
    public bool ShowEnergyModelAndBuildingElements
    {
        get => _showEnergyModelAndBuildingElements;
        set
        {
            _showEnergyModelAndBuildingElements = value;
            OnPropertyChanged(() => ShowEnergyModelAndBuildingElements);

            if (!IsDataInitialized) return;
            BuildingMeshElements = GetModelItems();
        }
    }

    /// <summary>
    /// Only the analytical-surfaces view reads this flag; when it is false, only wall surfaces are
    /// kept there.
    /// </summary>
    public bool ShowRoofsAndFloorsSurfaces
    {
        get => _showRoofsAndFloorsSurfaces;
        set
        {
            _showRoofsAndFloorsSurfaces = value;
            OnPropertyChanged(() => ShowRoofsAndFloorsSurfaces);

            if (!IsDataInitialized) return;

            BuildingMeshElements = GetModelItems();
        }
    }

    /// <summary>
    /// Unlike the other toggles, this recolours immediately with no IsDataInitialized check, so it
    /// also runs from the constructor over whatever analytical surfaces Building holds at that
    /// time.
    /// </summary>
    public SelectionDisplayEnum SurfaceDisplayStyle
    {
        get => _surfaceDisplayStyle;
        set
        {
            _surfaceDisplayStyle = value;
            OnPropertyChanged(() => SurfaceDisplayStyle);
            SurfaceDisplayStyleChaged();
        }
    }

    public HighlightedMeshElementDetailsVM HighlightedElementDetails { get; set; }

    /// <summary>
    /// Each getter access creates a new DelegateCommand, so the commands hold no state of their
    /// own.
    /// </summary>
    public ICommand ShowRoomBoundingCommand =>
        new DelegateCommand(() => { RoomBoundingOnly = !RoomBoundingOnly; });

    public ICommand ShowZeroLevelGridCommand =>
        new DelegateCommand(() => { ShowZeroLevelGrid = !ShowZeroLevelGrid; });

    /// <summary>
    /// Advances the camera type with EnumNext, then raises OnReset so the view can be reset for the
    /// new camera.
    /// </summary>
    public ICommand ChangeCameraTypeCommand => new DelegateCommand(() =>
    {
        CameraType = CameraType.EnumNext();
        OnReset?.Invoke();
    });

    public ICommand ShadowMappingSwitchCommand => new DelegateCommand(() => { ShadowMapping = !ShadowMapping; });

    public ICommand TakeSnapshotCommand => new DelegateCommand(TakeSnapshot);
    public ICommand RefreshViewerCommand => new DelegateCommand(() => { OnReset?.Invoke(); });

    public ICommand AdvancedSettingsCommand => new DelegateCommand(AdvancedSettings);

    public ICommand EnergyModelStyleSwitchCommand => new DelegateCommand(EnergyModelStyleSwitch);

    public Action<ViewTypeEnum> ViewTypeChanged { get; set; }
    public Action<bool> EnergyModelStyleChanged { get; set; }
    public Action SurfacesStyleChanged { get; set; }
    public Action DataInitialized { get; set; }
    
    public Action OnReset { get; set; }

    /// <summary>
    /// ViewType is set before any data exists, so only RoomBoundingEnabled and the flags change
    /// here; the mesh lists stay null until GenerateModel.
    /// </summary>
    public BuildingViewer3DVM(ViewTypeEnum defaultViewType)
    {
        AdvancedSettingsAvailable= true;
        ViewType = defaultViewType;
        SurfaceDisplayStyle = SelectionDisplayEnum.Glazing;
        HighlightedElementDetails = new HighlightedMeshElementDetailsVM();

    }

    /// <summary>
    /// Order matters: elements are read first, colours and materials are applied, the lists are
    /// published, and IsDataInitialized is set last.
    /// </summary>
    public void GenerateModel()
    {
        _allBuildingElements = Building.BuildingElements.GetAllElements(null);

        GenerateBuildingElements();
        GenerateSurfaceElements();
        GenerateSpaceElements();

        // These run while IsDataInitialized may still be false, so on a first call their setters
        // do not rebuild; the full list is assigned just below.
        ShowEnergyModelAndBuildingElements = true;
        ShowRoofsAndFloorsSurfaces = true;

        // Always includes all three groups regardless of ViewType; Union drops duplicates by the
        // element type's default equality.
        BuildingMeshElements = Building.BuildingElements.OfType<FPMeshElementModel>()
            .Union(Building.AnalyticalSurfaces)
            .Union(Building.AnalyticalSpaces).ToList();

        // Maps the previous selection onto the new element instances by UniqueId. For example, if
        // A and B were selected and only A still exists, the selection becomes the new instance of
        // A.
        if (SelectedBuildingMeshElements != null)
        {
            SelectedBuildingMeshElements = BuildingMeshElements.Where(i =>
                SelectedBuildingMeshElements.Select(s=>s.Id.UniqueId).Contains(i.Id.UniqueId)).ToList();
        }

        GenerateLevelElements();
        BuildingLineElements = Building.Levels.OfType<FPLineElementModel>().ToList();
        // Set only after both lists are populated, so setters that check this flag never see
        // half-built data.
        IsDataInitialized = true;
        DataInitialized?.Invoke();
    }

    /// <summary>
    /// The room-bounding filter takes priority and draws from the full element list. Otherwise
    /// every view includes the building elements plus its overlay of surfaces or spaces, and an
    /// unknown view type yields an empty list.
    /// </summary>
    private List<FPMeshElementModel> GetModelItems()
    {
        if (RoomBoundingOnly)
        {
            return _allBuildingElements.Where(i=>i.IsRoomBounding).OfType<FPMeshElementModel>().ToList();
        }

        switch (ViewType)
        {
            case ViewTypeEnum.ViewBuildingElements:
                return Building.BuildingElements.OfType<FPMeshElementModel>().ToList();
            case ViewTypeEnum.ViewAnalyticalSurfaces:
                // Hiding roofs and floors keeps only FPWallSurfaceModel surfaces.
                var surfaces = ShowRoofsAndFloorsSurfaces
                    ? Building.AnalyticalSurfaces
                    : Building.AnalyticalSurfaces.Where(i => i is FPWallSurfaceModel)
                        .ToList();
                return Building.BuildingElements.OfType<FPMeshElementModel>()
                    .Union(surfaces).ToList();
            case ViewTypeEnum.ViewAnalyticalSpaces:
                return Building.BuildingElements.OfType<FPMeshElementModel>()
                    .Union(Building.AnalyticalSpaces).ToList();
            default:
                return new List<FPMeshElementModel>();
        }
    }

    /// <summary>
    /// Category colours must be generated before lookup; each element is then coloured by its
    /// CategoryId and its Function cast to int.
    /// </summary>
    private void GenerateBuildingElements()
    {
        ColorsGenerator.Instance.GenerateCategoryColors();
        foreach (var element in _allBuildingElements)
        {
            element.SelectionColor = ColorsGenerator.Instance.GetColorFromElement(element.CategoryId, (int)element.Function);
        }
    }

    /// <summary>
    /// Each surface gets its own material, opacity 0 for wall surfaces and 10 otherwise. First
    /// throws if SurfacesColors has no entry for a surface's UniqueId.
    /// </summary>
    public void GenerateSurfaceElements()
    {
        ColorsGenerator.Instance.GenerateAnalyticalSurfacesColors(SurfaceDisplayStyle);
        foreach (var analyticalSurface in Building.AnalyticalSurfaces)
        {
            var material = new FPMaterialModel
            {
                MaterialId = analyticalSurface.Id.ElementId,
                MaterialName = Resources.AnalyticalSurfaceMaterial,
                MaterialOpacity = analyticalSurface is FPWallSurfaceModel ? 0 : 10
            };

            var color = ColorsGenerator.Instance.SurfacesColors
                .First(i => i.ElementUniqueId == analyticalSurface.Id.UniqueId);

            material.MaterialColor = color.Color;

            // Faces are replaced by new FaceObjects that keep their points and share this one
            // material, so SurfaceDisplayStyleChaged can recolour a surface through face.Material.
            analyticalSurface.Faces = analyticalSurface.Faces.Select(i => new FaceObject
            {
                Points = i.Points,
                Material = material
            }).ToList();

            analyticalSurface.SelectionColor = color.Color;
        }
    }

    /// <summary>
    /// Colours are generated from the list of space UniqueIds before lookup. Each space's existing
    /// faces are given one shared material with opacity 40, changed in place rather than replaced.
    /// </summary>
    public void GenerateSpaceElements()
    {
        ColorsGenerator.Instance.GenerateSpaceColors(Building.AnalyticalSpaces
            .Select(i => i.Id.UniqueId)
            .ToList());

        foreach (var space in Building.AnalyticalSpaces)
        {
            var color = ColorsGenerator.Instance.GetColorFromSpace(space);

            var material = new FPMaterialModel
            {
                MaterialId = space.Id.ElementId,
                MaterialName = Resources.AnalyticalSpaceMaterial,
                MaterialColor = color,
                MaterialOpacity = 40
            };

            space.Faces.ToList().ForEach(i =>
            {
                i.Material = material;
            });

            space.SelectionColor = color;
        }
    }
    /// <summary>
    /// Each level gets a grid drawn at its Offset height and a colour keyed by UniqueId; CategoryId
    /// is set to the fixed value shown.
    /// </summary>
    public void GenerateLevelElements()
    {
        ColorsGenerator.Instance.GenerateLevelColors(Building.Levels
            .Select(i => i.Id.UniqueId)
            .ToList());

        foreach (var level in Building.Levels)
        {
            level.Line = CreateLines(level.Offset);
            level.SelectionColor = ColorsGenerator.Instance.GetColorFromLevel(level.Id.UniqueId);
            level.CategoryId = -2000240;
        }
    }

    /// <summary>
    /// Writes the colours for the new style into the existing face materials and selection colours
    /// without rebuilding lists, so it relies on every face already having a Material, then raises
    /// SurfacesStyleChanged.
    /// </summary>
    private void SurfaceDisplayStyleChaged()
    {
        ColorsGenerator.Instance.GenerateAnalyticalSurfacesColors(SurfaceDisplayStyle);
        foreach (var analyticalSurface in Building.AnalyticalSurfaces)
        {
            var color = ColorsGenerator.Instance.SurfacesColors
                .First(i => i.ElementUniqueId == analyticalSurface.Id.UniqueId);
            foreach (var face in analyticalSurface.Faces)
            {
                face.Material.MaterialColor = color.Color;
            }

            analyticalSurface.SelectionColor = color.Color;
        }

        SurfacesStyleChanged?.Invoke();
    }

    /// <summary>
    /// Draws a grid on the plane Y = offset, over the X/Z extent of the face points of elements in
    /// the fixed category, padded by 5 with lines every 10 units. For example, X from 0 to 20 gives
    /// xMin -5 and xMax 25, so lines at x = -5, 5, 15 and 25. With no such points the builder is
    /// returned empty.
    /// </summary>
    private LineBuilder CreateLines(double offset)
    {
        var result = new LineBuilder();
        var points = Building.BuildingElements.Where(i => i.CategoryId == -2000032)
            .SelectMany(s => s.Faces)
            .SelectMany(v => v.Points).ToArray();
        if (!points.Any())
            return result;

        var xMax = (float)points.Max(i => i.X) + 5;
        var xMin = (float)points.Min(i => i.X) - 5;
        var zMax = (float)points.Max(i => i.Z) + 5;
        var zMin = (float)points.Min(i => i.Z) - 5;
        for (float x = xMin; x <= xMax; x += 10)
        {
            result.AddLine(new Vector3(x, (float)offset, zMin), new Vector3(x, (float)offset, zMax));
        }
        for (float z = zMin; z <= zMax; z += 10)
        {
            result.AddLine(new Vector3(xMin, (float)offset, z), new Vector3(xMax, (float)offset, z));
        }
        return result;
    }
    /// <summary>
    /// The parameter must be a ViewportDXUC, or the cast throws. The file name defaults to the
    /// project's DocumentTitle, and cancelling returns before any capture.
    /// </summary>
    private void TakeSnapshot(object parameter)
    {
        var viewport = (ViewportDXUC)parameter;

        var snapshotDialog = new System.Windows.Forms.SaveFileDialog
        {
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            RestoreDirectory = true,
            Title = Resources.SaveShadingViewerImage,
            FileName = StaticBuildingData.Building.Project.DocumentTitle,
            DefaultExt = "bmp",
            Filter = Resources.SaveSnapshotFilter

        };
        if (snapshotDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

        // The captured image, with the logo added, is saved to the chosen path, which is then
        // opened in the shell's default application through UseShellExecute.
        var image = CaptureWindow.PrintVisual(viewport);
        image.AddLogo("").Save(snapshotDialog.FileName);
        Process.Start(new ProcessStartInfo
        {
            FileName = snapshotDialog.FileName,
            UseShellExecute = true
        });
    }

    /// <summary>
    /// Navigate may return null, in which case nothing changes. Otherwise the settings view model
    /// can trigger a mesh rebuild, and the button stays unavailable until it is disposed.
    /// </summary>
    private void AdvancedSettings()
    {
        AdvancedViewerSettings = NavigationService.Instance.Navigate<AdvancedViewerSettingsVM>();
        if (AdvancedViewerSettings != null)
        {
            AdvancedViewerSettings.ReloadModel += () =>
            {
                BuildingMeshElements = GetModelItems();
            };
            AdvancedViewerSettings.Disposed += () => { AdvancedSettingsAvailable = true; };
            AdvancedSettingsAvailable = false;
        }
    }

    /// <summary>
    /// Flipping the flag runs its setter, which rebuilds the list once data exists, before the new
    /// value is reported.
    /// </summary>
    private void EnergyModelStyleSwitch()
    {
        ShowEnergyModelAndBuildingElements = !ShowEnergyModelAndBuildingElements;
        EnergyModelStyleChanged?.Invoke(ShowEnergyModelAndBuildingElements);
    }
}
