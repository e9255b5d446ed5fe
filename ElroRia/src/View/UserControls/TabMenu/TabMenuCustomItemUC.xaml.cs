/*
 * Setting TabItemsSource runs a change callback that restyles each listed tab and appends it to
 * the inner tabControl. The list is read once at that moment, so later Add or Remove calls on the
 * same list instance do not reach the strip.
 */
using DorneVex.UserControls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.View.UserControls.TabMenu
{
    /// <summary>
    /// TabMenuCustomItemUC.xaml 的交互逻辑
    /// </summary>
    public partial class TabMenuCustomItemUC : UserControl
    {
        public List<CustomTabItem> TabItemsSource
        {
            get { return (List<CustomTabItem>)GetValue(TabItemsSourceProperty); }
            set { SetValue(TabItemsSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TabItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TabItemsSourceProperty =
            DependencyProperty.Register("TabItemsSource", typeof(List<CustomTabItem>), typeof(TabMenuCustomItemUC), new PropertyMetadata(null, TabItemsSourceChangedCallback));

        /// <summary>
        /// WPF calls this only when the new value differs from the old one, so assigning the same
        /// list instance again adds nothing.
        /// </summary>
        private static void TabItemsSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabMenuCustomItemUC TabMenuCustomItemUC = (TabMenuCustomItemUC)d;
            TabMenuCustomItemUC.TabItemsSourceChanged();
        }

        public TabMenuCustomItemUC()
        {
            InitializeComponent();
        }

        private void TabItemsSourceChanged()
        {
            foreach (CustomTabItem item in TabItemsSource)
            {
                // FindResource looks in this control first, then in its ancestors, then in
                // application resources.
                item.Style = this.FindResource("CustomTabWithImageStyle") as Style;
                item.Width = 50;
                item.FitToParentTabWidth = false;
                item.Tag = "MenuTabItem";
                // Items join the strip in list order, after any tabs already there.
                tabControl.Items.Add(item);
            }
        }
    }
}
