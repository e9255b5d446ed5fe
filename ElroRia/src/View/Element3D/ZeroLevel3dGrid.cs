/*
 * Wraps the axis-plane grid so that a bound boolean shows or hides it. The grid starts hidden and
 * is added to a viewport's item list on request.
 */
using DorneVex.UserControls._3DViewport;
using ElroRia.Utils.Interfaces;
using HelixToolkit.Wpf.SharpDX;
using System.Windows;

namespace ElroRia.View.Element3D;

public class ZeroLevel3dGrid : AxisPlaneGridModel3D, IElement3D
{
    public static readonly DependencyProperty Show3DGridProperty =
        DependencyProperty.Register(nameof(Show3DGrid), typeof(bool), typeof(ZeroLevel3dGrid),
            new PropertyMetadata(false, Show3DGridPropertyChangedCallback));

    public bool Show3DGrid
    {
        get => (bool)GetValue(Show3DGridProperty);
        set => SetValue(Show3DGridProperty, value);
    }

    private static void Show3DGridPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var zeroLevel = (ZeroLevel3dGrid)d;
        zeroLevel.Visibility = zeroLevel.Show3DGrid ? Visibility.Visible : Visibility.Hidden;
    }

    public ZeroLevel3dGrid()
    {
        // The callback runs only when Show3DGrid changes, so the constructor applies the hidden
        // state that matches the property's default of false.
        Visibility = Visibility.Hidden;
    }

    public void AddToViewer3D(ViewportDXUC viewport)
    {
        viewport.Viewport3D.Items.Add(this);
    }


}
