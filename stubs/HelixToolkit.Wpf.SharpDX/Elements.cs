// Stand-in for HelixToolkit.Wpf.SharpDX (not served here): the viewport, scene elements, cameras,
// materials and WPF conversions. The renderer does not draw here; these members keep what is set on them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model.Scene;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf/SharpDX", "HelixToolkit.Wpf.SharpDX")]

namespace HelixToolkit.Wpf.SharpDX.Model.Scene
{
    public class SceneNode
    {
        public RenderType RenderType { get; set; }
    }

    public class ScreenSpacedNode : SceneNode { }
}

namespace HelixToolkit.Wpf.SharpDX
{
    public enum RenderType { None, Light, PreProc, Opaque, Particle, Transparent, PostEffect, GlobalEffect, ScreenSpaced }

    public static class Media3DExtension
    {
        public static Vector3 ToVector3(this Point3D point) => new Vector3((float)point.X, (float)point.Y, (float)point.Z);
        public static Vector3 ToVector3(this Vector3D vector) => new Vector3((float)vector.X, (float)vector.Y, (float)vector.Z);
        public static Vector3D ToVector3D(this Vector3 vector) => new Vector3D(vector.X, vector.Y, vector.Z);
        public static Point3D ToPoint3D(this Vector3 vector) => new Point3D(vector.X, vector.Y, vector.Z);
        public static Color4 ToColor4(this System.Windows.Media.Color color) => new Color4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
    }

    public static class MeshBuilderMedia3DExtensions
    {
        public static void AddBox(this MeshBuilder builder, Rect3D rectangle, BoxFaces faces = BoxFaces.All)
            => builder.AddBox(new Vector3((float)(rectangle.X + rectangle.SizeX / 2), (float)(rectangle.Y + rectangle.SizeY / 2), (float)(rectangle.Z + rectangle.SizeZ / 2)),
                rectangle.SizeX, rectangle.SizeY, rectangle.SizeZ, faces);
    }

    public sealed class TextureModel
    {
        public Stream CompressedStream { get; private set; }
        public static implicit operator TextureModel(Stream stream) => new TextureModel { CompressedStream = stream };
    }

    public abstract class Material : DependencyObject { }

    public class DiffuseMaterial : Material
    {
        public Color4 DiffuseColor { get; set; }
        public TextureModel DiffuseMap { get; set; }
    }

    public class PhongMaterial : Material
    {
        public Color4 AmbientColor { get; set; }
        public Color4 DiffuseColor { get; set; }
        public Color4 EmissiveColor { get; set; }
        public Color4 ReflectiveColor { get; set; }
        public Color4 SpecularColor { get; set; }
        public bool RenderDiffuseAlphaMap { get; set; }
        public bool RenderEnvironmentMap { get; set; }
        public bool RenderShadowMap { get; set; }
        public bool EnableTessellation { get; set; }
    }

    public class PBRMaterial : Material
    {
        public Color4 AlbedoColor { get; set; }
        public Color4 EmissiveColor { get; set; }
        public bool RenderShadowMap { get; set; }
    }

    public interface IEffectsManager : IDisposable { }

    public class EffectsManager : IEffectsManager
    {
        /// <summary>
        /// Dispose does nothing in this stub because it never creates a Direct3D device or effects;
        /// the library's EffectsManager frees its device resources here.
        /// </summary>
        public void Dispose() { }
    }

    public class DefaultEffectsManager : EffectsManager { }

    public interface IRenderHost
    {
        MSAALevel MSAA { get; set; }
    }

    public abstract class Element3D : FrameworkContentElement
    {
        private SceneNode sceneNode;

        public Visibility Visibility { get; set; } = Visibility.Visible;
        public bool IsHitTestVisible { get; set; } = true;
        public Transform3D Transform { get; set; }
        public SceneNode SceneNode => sceneNode ??= OnCreateSceneNode();
        /// <summary>
        /// Elements that are not geometry, including groups, report an empty box here. Only
        /// GeometryModel3D overrides this, so a group does not combine its children's bounds as the
        /// library's group nodes do.
        /// </summary>
        public virtual BoundingBox Bounds => new BoundingBox();

        /// <summary>
        /// Nothing in this stub raises MouseDown3D, so its handlers never run. HelixToolkit raises
        /// it when a mouse press in the viewport hits the element.
        /// </summary>
        public event RoutedEventHandler MouseDown3D;

        protected virtual SceneNode OnCreateSceneNode() => new SceneNode();
    }

    public class ObservableElement3DCollection : ObservableCollection<Element3D> { }

    [ContentProperty("Children")]
    public abstract class GroupElement3D : Element3D
    {
        public IList<Element3D> ItemsSource { get; set; }
        public ObservableElement3DCollection Children { get; } = new ObservableElement3DCollection();
    }

    public class GroupModel3D : GroupElement3D { }

    public abstract class ScreenSpacedElement3D : GroupModel3D
    {
        public double RelativeScreenLocationX { get; set; }
        public double RelativeScreenLocationY { get; set; }
    }

    public abstract class GeometryModel3D : Element3D
    {
        public Geometry3D Geometry { get; set; }
        public bool IsThrowingShadow { get; set; }
        public override BoundingBox Bounds => Geometry?.Bound ?? new BoundingBox();
    }

    public abstract class MaterialGeometryModel3D : GeometryModel3D
    {
        public Material Material { get; set; }
    }

    public class MeshGeometryModel3D : MaterialGeometryModel3D
    {
        public global::SharpDX.Direct3D11.CullMode CullMode { get; set; }
    }

    public class LineGeometryModel3D : GeometryModel3D
    {
        public System.Windows.Media.Color Color { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>Casts the shadows of the scene's light while it is in the scene; nothing is rendered here.</summary>
    public class ShadowMap3D : Element3D
    {
        public double Bias { get; set; }
    }

    public class AxisPlaneGridModel3D : Element3D { }

    public abstract class Camera : DependencyObject { }

    public abstract class ProjectionCamera : Camera
    {
        public Point3D Position { get; set; }
        public Vector3D LookDirection { get; set; }
        public Vector3D UpDirection { get; set; }
    }

    public class OrthographicCamera : ProjectionCamera { }

    public class PerspectiveCamera : ProjectionCamera { }

    public static class CameraExtensions
    {
        /// <summary>Fits the camera to the scene when rendering; nothing is rendered here.</summary>
        public static void ZoomExtents(this Camera camera, Viewport3DX viewport, double animationTime = 0) { }
    }

    [ContentProperty("Items")]
    public class Viewport3DX : Control
    {
        public ObservableElement3DCollection Items { get; } = new ObservableElement3DCollection();
        public Camera Camera { get; set; }
        public IEffectsManager EffectsManager { get; set; }
        /// <summary>No render host exists without Direct3D.</summary>
        public IRenderHost RenderHost => null;
        public MSAALevel MSAA { get; set; }
        public bool EnableSwapChainRendering { get; set; }
        public bool EnableD2DRendering { get; set; }
        public bool EnableAutoOctreeUpdate { get; set; }
        public bool ShowFrameRate { get; set; }

        /// <summary>Fits the camera to the scene when rendering; nothing is rendered here.</summary>
        public void ZoomExtents(double animationTime = 200) { }
    }
}
