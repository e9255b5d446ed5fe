/*
 * Wraps a SharpDX Helix viewport with a model group that callers fill through AddChild and
 * DeleteChild, and read through Model. ZoomExtents fits the orthographic camera to whatever the
 * viewport currently shows.
 */
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZenmeTec.View.Controls
{
    public partial class ViewerUC : UserControl
    {
        public GroupModel3D Model
        {
            get
            {
                return this.ModelGroup;
            }
        }

        public ViewerUC()
        {
            InitializeComponent();
            // The viewport needs an effects manager before it can render, so it is attached right
            // after the XAML is built.
            this.Viewport.EffectsManager = new DefaultEffectsManager();
            Loaded += UserControl_Loaded;
        }

        public void AddChild(GeometryModel3D child)
        {
            this.ModelGroup.Children.Add(child);
        }

        public void DeleteChild(GeometryModel3D child)
        {
            this.ModelGroup.Children.Remove(child);
        }

        public void ZoomExtents()
        {
            OrthoCamera.ZoomExtents(Viewport);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // RenderHost can be null, so eight-sample antialiasing is set only when a host exists
            // once the control has loaded.
            if (Viewport.RenderHost != null)
                Viewport.RenderHost.MSAA = MSAALevel.Eight;
        }
    }
}
