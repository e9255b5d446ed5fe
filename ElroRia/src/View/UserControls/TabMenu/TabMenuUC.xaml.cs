/*
 * Drives screen switching for a nested tab menu in both directions. A tab click finds the
 * innermost menu tab whose chain of parent tabs is all selected, and activates each view model
 * whose type name matches a hosted control with UC swapped for VM. Navigation requests from the
 * view model go the other way: VM is swapped for UC to find the control, and its tab and every
 * enclosing tab are selected. Both directions depend on controls and view models sharing a name
 * stem.
 */
using ElroRia.Utils;
using ElroRia.ViewModel;
using DorneVex.UserControls;
using DorneVex.Utils;
using DorneVex.UserControls.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElroRia.View.UserControls.TabMenu;

/// <summary>
/// Interaction logic for TabMenuUC.xaml
/// </summary>
public partial class TabMenuUC : UserControl
{
    private List<CustomTabItem> _tabItems;
    private TabMenuVM? MyDataContext => DataContext as TabMenuVM;

    private bool _firstNavigation = true;

    public TabMenuUC()
    {
        InitializeComponent();
        loadingBorder.Visibility = Visibility.Visible;
        DataContextChanged += TabMenuUC_DataContextChanged;
        Loaded += TabMenuUC_Loaded;
    }

    private void TabMenuUC_Loaded(object sender, RoutedEventArgs e)
    {
        loadingBorder.Visibility = Visibility.Collapsed;
        // Tab items are collected only once the XAML tree exists, so click handling and the home
        // lookup need Loaded to have run first.
        _tabItems = uc.FindLogicalChildren<CustomTabItem>().ToList();
        foreach (var item in _tabItems)
        {
            item.MouseLeftButtonUp += Item_MouseLeftButtonUp;
        }
    }

    private void Item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Only leaf menu tabs count, meaning those holding no nested menu tab; the first whose own
        // selection and every parent selection hold is taken.
        var tabItem = ChildrenMenuTabItems(this).Where(i => ChildrenMenuTabItems(i).Count == 0).ToList().FirstOrDefault(AreParentsSelected);
        if (tabItem == null) return;
        // Controls without a matching view model property yield null and are filtered out before
        // activation.
        var propertiesToActivate = tabItem.FindLogicalChildren<UserControl>().ToList().Select(GetActivatorProperty).Where(prop => prop != null);
        foreach (var property in propertiesToActivate)
        {
            MyDataContext!.Activate(property!.PropertyType);
        }
    }

    private void TabMenuUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (MyDataContext == null) return;

        if (addInTabs.TabItemsSource == null)
        {
            addInTabs.TabItemsSource = AddInTabs();
            addInTabsItem.Visibility = addInTabs.TabItemsSource.Any() ? Visibility.Visible : Visibility.Collapsed;
        }
        MyDataContext.NavigatorEvents.StartNavigating += NavigateTo;
        MyDataContext.OnboardingFinished += () =>
        {
            // Home is selected only when it sits directly among its TabControl's items, since that
            // lookup matches home itself.
            var home = _tabItems.FirstOrDefault(i => i.IsHome);
            if (home != null)
            {
                if (home.Parent is TabControl tabControl)
                {
                    var parent = tabControl.Items.OfType<CustomTabItem>().FirstOrDefault(i => i == home);
                    if (parent != null)
                    {
                        parent.IsSelected = true;
                        home.IsSelected = true;
                    }
                }
            }
        };
        MyDataContext.SurfaceDetailsAvailabilityChanged += OnSurfaceDetailsAvailabilityChanged;
        MyDataContext.Disposed += OnDisposed;
    }

    private void OnSurfaceDetailsAvailabilityChanged(bool isAvailable)
    {
        var lst = uc.FindVisualChildren<CustomTabItem>();
        if(lst == null || lst.Count() == 0) return;
        var curSelected = lst.Where(i => i.IsSelected && i.Content != null && i.Content is FrameworkElement);
        var curContext = curSelected.Select(i => (i.Content as FrameworkElement)!.DataContext).ToList();
        // Goes home only when the surface details view model is on screen and has just become
        // unavailable; other screens stay as they are.
        if (curContext.Any(i => i == MyDataContext!.SurfaceElementsDetails) && isAvailable == false)
        {
            //Navigate to home page
            MyDataContext!.Activate<HomeVM>();
        }
    }

    private void OnDisposed()
    {
        MyDataContext!.Disposed -= OnDisposed;
        foreach (var item in _tabItems)
        {
            item.MouseLeftButtonUp -= Item_MouseLeftButtonUp;
        }
        MyDataContext!.SurfaceDetailsAvailabilityChanged -= OnSurfaceDetailsAvailabilityChanged;
    }

    private void NavigateTo(Type type)
    {
        // Deferred through the dispatcher so the tree lookup and selection run on the UI thread.
        Dispatcher.BeginInvoke(delegate ()
        {
            // For example, HomeVM maps to HomeUC; every occurrence of VM is replaced. An unmatched
            // name returns without raising Navigated or hiding the overlay.
            var ucName = type.Name.Replace("VM", "UC");
            var userControls = this.FindLogicalChildren<UserControl>();
            var selectedItem = userControls.FirstOrDefault(i => i.GetType().Name == ucName);
            if (selectedItem == null) return;
            SelectTabItemAndParents(selectedItem);
            MyDataContext!.NavigatorEvents.Navigated?.Invoke(type);
            if (_firstNavigation)
            {
                _firstNavigation = false;
                loadingBorder.Visibility = Visibility.Collapsed;
            }
        });
    }

    private void SelectTabItemAndParents(DependencyObject selectedItem)
    {
        var tabItemParent = selectedItem.FindLogicalParent<TabItem>();
        if (tabItemParent == null) return;
        // Recursing before queuing puts the outermost selection in the queue first, so with tab A
        // holding tab B holding the control, A is selected before B.
        SelectTabItemAndParents(tabItemParent);
        //Delay
        Dispatcher.BeginInvoke(() => tabItemParent.IsSelected = true);
    }


    /// <summary>
    /// Tabs for the add-in's own screens: each XxxVM property of its tab menu whose XxxUC, found in the
    /// add-in's navigation assemblies or beside the view model, this menu does not hold already; the
    /// control is bound to the property.
    /// </summary>
    private List<CustomTabItem> AddInTabs()
    {
        var held = this.FindLogicalChildren<UserControl>().Select(i => i.GetType().Name).ToList();
        var views = new[] { NavigationService.Instance.LocalAssembly, NavigationService.Instance.GlobalAssembly }
            .Concat(MyDataContext!.GetType().GetProperties().Where(i => i.PropertyType.Name.EndsWith("VM")).Select(i => i.PropertyType.Assembly))
            .Where(i => i != null && i != GetType().Assembly).Distinct()
            .SelectMany(i => i.GetTypes()).Where(i => typeof(UserControl).IsAssignableFrom(i)).ToList();

        return MyDataContext!.GetType().GetProperties()
            .Select(property => (property, view: views.FirstOrDefault(i => i.Name == property.PropertyType.Name.Replace("VM", "UC"))))
            .Where(i => i.view != null && !held.Contains(i.view.Name))
            .Select(i =>
            {
                var view = (UserControl)Activator.CreateInstance(i.view);
                view.SetBinding(DataContextProperty, i.property.Name);
                return new CustomTabItem { Header = i.property.Name, Content = view };
            }).ToList();
    }

    private List<TabItem> ChildrenMenuTabItems(DependencyObject parent)
    {
        // Only tabs tagged MenuTabItem take part in menu logic.
        var menuTabs = parent.FindLogicalChildren<TabItem>().Where(i => i.Tag != null && i.Tag.ToString() == "MenuTabItem");
        return menuTabs.ToList();
    }

    private System.Reflection.PropertyInfo GetActivatorProperty(UserControl uc)
    {
        var ucName = uc.GetType().Name.Replace("UC", "VM");
        // Takes the first public property whose type name matches, so HomeUC looks for a property
        // of type HomeVM.
        var prop = MyDataContext!.GetType().GetProperties().FirstOrDefault(i => i.PropertyType.Name == ucName);

        return prop!;
    }

    private bool AreParentsSelected(TabItem item)
    {
        var parent = item.FindLogicalParent<TabItem>();
        if (parent == null)
        {
            return item.IsSelected;
        }

        // True only when the item and every TabItem above it are selected.
        return parent.IsSelected && AreParentsSelected(parent) && item.IsSelected;
    }
}
