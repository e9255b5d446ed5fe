/*
 * Code-behind of a glass list control: the list is bound through the Items dependency property,
 * and each selection change is forwarded as a GlassModel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DorneVex.Model;

namespace GlassDatabase.View.UserControls;

/// <summary>
/// A list of glasses to pick one from.
/// </summary>
public partial class ItemsViewUC : UserControl {
    public delegate void SelectedItemChangedDelegate(GlassModel glass);

    public event SelectedItemChangedDelegate SelectedItemChanged;

    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(List<GlassModel>), typeof(ItemsViewUC));

    public List<GlassModel> Items {
        get => (List<GlassModel>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public ItemsViewUC() {
        InitializeComponent();
    }

    /// <summary>
    /// Reports null when the selection is cleared or the selected entry is not a GlassModel.
    /// </summary>
    private void ItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        SelectedItemChanged?.Invoke(itemsList.SelectedItem as GlassModel);
    }
}
