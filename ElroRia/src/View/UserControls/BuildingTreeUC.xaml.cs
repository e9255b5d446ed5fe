/*
 * Drives a slide-out building tree panel and forwards its user actions to the tree view model.
 * Setting IsExpanded animates the control's own width between 0 and 210 over 300 ms, and
 * ExpandStateChanged reports the final state once that animation finishes.
 * GroupsAndFiltersExpanded likewise animates the groups-and-filters section's height between 28
 * and 150. Element search, view-type switching, tree check changes and hovering over the tree are
 * passed on to the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DorneVex.Objects;
using DorneVex.UserControls.SurfaceTreeUC;
using ElroRia.Utils.Enums;
using ElroRia.ViewModel;

namespace ElroRia.View.UserControls
{
    public partial class BuildingTreeUC : UserControl
    {
        /// <summary>
        /// Defaults to false, and the callback runs only on real value changes, so the section
        /// starts at the 28-unit height set in markup.
        /// </summary>
        public static readonly DependencyProperty GroupsAndFiltersExpandedProperty =
                                    DependencyProperty.Register(nameof(GroupsAndFiltersExpanded),
                                        typeof(bool),
                                        typeof(BuildingTreeUC),
                                        new PropertyMetadata(false, GroupsAndFiltersExpandedCahngedCallback));

        private static void GroupsAndFiltersExpandedCahngedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BuildingTreeUC)d).GroupsAndFiltersExpandedChanged();
        }

        public bool GroupsAndFiltersExpanded
        {
            get => (bool)GetValue(GroupsAndFiltersExpandedProperty);
            set => SetValue(GroupsAndFiltersExpandedProperty, value);
        }

        public static readonly DependencyProperty IsExpandedProperty =
                            DependencyProperty.Register(nameof(IsExpanded),
                                typeof(bool),
                                typeof(BuildingTreeUC),
                                new PropertyMetadata(false, IsExpandChangedCallback));

        private static void IsExpandChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BuildingTreeUC)d).IsExpandedChanged();
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
        /// <summary>
        /// Receives IsExpanded when the width animation completes, that is, after the slide
        /// finishes rather than when the property changes.
        /// </summary>
        public Action<bool> ExpandStateChanged { get; set; }
        private readonly DoubleAnimation _surfaceTreeWidthAnimation;
        private readonly DoubleAnimation _groupsAndFiltersAnimation;
        private BuildingTreeVM MyDataContext => DataContext as BuildingTreeVM;
        public BuildingTreeUC()
        {
            InitializeComponent();
            searchImage.MouseLeftButtonUp += SearchB_MouseLeftButtonUp;
            searchImage.KeyDown += SearchB_KeyDown;

            // Both animations are created once and reused, and From and To are set on each run
            // before it starts.
            _groupsAndFiltersAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new PowerEase
                {
                    Power = 5,
                    EasingMode = EasingMode.EaseOut,
                }

            };
            _surfaceTreeWidthAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new PowerEase
                {
                    Power = 6,
                    EasingMode = EasingMode.EaseOut,
                }
            };

            _surfaceTreeWidthAnimation.Completed += _surfaceTreeWidthAnimation_Completed;
            surfaceTree.SelectedSurfaceTreeObject += SurfaceTree_SelectedSurfaceTreeObject;
            // The default value does not raise the change callback, so the starting width is set
            // here; with the default false it is 0.
            Width = IsExpanded ? 210 : 0;
        }
        private void Expand()
        {
            // Starting from a fixed value means an expand always begins at width 0, even if a
            // collapse is still running.
            _surfaceTreeWidthAnimation.From = 0;
            _surfaceTreeWidthAnimation.To = 210;
            BeginAnimation(WidthProperty, _surfaceTreeWidthAnimation);
        }
        private void Collapse()
        {
            _surfaceTreeWidthAnimation.From = 210;
            _surfaceTreeWidthAnimation.To = 0;
            BeginAnimation(WidthProperty, _surfaceTreeWidthAnimation);
        }
        private void IsExpandedChanged()
        {
            if(IsExpanded)
            {
                Expand();
            }
            else
            {
                Collapse();
            }
        }
        /// <summary>
        /// IsExpanded is read at completion time, so the reported state is the property's current
        /// value.
        /// </summary>
        private void _surfaceTreeWidthAnimation_Completed(object sender, EventArgs e)
        {
            ExpandStateChanged?.Invoke(IsExpanded);
        }
        private void SurfaceTree_SelectedSurfaceTreeObject(SurfaceTreeObject surfaceTreeObject)
        {
            surfaceTree.ScrollIntoView(surfaceTreeObject);
        }
        private void SearchB_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (int.TryParse(watermarkTb.Text, out int elementId))
            {
                MyDataContext.SearchElement(elementId);
            }
        }
        /// <summary>
        /// Runs on any key while the image has focus, not just Enter; text that is not an integer
        /// is ignored.
        /// </summary>
        private void SearchB_KeyDown(object sender, KeyEventArgs e)
        {
            if (int.TryParse(watermarkTb.Text, out int elementId))
            {
                MyDataContext.SearchElement(elementId);
            }
        }
        private void SurfaceTree_ItemsCheckChanged(IEnumerable<object> checkedItems)
        {
            MyDataContext.SetCheckedItems(checkedItems);
        }
        /// <summary>
        /// Hovering a tree item or a group header highlights it in the viewer: an item passes
        /// itself (its data context), a header the group its Tag holds.
        /// </summary>
        private void SurfaceTreeItem_OnMouseEnter(object sender, MouseEventArgs e)
        {
            MyDataContext.SurfaceTreeItemMouseEnter.Execute(((FrameworkElement)sender).DataContext);
        }
        private void SurfaceTreeItem_OnMouseLeave(object sender, MouseEventArgs e)
        {
            MyDataContext.SurfaceTreeItemMouseLeave.Execute(((FrameworkElement)sender).DataContext);
        }
        private void SurfaceTreeHeader_OnMouseEnter(object sender, MouseEventArgs e)
        {
            MyDataContext.SurfaceTreeHeaderMouseEnter.Execute(((FrameworkElement)sender).Tag);
        }
        private void SurfaceTreeHeader_OnMouseLeave(object sender, MouseEventArgs e)
        {
            MyDataContext.SurfaceTreeHeaderMouseLeave.Execute(((FrameworkElement)sender).Tag);
        }
        /// <summary>
        /// Sets the view type before regenerating the list; the elements border does the same with
        /// spaces.
        /// </summary>
        private void FacadesEnegryModelList_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyDataContext.ViewType = ViewTypeEnum.ViewAnalyticalSurfaces;
            MyDataContext.GenerateList();
        }
        private void ElementsEnergyModelList_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MyDataContext.ViewType = ViewTypeEnum.ViewAnalyticalSpaces;
            MyDataContext.GenerateList();
        }
        /// <summary>
        /// The collapsed height of 28 equals the header row, so with ClipToBounds only the expander
        /// line shows; 150 leaves room for the filter rows below it.
        /// </summary>
        private void GroupsAndFiltersExpandedChanged()
        {
            _groupsAndFiltersAnimation.From = GroupsAndFiltersExpanded ? 28 : 150;
            _groupsAndFiltersAnimation.To = GroupsAndFiltersExpanded ? 150 : 28;

            groupsAndFiltersGrid.BeginAnimation(HeightProperty, _groupsAndFiltersAnimation);
        }
        /// <summary>
        /// Clicking the label toggles the property, whose callback starts the height animation.
        /// </summary>
        private void ExpanderTb_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GroupsAndFiltersExpanded = !GroupsAndFiltersExpanded;
        }
    }
}
