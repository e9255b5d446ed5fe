/*
 * Shows the detail panel that fits the highlighted wall, floor, roof or space, and asks the view
 * model to load that element's data. A change to the HighlightedItem dependency property runs the
 * static callback, which hands off to the instance method. That method first hides all four
 * panels, then shows the one that matches the item's runtime type, then calls GetData.
 */
using System.Windows;
using System.Windows.Controls;
using ElroRia.ViewModel;
using ElroRia.Model;

namespace ElroRia.View.UserControls
{
    public partial class HighlightedMeshElementDetailsUC : UserControl
    {
        /// <summary>
        /// The default is null, so no panel is shown until an item is set.
        /// </summary>
        public static readonly DependencyProperty HighlightedItemProperty =
            DependencyProperty.Register("HighlightedItem", typeof(FPMeshElementModel), typeof(HighlightedMeshElementDetailsUC),
                new PropertyMetadata(null, new PropertyChangedCallback(HighlightedItemChangedCallback)));

        public FPMeshElementModel HighlightedItem
        {
            get { return (FPMeshElementModel)GetValue(HighlightedItemProperty); }
            set { SetValue(HighlightedItemProperty, value); }
        }

        private static void HighlightedItemChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HighlightedMeshElementDetailsUC)d).HighlightedItemChanged();
        }

        private HighlightedMeshElementDetailsVM MyDataContext => (HighlightedMeshElementDetailsVM)DataContext;

        public HighlightedMeshElementDetailsUC()
        {
            InitializeComponent();
        }

        private void HighlightedItemChanged()
        {
            // All panels are reset first, so the panel of the item shown before never stays
            // visible next to the new one.
            wallSurfaceBorder.Visibility = Visibility.Collapsed;
            floorSurfaceBorder.Visibility = Visibility.Collapsed;
            roofSurfaceBorder.Visibility = Visibility.Collapsed;
            spaceBorder.Visibility = Visibility.Collapsed;

            // For a null item, all panels stay hidden and the view model is not called.
            if (HighlightedItem == null) return;

            // An item that matches none of these types shows no panel but still reaches GetData
            // below.
            switch (HighlightedItem)
            {
                case FPWallSurfaceModel _:
                    wallSurfaceBorder.Visibility = Visibility.Visible;
                    break;
                case FPFloorSurfaceModel _:
                    floorSurfaceBorder.Visibility = Visibility.Visible;
                    break;
                case FPRoofSurfaceModel _:
                    roofSurfaceBorder.Visibility = Visibility.Visible;
                    break;
                case FPAnalyticalSpaceModel _:
                    spaceBorder.Visibility = Visibility.Visible;
                    break;
            }

            // The null-conditional call skips loading while no DataContext is set.
            MyDataContext?.GetData(HighlightedItem);
        }
    }
}
