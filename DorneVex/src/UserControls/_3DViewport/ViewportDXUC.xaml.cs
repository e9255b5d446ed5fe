using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using DorneVex.Enums;
using DorneVex.Model;
using DorneVex.Utils.CacheUtils;
using HelixToolkit.Wpf.SharpDX;
using OrthographicCamera = HelixToolkit.Wpf.SharpDX.OrthographicCamera;
using PerspectiveCamera = HelixToolkit.Wpf.SharpDX.PerspectiveCamera;
using ProjectionCamera = HelixToolkit.Wpf.SharpDX.ProjectionCamera;
using SharpDX.Direct3D11;

namespace DorneVex.UserControls._3DViewport;

public delegate void ViewerUpdatedHandler(ViewportDXUC viewport);

/// <summary>
/// The 3D viewer: mesh and line children, a separate layer of highlighted meshes and lines, camera,
/// light and shadows.
/// ViewerUpdated is raised once each time a re-render is complete, that is after MinimumRenderCount
/// frames have been rendered since the scene, the camera or the light last changed, or since a
/// handler subscribed (so a handler that subscribes the next one awaits the next re-render).
/// Subscribers usually subscribe, change the scene and unsubscribe in the handler.
/// </summary>
public partial class ViewportDXUC : UserControl
{
    private readonly ViewerUpdateSequence _updateSequence = new();
    private ViewerUpdatedHandler _viewerUpdated;
    private bool _renderingHooked;
    private bool _cullModeBack;
    private Vector3D _lightDirection = new(-1, -1, -1);
    private DispatcherTimer _lightTimer;
    private readonly ShadowMap3D _shadowMap = new();

    public ViewportDXUC()
    {
        InitializeComponent();
        viewport.EffectsManager = new DefaultEffectsManager();

        var settings = ApplicationSettingsCacheManager.Instance.GetCache();
        MinimumRenderCount = settings != null && settings.MinimumRenderCount > 0 ? settings.MinimumRenderCount : StaticInit.MinimumRenderCount;

        viewport.Items.CollectionChanged += (_, _) => SceneChanged();
        meshGroup.Children.CollectionChanged += (_, _) => SceneChanged();
        highlightGroup.Children.CollectionChanged += (_, _) => SceneChanged();
        Loaded += (_, _) => SceneChanged();
        Unloaded += (_, _) => HookRendering(false);
    }

    public Viewport3DX Viewport3D => viewport;

    public event ViewerUpdatedHandler ViewerUpdated
    {
        add
        {
            _viewerUpdated += value;
            SceneChanged();
        }
        remove => _viewerUpdated -= value;
    }

    /// <summary>Raised with the mesh the user clicked while IsInteractive.</summary>
    public event Action<MeshGeometryModel3D> SelectedItemChanged;

    public bool IsInteractive { get; set; } = true;

    public bool ShowOrientationCube { get; set; } = true;

    public bool ShowCoordinateSystem { get; set; }

    public double ShadowIntensity { get; set; }

    public double ShadowBias { get; set; }

    /// <summary>Shadows are cast while true: the shadow map, with ShadowBias, is in the scene.</summary>
    public bool ShadowMapping
    {
        get => viewport.Items.Contains(_shadowMap);
        set
        {
            if (value == ShadowMapping) return;

            if (value)
            {
                _shadowMap.Bias = ShadowBias;
                viewport.Items.Add(_shadowMap);
            }
            else
            {
                viewport.Items.Remove(_shadowMap);
            }
        }
    }

    /// <summary>
    /// An orthographic camera when true, a perspective one when false; the new camera takes the
    /// place and direction of the old one and is fitted to the scene.
    /// </summary>
    public bool IsOrthographic
    {
        get => viewport.Camera is OrthographicCamera;
        set
        {
            if (value == IsOrthographic || viewport.Camera is not ProjectionCamera current) return;

            ProjectionCamera camera = value ? new OrthographicCamera() : new PerspectiveCamera();
            camera.Position = current.Position;
            camera.LookDirection = current.LookDirection;
            camera.UpDirection = current.UpDirection;
            viewport.Camera = camera;
            viewport.ZoomExtents(0);
            SceneChanged();
        }
    }

    /// <summary>Frames to render after a change before ViewerUpdated is raised.</summary>
    public int MinimumRenderCount
    {
        get => _updateSequence.MinimumRenderCount;
        set => _updateSequence.MinimumRenderCount = value;
    }

    /// <summary>Back faces of the mesh children are culled when true, drawn when false.</summary>
    public bool CullModeBack
    {
        get => _cullModeBack;
        set
        {
            _cullModeBack = value;
            foreach (var mesh in GetChildren<MeshGeometryModel3D>())
                mesh.CullMode = value ? CullMode.Back : CullMode.None;
            SceneChanged();
        }
    }

    public void AddMeshChild(MeshGeometryModel3D model)
    {
        model.CullMode = _cullModeBack ? CullMode.Back : CullMode.None;
        model.MouseDown3D += Mesh_MouseDown3D;
        meshGroup.Children.Add(model);
    }

    public void AddHighlightedMeshChild(MeshGeometryModel3D model)
    {
        highlightGroup.Children.Add(model);
    }

    /// <summary>Adds the lines to the scene, or to the highlight layer when highlighted.</summary>
    public void AddLineChild(LineGeometryModel3D model, bool highlighted = false)
    {
        (highlighted ? highlightGroup : meshGroup).Children.Add(model);
    }

    public void ClearHighlightMeshChildren()
    {
        highlightGroup.Children.Clear();
    }

    public void DeleteChild(Element3D child)
    {
        child.MouseDown3D -= Mesh_MouseDown3D;
        if (!meshGroup.Children.Remove(child) && !highlightGroup.Children.Remove(child))
            viewport.Items.Remove(child);
    }

    /// <summary>All elements of the type in the scene, those inside groups included.</summary>
    public IEnumerable<T> GetChildren<T>() where T : Element3D
    {
        return Descendants(viewport.Items).OfType<T>().ToList();
    }

    /// <summary>Looks at the scene against the direction, e.g. a surface normal, from the same distance.</summary>
    public void RotateCamera(Vector3D direction, bool animate)
    {
        CameraController.LookAlong(viewport, -direction, new Vector3D(0, 1, 0));
        SceneChanged();
    }

    /// <summary>
    /// Rotates the camera about an axis: Zenith gives the view from above; any other orientation a
    /// horizontal view turned by the angle (degrees) from the front view about the vertical axis.
    /// </summary>
    public void RotateCamera(OrientationEnum axis, bool animate, double angle)
    {
        if (axis == OrientationEnum.Zenith)
        {
            CameraController.SetCameraView(viewport, CameraViewsEnum.Top, 0);
        }
        else
        {
            var radians = angle * Math.PI / 180;
            CameraController.LookAlong(viewport, new Vector3D(-Math.Sin(radians), 0, -Math.Cos(radians)), new Vector3D(0, 1, 0));
        }

        SceneChanged();
    }

    public void SetCameraLocation(FPCameraModel camera)
    {
        if (camera == null || viewport.Camera is not ProjectionCamera projectionCamera) return;

        projectionCamera.Position = new Point3D(camera.Position.X, camera.Position.Y, camera.Position.Z);
        projectionCamera.LookDirection = new Vector3D(camera.LookDirection.X, camera.LookDirection.Y, camera.LookDirection.Z);
        projectionCamera.UpDirection = new Vector3D(camera.UpDirection.X, camera.UpDirection.Y, camera.UpDirection.Z);
        SceneChanged();
    }

    public FPCameraModel GetCameraLocation()
    {
        if (viewport.Camera is not ProjectionCamera camera) return null;

        return new FPCameraModel
        {
            Position = new SharpDX.Vector3((float)camera.Position.X, (float)camera.Position.Y, (float)camera.Position.Z),
            LookDirection = new SharpDX.Vector3((float)camera.LookDirection.X, (float)camera.LookDirection.Y, (float)camera.LookDirection.Z),
            UpDirection = new SharpDX.Vector3((float)camera.UpDirection.X, (float)camera.UpDirection.Y, (float)camera.UpDirection.Z)
        };
    }

    public void SetLightDirection(Vector3D direction)
    {
        _lightDirection = direction;
        SceneChanged();
    }

    /// <summary>
    /// Sets the light and calls onCompleted after the given time, which steps an animation; a new
    /// call replaces the pending one.
    /// </summary>
    public void SetLightDirection(Vector3D direction, int animationTimeMs, Action onCompleted)
    {
        SetLightDirection(direction);

        _lightTimer?.Stop();
        _lightTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = TimeSpan.FromMilliseconds(Math.Max(1, animationTimeMs)) };
        _lightTimer.Tick += (sender, _) =>
        {
            ((DispatcherTimer)sender).Stop();
            onCompleted?.Invoke();
        };
        _lightTimer.Start();
    }

    public Vector3D GetLightDirection() => _lightDirection;

    private static IEnumerable<Element3D> Descendants(IEnumerable<Element3D> elements)
    {
        foreach (var element in elements)
        {
            yield return element;
            if (element is GroupElement3D group)
                foreach (var child in Descendants(group.Children))
                    yield return child;
        }
    }

    private void Mesh_MouseDown3D(object sender, RoutedEventArgs e)
    {
        if (IsInteractive && sender is MeshGeometryModel3D { IsHitTestVisible: true } mesh)
            SelectedItemChanged?.Invoke(mesh);
    }

    private void SceneChanged()
    {
        _updateSequence.SceneChanged();
        if (IsLoaded) HookRendering(true);
    }

    private void HookRendering(bool hook)
    {
        if (hook == _renderingHooked) return;

        _renderingHooked = hook;
        if (hook)
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        else
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
    }

    private void CompositionTarget_Rendering(object sender, EventArgs e)
    {
        if (!_updateSequence.FrameRendered()) return;

        HookRendering(false);
        // Raised after the frame in progress has been drawn, unless the scene changed meanwhile:
        // then the re-render of that change is awaited.
        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
        {
            if (_updateSequence.IsPending) return;

            _viewerUpdated?.Invoke(this);
        }));
    }
}
