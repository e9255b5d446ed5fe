/*
 * Sort header button that flips its direction on each click and reports it, with itself as sender.
 */
using System.Windows;
using System.Windows.Controls;
using GlassDatabase.tools.enums;

namespace GlassDatabase.View.UserControls;

/// <summary>
/// A column header: each click orders by the column, ascending then descending.
/// </summary>
public partial class SortByUC : UserControl {
    public delegate void OrderDelegate(OrderTypeEnum orderType, SortByUC sender);

    public event OrderDelegate Order;

    /// <summary>
    /// Starts at Descending so the first click flips it to Ascending.
    /// </summary>
    OrderTypeEnum _orderType = OrderTypeEnum.Descending;

    public string Header {
        get => button.Content as string;
        set => button.Content = value;
    }

    public SortByUC() {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e) {
        _orderType = _orderType == OrderTypeEnum.Ascending ? OrderTypeEnum.Descending : OrderTypeEnum.Ascending;
        // Passing itself lets a listener tell which header was clicked.
        Order?.Invoke(_orderType, this);
    }
}
