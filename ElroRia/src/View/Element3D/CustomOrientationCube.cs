/*
 * Builds the viewer's navigation widget: a cube of six thin textured panels inside a screen-spaced
 * element, with a three-layer compass ring beneath it. The content is built when the element's
 * Loaded event fires, so the size, brush and north angle in effect at that moment are baked into
 * the meshes; changing them later has no effect until InitOrientationCubeCube runs again. Each
 * panel's MouseDown3D handler snaps the camera of the viewport that AddToViewer3D stored, so that
 * call must come before any click. Textures come from application resources through GetStream.
 */
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Model.Scene;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows;
using DorneVex.UserControls._3DViewport;
using ElroRia.Utils.Interfaces;
using DorneVex.Extensions;
using SharpDX;
using DorneVex.Enums;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using AxisAngleRotation3D = System.Windows.Media.Media3D.AxisAngleRotation3D;
using RotateTransform3D = System.Windows.Media.Media3D.RotateTransform3D;
using System.Windows.Resources;
using System;
using DorneVex.Utils.Converters;
using DorneVex.Utils;
using System.Collections.Generic;
namespace ElroRia.View.Element3D;

/// <summary>
/// Renders as a screen-spaced overlay through the ScreenSpacedNode created below, and joins or
/// leaves a viewport through the IElement3D methods.
/// </summary>
public class CustomOrientationCube : ScreenSpacedElement3D, IElement3D
{
    #region Dependency Properties
    /// <summary>
    /// Angle in degrees, since it feeds AxisAngleRotation3D, that turns both textured compass rings
    /// about the vertical Y axis; it is read only while the compass is being built.
    /// </summary>
    public static readonly DependencyProperty TrueNorthRotationAngleProperty =
        DependencyProperty.Register(nameof(TrueNorthRotationAngle), typeof(double),
        typeof(CustomOrientationCube), new PropertyMetadata(0.0));

    public double TrueNorthRotationAngle
    {
        get => (double)GetValue(TrueNorthRotationAngleProperty);
        set => SetValue(TrueNorthRotationAngleProperty, value);
    }
    /// <summary>
    /// Colour of the untextured middle ring, converted to a Color4 once at build time.
    /// </summary>
    public static readonly DependencyProperty CompassBrushProperty =
    DependencyProperty.Register(nameof(CompassBrush), typeof(SolidColorBrush),
        typeof(CustomOrientationCube), new PropertyMetadata(Brushes.White));

    public SolidColorBrush CompassBrush
    {
        get => (SolidColorBrush)GetValue(CompassBrushProperty);
        set => SetValue(CompassBrushProperty, value);
    }

    /// <summary>
    /// Edge length of the cube; each panel sits at plus or minus half of it. With the default 5.5
    /// the panels lie at ±2.75, so the compass rings at y = -3.5 and below stay under the bottom
    /// panel while the size stays under 7.
    /// </summary>
    public static readonly DependencyProperty OrientationCubeSizeProperty =
    DependencyProperty.Register(nameof(OrientationCubeSize), typeof(double), typeof(CustomOrientationCube), new PropertyMetadata(5.5));
    
    public double OrientationCubeSize
    {
        get => (double)GetValue(OrientationCubeSizeProperty);
        set => SetValue(OrientationCubeSizeProperty, value);
    }
    #endregion
    /// <summary>
    /// Viewport set by AddToViewer3D or RemoveFromViewer3D; the six click handlers read its
    /// Viewport3D, so it must be set before a panel is clicked.
    /// </summary>
    private ViewportDXUC _viewport;
    public CustomOrientationCube()
    {
        // Building on Loaded rather than here lets property values assigned after construction,
        // such as from XAML, reach the meshes.
        Loaded += OrientationCube3D_Loaded;
    }

    private void OrientationCube3D_Loaded(object sender, RoutedEventArgs e)
    {
        InitOrientationCubeCube();
    }

    /// <summary>
    /// Replaces ItemsSource wholesale, so calling it again after a property change rebuilds all
    /// nine elements as new instances with new click subscriptions.
    /// </summary>
    public void InitOrientationCubeCube()
    {
        var compass = CreateCompass();
        var orientationCube = CreateOrientationCube();

        // The list holds the three compass rings first, then the six panels in front, back, left,
        // right, top, bottom order.
        ItemsSource = compass.Union(orientationCube).ToList();
    }

    private ObservableElement3DCollection CreateCompass()
    {
        ObservableElement3DCollection returnValue = [];


        // Middle ring: a pipe with inner diameter 7.5 and outer 12, built from 50 segments,
        // running from y = -3.5 down to -4.1 and left unrotated because its plain colour needs no
        // alignment.
        var lowerTrimModelBuilderForWhite = new MeshBuilder();
        lowerTrimModelBuilderForWhite.AddPipe(new Vector3(0, -3.5f, 0), new Vector3(0, -4.1f, 0), 7.5, 12, 50);
        var lowerTrimMaterialForWhite = new DiffuseMaterial { DiffuseColor = CompassBrush.ToColor4() };

        var lowerTrimForWhite = new MeshGeometryModel3D
        {
            Geometry = lowerTrimModelBuilderForWhite.ToMesh(),
            Material = lowerTrimMaterialForWhite,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };

        returnValue.Add(lowerTrimForWhite);



        var lowerTrimModelBuilderForUsual = new MeshBuilder();
        // Upper textured ring, only 0.02 thick and centred on -3.5, so its top face at -3.49 lies
        // just above the middle ring's top and the two surfaces never share a plane.
        lowerTrimModelBuilderForUsual.AddPipe(new Vector3(0, -3.49f, 0), new Vector3(0, -3.51f, 0), 7.5, 12, 50);
        // UVs are computed from the builder's positions before ToMesh, so the texture coordinates
        // are carried into the mesh it produces.
        lowerTrimModelBuilderForUsual.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(lowerTrimModelBuilderForUsual.Positions, TexturePatternSideEnum.Medium);

        var lowerTrimModelForUsual = new DiffuseMaterial { DiffuseMap = GetStream("orientationCube_compass.png") };

        var lowerTrimForUsual = new MeshGeometryModel3D
        {
            Geometry = lowerTrimModelBuilderForUsual.ToMesh(),
            Material = lowerTrimModelForUsual,
            Transform = new RotateTransform3D
            {
                CenterX = Vector3.Zero.X,
                CenterY = Vector3.Zero.Y,
                CenterZ = Vector3.Zero.Z,
                Rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), TrueNorthRotationAngle)
            },
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };

        returnValue.Add(lowerTrimForUsual);


        var lowerBackTrimModelBuilderForUsual = new MeshBuilder();
        // Lower textured ring from -4 to -4.2, reaching past the middle ring's bottom at -4.1 so
        // its underside is the face seen from below; it takes the same north rotation.
        lowerBackTrimModelBuilderForUsual.AddPipe(new Vector3(0, -4f, 0), new Vector3(0, -4.2f, 0), 7.5, 12, 50);
        lowerBackTrimModelBuilderForUsual.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(lowerBackTrimModelBuilderForUsual.Positions, TexturePatternSideEnum.Medium);

        var lowerBackTrimModelForUsual = new DiffuseMaterial { DiffuseMap = GetStream("orientationCube_lowerCompass.png") };
        var lowerBackTrimForUsual = new MeshGeometryModel3D
        {
            Geometry = lowerBackTrimModelBuilderForUsual.ToMesh(),
            Material = lowerBackTrimModelForUsual,
            Transform = new RotateTransform3D
            {
                CenterX = Vector3.Zero.X,
                CenterY = Vector3.Zero.Y,
                CenterZ = Vector3.Zero.Z,
                Rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), TrueNorthRotationAngle)
            },
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };

        returnValue.Add(lowerBackTrimForUsual);

        return returnValue;
    }

    public ObservableElement3DCollection CreateOrientationCube()
    {
        ObservableElement3DCollection returnValue = [];

        #region FrontModel
        var frontModelBuilder = new MeshBuilder();
        // Front panel: a box 0.1 deep centred on z = size/2; with the default 5.5 it spans x and y
        // from -2.75 to 2.75 at z = 2.75. The other five panels repeat this along the other axes.
        frontModelBuilder.AddBox(new Vector3(0, 0, (float)(OrientationCubeSize / 2)), OrientationCubeSize, OrientationCubeSize, 0.1);
        var frontModelGeometry = frontModelBuilder.ToMeshGeometry3D();
        // Each panel passes its own outward axis as the direction, here +Z.
        frontModelGeometry.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(frontModelGeometry.Positions, TexturePatternSideEnum.Large, new Vector3D(0, 0, 1));

        var frontMaterial = new DiffuseMaterial
        {
            DiffuseMap = GetStream("viewportOrientationCube_front.png")
        };

        var frontModel = new MeshGeometryModel3D
        {
            Geometry = frontModelGeometry,
            Material = frontMaterial,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };
        // Every panel gets its own handler, so the view chosen depends only on which panel
        // receives the mouse-down.
        frontModel.MouseDown3D += FrontModel_MouseDown3D;
        returnValue.Add(frontModel);

        #endregion


        #region BackModel
        var backModelBuilder = new MeshBuilder();
        backModelBuilder.AddBox(new Vector3(0, 0, (float)(-OrientationCubeSize / 2)), OrientationCubeSize, OrientationCubeSize, 0.1);
        var backModelGeometry = backModelBuilder.ToMeshGeometry3D();
        backModelGeometry.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(backModelGeometry.Positions, TexturePatternSideEnum.Large, new Vector3D(0, 0, -1));

        var backMaterial = new DiffuseMaterial
        {
            DiffuseMap = GetStream("viewportOrientationCube_back.png")
        };

        var backModel = new MeshGeometryModel3D
        {
            Geometry = backModelGeometry,
            Material = backMaterial,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };
        backModel.MouseDown3D += BackModel_MouseDown3D;
        returnValue.Add(backModel);

        #endregion


        #region LeftModel
        var leftModelBuilder = new MeshBuilder();
        leftModelBuilder.AddBox(new Vector3((float)(-OrientationCubeSize / 2), 0, 0), 0.1, OrientationCubeSize, OrientationCubeSize);
        var leftModelGeometry = leftModelBuilder.ToMeshGeometry3D();
        leftModelGeometry.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(leftModelGeometry.Positions, TexturePatternSideEnum.Large, new Vector3D(-1, 0, 0));

        var leftMaterial = new DiffuseMaterial
        {
            DiffuseMap = GetStream("viewportOrientationCube_left.png")
        };

        var leftModel = new MeshGeometryModel3D
        {
            Geometry = leftModelGeometry,
            Material = leftMaterial,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };
        leftModel.MouseDown3D += LeftModel_MouseDown3D;
        returnValue.Add(leftModel);

        #endregion


        #region RightModel
        var RightModelBuilder = new MeshBuilder();
        RightModelBuilder.AddBox(new Vector3((float)(OrientationCubeSize / 2), 0, 0), 0.1, OrientationCubeSize, OrientationCubeSize);
        var RightModelGeometry = RightModelBuilder.ToMeshGeometry3D();
        RightModelGeometry.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(RightModelGeometry.Positions, TexturePatternSideEnum.Large, new Vector3D(1, 0, 0));

        var RightMaterial = new DiffuseMaterial
        {
            DiffuseMap = GetStream("viewportOrientationCube_right.png")
        };

        var RightModel = new MeshGeometryModel3D
        {
            Geometry = RightModelGeometry,
            Material = RightMaterial,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };
        RightModel.MouseDown3D += RightModel_MouseDown3D;
        returnValue.Add(RightModel);

        #endregion


        #region TopModel
        var TopModelBuilder = new MeshBuilder();
        TopModelBuilder.AddBox(new Vector3(0, (float)(OrientationCubeSize / 2), 0), OrientationCubeSize, 0.1, OrientationCubeSize);
        var TopModelGeometry = TopModelBuilder.ToMeshGeometry3D();
        // Top and bottom pass the Medium pattern, while the four side panels pass Large.
        TopModelGeometry.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(TopModelGeometry.Positions, TexturePatternSideEnum.Medium, new Vector3D(0, 1, 0));

        var TopMaterial = new DiffuseMaterial
        {
            DiffuseMap = GetStream("viewportOrientationCube_top.png")
        };

        var TopModel = new MeshGeometryModel3D
        {
            Geometry = TopModelGeometry,
            Material = TopMaterial,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };
        TopModel.MouseDown3D += TopModel_MouseDown3D;
        returnValue.Add(TopModel);

        #endregion


        #region BottomModel
        var BottomModelBuilder = new MeshBuilder();
        BottomModelBuilder.AddBox(new Vector3(0, (float)(-OrientationCubeSize / 2), 0), OrientationCubeSize, 0.1, OrientationCubeSize);
        var BottomModelGeometry = BottomModelBuilder.ToMeshGeometry3D();
        BottomModelGeometry.TextureCoordinates = Mesh3DUtils.Instance.CreateUVs(BottomModelGeometry.Positions, TexturePatternSideEnum.Medium, new Vector3D(0, -1, 0));

        var BottomMaterial = new DiffuseMaterial
        {
            DiffuseMap = GetStream("viewportOrientationCube_bottom.png")
        };

        var BottomModel = new MeshGeometryModel3D
        {
            Geometry = BottomModelGeometry,
            Material = BottomMaterial,
            SceneNode = { RenderType = RenderType.ScreenSpaced }
        };
        BottomModel.MouseDown3D += BottomModel_MouseDown3D;
        returnValue.Add(BottomModel);

        #endregion

        return returnValue;
    }


    /// <summary>
    /// Each handler hands the stored viewport's Viewport3D and one CameraViewsEnum value to
    /// CameraController.SetCameraView, with 300 passed through as given; the event is not marked
    /// handled.
    /// </summary>
    private void FrontModel_MouseDown3D(object sender, RoutedEventArgs e)
    {
        DorneVex.UserControls._3DViewport.CameraController.SetCameraView(_viewport.Viewport3D, CameraViewsEnum.Front, 300);
    }
    private void BackModel_MouseDown3D(object sender, RoutedEventArgs e)
    {
        DorneVex.UserControls._3DViewport.CameraController.SetCameraView(_viewport.Viewport3D, CameraViewsEnum.Back, 300);
    }
    private void LeftModel_MouseDown3D(object sender, RoutedEventArgs e)
    {
        DorneVex.UserControls._3DViewport.CameraController.SetCameraView(_viewport.Viewport3D, CameraViewsEnum.Left, 300);
    }
    private void RightModel_MouseDown3D(object sender, RoutedEventArgs e)
    {
        DorneVex.UserControls._3DViewport.CameraController.SetCameraView(_viewport.Viewport3D, CameraViewsEnum.Right, 300);
    }
    private void TopModel_MouseDown3D(object sender, RoutedEventArgs e)
    {
        DorneVex.UserControls._3DViewport.CameraController.SetCameraView(_viewport.Viewport3D, CameraViewsEnum.Top, 300);
    }
    private void BottomModel_MouseDown3D(object sender, RoutedEventArgs e)
    {
        DorneVex.UserControls._3DViewport.CameraController.SetCameraView(_viewport.Viewport3D, CameraViewsEnum.Bottom, 300);
    }

    /// <summary>
    /// Stores the viewport first, so the click handlers can reach it as soon as the element is in
    /// the scene.
    /// </summary>
    public void AddToViewer3D(ViewportDXUC viewport)
    {
        _viewport = viewport;
        _viewport.Viewport3D.Items.Add(this);
    }

    /// <summary>
    /// Also overwrites the stored viewport; the Contains check makes removal do nothing when the
    /// element is not in that viewport's Items.
    /// </summary>
    public void RemoveFromViewer3D(ViewportDXUC viewport)
    {
        _viewport = viewport;
        if (_viewport.Viewport3D.Items.Contains(this))
        {
            _viewport.Viewport3D.Items.Remove(this);
        }
    }

    /// <summary>
    /// The ScreenSpacedNode draws the children in a separate screen-space pass, which keeps the
    /// cube and compass at a fixed on-screen size while they follow the camera's rotation.
    /// </summary>
    protected override SceneNode OnCreateSceneNode()
    {
        return new ScreenSpacedNode();
    }

    /// <summary>
    /// Resolves an image name to a URI through LocalImageSourceConverter, passing the name as the
    /// converter parameter and this type as the target type, then opens it as an application
    /// resource.
    /// </summary>
    private Stream GetStream(string imageName)
    {
        var path = new LocalImageSourceConverter().Convert(null, GetType(), imageName, CultureInfo.CurrentCulture)?.ToString() ?? string.Empty;

        var resourceInfo = Application.GetResourceStream(new Uri(path));

        // A missing resource yields Stream.Null instead of null, so the material is given an empty
        // stream rather than a null map.
        if (resourceInfo is null)
        {
            return Stream.Null;
        }

        return resourceInfo.Stream;
    }
}
