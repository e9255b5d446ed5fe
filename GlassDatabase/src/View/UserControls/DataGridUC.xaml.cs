/*
 * Lists GlassModel items, with a hint shown when the list is null or empty, plus sort controls, a
 * region list box and a command that opens a details window. Clicking a row raises OnSelectedItem
 * with that row's data, and a sort control raises OrderBy, which the constructor wires to the
 * GlassViewModel in DataContext. Region selection lives in SelectedRegions: when the region list
 * loads, entries whose text contains a selected region are selected, and later selection changes
 * are written back only when the two sets differ.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GlassDatabase.tools.enums;
using GlassDatabase.View;
using GlassDatabase.viewModel;
using DorneVex.Model;
using DorneVex.Utils.Command;

#endregion

namespace GlassDatabase.View.UserControls;

public partial class DataGridUC : UserControl {
    #region Events

    public delegate void SelectedItemDelegate(object obj);

    public event SelectedItemDelegate OnSelectedItem;

    public delegate void OrderByDelegate(OrderTypeEnum orderByType, OrderByEnum orderBy);

    public event OrderByDelegate OrderBy;

    #endregion

    #region Properties

    #region Items

    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(List<GlassModel>), typeof(DataGridUC), new PropertyMetadata(null, ItemsChangedCallback));

    public List<GlassModel> Items {
        get => (List<GlassModel>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    private static void ItemsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var control = (DataGridUC)d;
        control.OnItemsChanged();
    }

    void OnItemsChanged() {
        // A null list counts as empty, so the hint is shown with its text; otherwise the text is
        // cleared and the block collapsed.
        var noItems = Items == null || Items.Count == 0;

        noItemsTB.Visibility = noItems ? Visibility.Visible : Visibility.Collapsed;
        noItemsTB.Text = noItems ? "No items in the list. Try to change your filters range or check your internet connection." : string.Empty;
    }

    #endregion

    #region SelectedRegions

    public static readonly DependencyProperty SelectedRegionsProperty = DependencyProperty.Register(nameof(SelectedRegions), typeof(List<string>), typeof(DataGridUC));

    ListBox _regionsList;

    public List<string> SelectedRegions {
        get => (List<string>)GetValue(SelectedRegionsProperty);
        set => SetValue(SelectedRegionsProperty, value);
    }

    #endregion

    #region SelectedItem

    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(GlassModel), typeof(DataGridUC), new PropertyMetadata(null));

    public GlassModel SelectedItem {
        get => (GlassModel)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    #endregion

    #region FullVersion

    public static readonly DependencyProperty FullVersionProperty = DependencyProperty.Register(nameof(FullVersion), typeof(bool), typeof(DataGridUC), new PropertyMetadata(true));

    public bool FullVersion {
        get => (bool)GetValue(FullVersionProperty);
        set => SetValue(FullVersionProperty, value);
    }

    #endregion

    #region Commands

    /// <summary>
    /// A new command is built on each read of this property. Its parameter is cast with as, so
    /// anything other than a GlassModel gives a null Glass. DataContext is expected to be a
    /// GlassViewModel, whose Regions list becomes the window's AllRegions.
    /// </summary>
    public ICommand ShowGlassDetailsCommand => new DelegateCommand(param => {
        new GlassDetailsView {
            Glass = param as GlassModel,
            AllRegions = ((GlassViewModel)DataContext).Regions
        }.ShowDialog();
    });

    #endregion

    #endregion

    public DataGridUC() {
        InitializeComponent();

        Loaded += DataGridUC_Loaded;
        // The null-conditional call makes sorting do nothing when DataContext is not a
        // GlassViewModel.
        OrderBy += (orderType, orderBy) => (DataContext as GlassViewModel)?.Order(orderType, orderBy);
    }

    private void RegionsList_Loaded(object sender, RoutedEventArgs e) {
        _regionsList = e.OriginalSource as ListBox;
        // If the event did not come from a ListBox, the handler returns before subscribing to
        // selection changes.
        if (_regionsList == null) {
            return;
        }

        List<string> selectedItems = _regionsList.SelectedItems.OfType<string>().ToList();
        if (SelectedRegions != null) {
            // The list is touched only when the sets differ in either direction; for example, a
            // selection of {A} against SelectedRegions {A, B} differs because B is missing.
            if (selectedItems.Except(SelectedRegions).Any() || SelectedRegions.Except(selectedItems).Any()) {
                foreach (var item in _regionsList.Items) {
                    // Matching is case-insensitive containment, so a saved region "eu" selects an
                    // entry "Europe". Items are only ever selected here, never cleared.
                    if (SelectedRegions.Any(i => item.ToString().ToLower().Contains(i.ToLower()))) {
                        // ContainerFromItem gives null for items that have no generated container
                        // yet, so those entries stay unselected.
                        var listBoxItem = _regionsList.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        if (listBoxItem != null) {
                            listBoxItem.IsSelected = true;
                        }
                    }
                }
            }
        }

        // Subscribing only after the initial selection keeps that setup from writing back into
        // SelectedRegions.
        _regionsList.SelectionChanged += _regionsList_SelectionChanged;
    }

    private void DataGridUC_Loaded(object sender, RoutedEventArgs e) {
        dataList.SelectionChanged += DataList_SelectionChanged;
    }

    private void DataList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        dataList.ScrollIntoView(dataList.SelectedItem);
    }

    private void dataList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
        // ContainerFromElement walks up from the clicked element to its ListBoxItem; a click
        // outside any item finds none and raises nothing.
        if (ItemsControl.ContainerFromElement((ListBox)sender, e.OriginalSource as DependencyObject) is not ListBoxItem item) {
            return;
        }

        OnSelectedItem?.Invoke(item.DataContext);
    }

    private void SortByUC_Order(OrderTypeEnum orderBy, SortByUC sender) {
        // A sender name other than the four known sort controls leaves None, which is still passed
        // on to OrderBy.
        OrderByEnum orderByEnum = OrderByEnum.None;
        switch (sender.Name) {
            case "descSortBy":
                orderByEnum = OrderByEnum.Description;
                break;
            case "uvSortBy":
                orderByEnum = OrderByEnum.UV;
                break;
            case "shgcSortBy":
                orderByEnum = OrderByEnum.SHGC;
                break;
            case "vltSortBy":
                orderByEnum = OrderByEnum.VLT;
                break;
        }
        OrderBy?.Invoke(orderBy, orderByEnum);
    }

    private void _regionsList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        List<string> selectedItems = _regionsList.SelectedItems.OfType<string>().ToList();
        // A null SelectedRegions is always replaced; otherwise a new list is assigned only when
        // the selected set actually changed, so an unchanged set causes no property update.
        if (SelectedRegions == null || SelectedRegions.Except(selectedItems).Any() || selectedItems.Except(SelectedRegions).Any()) {
            SelectedRegions = _regionsList.SelectedItems.OfType<string>().ToList();
        }
    }
}
