/*
 * Drives the sun-shading animation in the 3D building viewer. On activation it forces the
 * building-elements view and shadow mapping on, and it remembers the previous settings so that
 * deactivation can restore them. The selected solar date picks a sun position from the building's
 * solar date list. Each change of that position notifies LightDirectionChanged with a step
 * interval and removes any mesh tagged as the sun. Play starts the animation through
 * AnimationStarted, and repeated SetSun calls then step through the dates in a loop until Pause.
 * Other commands cycle the playback speed, toggle a tagged ground box under the building and save
 * a labelled snapshot image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using DorneVex;
using DorneVex.Base;
using DorneVex.Utils.Command;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.View;
using ElroRia.View.UserControls;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace ElroRia.ViewModel;

public class ShadingAnimationVM : ActivatorBaseVM
{
    /// <summary>
    /// This tag marks the ground mesh, so RemoveGround can find the one that AddGround placed.
    /// </summary>
    private const string _ground_element_tag = "ground_element";
    
    private bool                  _originalShadingState;
    private ViewTypeEnum          _originalViewType;
    private int                   _animationSpeed;
    private List<DateTime>        _solarDates;
    private DateTime              _seletedSolarDate;
    private bool                  _customDateTime;
    private Vector3D              _selectedSunPosition;
    private string                _infoText;
    private bool                  _isAnimationPlaying;
    private bool                  _showGround;

    public int AnimationSpeed { get => _animationSpeed; set
    {
        _animationSpeed = value;
        OnPropertyChanged(() => AnimationSpeed);
    }}

    public List<DateTime> SolarDates { get => _solarDates; set
    {
        _solarDates = value;
        OnPropertyChanged(() => SolarDates);
    }}

    public DateTime SelectedSolarDate { get => _seletedSolarDate; set
    {
        _seletedSolarDate = value;
        OnPropertyChanged(() => SelectedSolarDate);
        // The sun position changes only when a solar date entry with exactly this date exists.
        // Otherwise the previous position stays.
        var sunPosition = Building.BuildingManager.SolarDates.FirstOrDefault(i => i.Date == value);
        if(sunPosition != null) SelectedSunPosition = sunPosition.SunPosition;
    }}

    public bool CustomDateTime { get => _customDateTime; set
    {
        _customDateTime = value;
        OnPropertyChanged(() => CustomDateTime);
    }}

    public Vector3D SelectedSunPosition { get => _selectedSunPosition; set
    {
        _selectedSunPosition = value;
        OnPropertyChanged(() => SelectedSunPosition);
        // The second argument is an interval of 500 divided by the speed, using integer division.
        // Speeds 1, 2, 4 and 8 give 500, 250, 125 and 62.
        LightDirectionChanged?.Invoke(SelectedSunPosition, 500 / AnimationSpeed);
        ClearOldSunObject();
    }}

    public string InfoText { get => _infoText; set
    {
        _infoText = value;
        OnPropertyChanged(() => InfoText);
    }}

    public bool IsAnimationPlaying { get => _isAnimationPlaying; set
    {
        _isAnimationPlaying = value;
        OnPropertyChanged(() => IsAnimationPlaying);
    }}

    public bool ShowGround { get => _showGround;
        set
        {
            _showGround = value;
            OnPropertyChanged(() => ShowGround);
        }
    }

    public Action<Vector3D, int> AnimationStarted { get; set; }
    public Action<Vector3D, int> LightDirectionChanged { get; set; }

    public ICommand PlayCommand { get => new DelegateCommand(Play); }
    public ICommand PauseCommand { get => new DelegateCommand(Pause); }
    public ICommand ForwardCommand { get => new DelegateCommand(Forward); }
    public ICommand CaptureCommand { get => new DelegateCommand(Capture); }

    public ICommand AddGroundCommand
    {
        get => new DelegateCommand(() =>
        {
            // The flag is flipped first, so its new value decides whether the ground is added or
            // removed.
            ShowGround = !ShowGround;
            if(ShowGround) AddGround();
            else RemoveGround();
        });
    }

    /// <summary>
    /// constructor
    /// </summary>
    public ShadingAnimationVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
    {
        SolarDates = Building.BuildingManager.SolarDates.Select(i => i.Date).ToList();
        SelectedSolarDate = SolarDates.FirstOrDefault();
        AnimationSpeed = 1;
        _showGround = false;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        // Both settings are captured before anything changes, so OnDeactivated can put back
        // exactly what was active.
        _originalViewType = BuildingViewer.ViewType;
        _originalShadingState = BuildingViewer.ShadowMapping;
        if (_originalViewType != ViewTypeEnum.ViewBuildingElements)
        {
            BuildingViewer.ViewType = ViewTypeEnum.ViewBuildingElements;
        }
        if(_originalShadingState == false) BuildingViewer.ShadowMapping = true;
        InfoText = Resources.ShadingEnabled;
        FpSessionLoggingUtils.Instance.AddSessionOperation(DorneVex.Enums.SessionOperation.SHADED_ANIMATION);
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        // Each setting is written back only when it now differs from the remembered value.
        if(_originalViewType != BuildingViewer.ViewType)
            BuildingViewer.ViewType = _originalViewType;
        if(_originalShadingState != BuildingViewer.ShadowMapping)
            BuildingViewer.ShadowMapping = _originalShadingState;
    }

    private void Play()
    {
        IsAnimationPlaying = true;
        InfoText = Resources.Play;
        AnimationStarted?.Invoke(SelectedSunPosition, 500 / AnimationSpeed);
    }

    public void SetSun()
    {
        // Does nothing unless Play has set the flag, so calls made after Pause leave the sun where
        // it is.
        if (IsAnimationPlaying == false) return;

        MoveToNextSolarObject();
    }

    public void MoveToNextSolarObject()
    {
        var sunPosition = Building.BuildingManager.SolarDates.FirstOrDefault(i => i.Date == SelectedSolarDate);
        if(sunPosition == null) return;
        var index       = Building.BuildingManager.SolarDates.IndexOf(sunPosition);
        // After the last entry the index wraps to 0, so with three dates index 2 goes back to 0.
        // Setting SelectedSolarDate then moves the sun through that property's setter.
        index            = index == Building.BuildingManager.SolarDates.Count - 1 ? 0 : index + 1;
        SelectedSolarDate  = Building.BuildingManager.SolarDates[index].Date;
    }

    private void Pause()
    {
        if (IsAnimationPlaying)
        {
            IsAnimationPlaying = false;
            InfoText = Resources.Pause;
        }
    }

    private void Forward()
    {
        // Speed doubles up to 8, and the next press after 8 returns it to 1, giving the cycle 1,
        // 2, 4, 8, 1.
        AnimationSpeed = AnimationSpeed < 8 ? AnimationSpeed * 2 : 1;
        InfoText = string.Format(Resources.PlaySpeed, AnimationSpeed);
    }

    private void Capture()
    {
        var mainView = StaticInit.MainView  as MainView;
        var viewer3D = mainView?.BuildingViewer;

        System.Windows.Forms.SaveFileDialog saveFileDialog = new()
        {
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            RestoreDirectory = true,
            Title = Resources.SaveShadingViewerImage,
            FileName = Building.Project.DocumentTitle,
            DefaultExt = "bmp",
            Filter = Resources.SaveSnapshotFilter
        };

        if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

        var bitmap       = DorneVex.Utils.CaptureWindow.PrintVisual(viewer3D);
        var dateTime     = SelectedSolarDate.ToString("dd MMMM HH:mm");
        // The logo text carries the selected date as day, full month name and 24-hour time, or is
        // empty when CustomDateTime is set. The saved file is then opened with its
        // shell-associated program.
        bitmap.AddLogo(CustomDateTime ? string.Empty : dateTime).Save(saveFileDialog.FileName);
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = saveFileDialog.FileName,
            UseShellExecute = true
        });
    }
    private void AddGround()
    {
        // The box is centred on the building's X and Z centre and spans one building width and one
        // depth to each side, which gives twice the footprint. It starts at the lowest Y of the
        // bounds and is 2 units thick before the model scale is applied.
        var bounds = StaticBuildingData.Building.BuildingElements.GetBounds(0);
        var minX = bounds.Center.X;
        var minY  = bounds.Minimum.Y;
        var minZ = bounds.Center.Z;
        var width = bounds.Width;
        var depth = bounds.Depth;
        Rect3D rect = new (minX - width, minY, minZ - depth, width * 2, 2, depth * 2);

        var builder = new HelixToolkit.Wpf.SharpDX.MeshBuilder();
        builder.AddBox(rect, BoxFaces.All);
        MeshGeometryModel3D mesh = new()
        {
            Material         = new PhongMaterial() { DiffuseColor = new Color4(0, 1, 0, 1), RenderShadowMap = true },
            Geometry         = builder.ToMeshGeometry3D(),
            Transform        = new ScaleTransform3D() { ScaleX = StaticInit.ScaleModel3D, ScaleY = StaticInit.ScaleModel3D, ScaleZ = StaticInit.ScaleModel3D },
            Tag              = _ground_element_tag,
            IsThrowingShadow = true,
        };

        ((StaticInit.MainView as MainView)!).BuildingViewer.viewportDX.AddMeshChild(mesh);
    }

    private void RemoveGround()
    {
        var viewport = ((StaticInit.MainView as MainView)!).BuildingViewer.viewportDX;
        // Only the first mesh whose tag text equals the ground tag is removed.
        var meshs    = viewport.GetChildren<MeshGeometryModel3D>().FirstOrDefault(i => i.Tag != null && i.Tag.ToString() == _ground_element_tag);
        if (meshs != null) viewport.DeleteChild(meshs);
    }

    private void ClearOldSunObject()
    {
        var mainView = StaticInit.MainView as MainView;
        var viewer3D = mainView?.BuildingViewer;

        var meshs = viewer3D!.viewportDX.GetChildren<MeshGeometryModel3D>();

        // Only the first mesh tagged Sun is deleted, and nothing happens when none is present.
        var sunsMesh = meshs.FirstOrDefault(i => i.Tag as string == "Sun");

        if (sunsMesh == null) return;
        
        viewer3D.viewportDX.DeleteChild(sunsMesh);
    }
}
