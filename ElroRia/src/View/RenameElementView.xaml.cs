/*
 * Small rename window that puts its top-left corner at the mouse pointer and can be dragged by its
 * content with the left button; both buttons only close it.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using DorneVex.Base;
using Point = System.Windows.Point;

namespace ElroRia.View
{
    /// <summary>
    /// Interaction logic for RenameElementView.xaml
    /// </summary>
    public partial class RenameElementView : WindowBase
    {
        public RenameElementView()
        {
            InitializeComponent();
            Loaded += RenameElementView_Loaded;
        }

        private void RenameElementView_Loaded(object sender, RoutedEventArgs e)
        {
            MoveToMousePosition();
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ContentGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        protected override void OnContentRendered(System.EventArgs e)
        {
            base.OnContentRendered(e);
            // Repeats the move once content is rendered, so the window still ends up at the
            // pointer if the Loaded attempt returned early.
            MoveToMousePosition();
        }


        private void MoveToMousePosition()
        {
            // The Windows Forms cursor position is in device pixels, and TransformFromDevice
            // converts it to WPF units; for example, at 150% scaling pixel 300 becomes 200.
            // Without a presentation source, the window stays where it is.
            var transformToDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformFromDevice;

            if (!(transformToDevice is { } matrix))
            {
                return;
            }

            var point = matrix.Transform(GetMousePosition());

            Left = point.X;
            Top = point.Y;
        }


        public Point GetMousePosition()
        {
            var point = Control.MousePosition;
            return new Point(point.X, point.Y);
        }
    }
}
