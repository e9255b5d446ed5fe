/*
 * Shows a rotating sequence of slider images, one control at a time, in mainGrid. Each
 * SliderImageUC gets one WizardImageSliderObject as its data context. When it signals it is
 * finished, it is removed and a fresh control is built for the next object. Replacing ItemsSource
 * disposes every current control and restarts the cycle.
 */
using ElroRia.Utils.Objects;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.View.UserControls.ImageSlider;

/// <summary>
/// Interaction logic for SliderImagesListUC.xaml
/// </summary>
public partial class SliderImagesListUC : UserControl
{
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(List<WizardImageSliderObject>), typeof(SliderImagesListUC), new PropertyMetadata(null, ItemsSourceChangedCallback));
    /// <summary>
    /// Index into ItemsSource of the item on screen; CreateNewItem advances it before use.
    /// </summary>
    private int _currentItemIndex;
    private SliderImageUC _currentSliderItem;

    public List<WizardImageSliderObject> ItemsSource
    {
        get => (List<WizardImageSliderObject>)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    private static void ItemsSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var sldrItemsUC = (SliderImagesListUC)d;
        sldrItemsUC.ItemsSourceChanged();
    }

    public SliderImagesListUC()
    {
        InitializeComponent();
        _currentItemIndex = 0;
    }

    private void ItemsSourceChanged()
    {
        mainGrid.Children.OfType<SliderImageUC>().ToList().ForEach(i =>
        {
            i.Dispose();
        });
        // Disposal unhooks each old control's timer first, so the cleared controls cannot raise
        // goodbye events.
        mainGrid.Children.Clear();
        _currentItemIndex = -1;
        CreateNewItem();
    }

    private void CreateNewItem()
    {
        // A null or empty source leaves the grid empty and ends the cycle, since no new control is
        // created.
        if (ItemsSource == null || ItemsSource.Count == 0)
        {
            var lst = mainGrid.Children.OfType<SliderImageUC>().ToList();
            if (lst.Any())
            {
                lst.ToList().ForEach(i => i.Dispose());
                
                mainGrid.Children.Clear();
            }
            return;
        }
        // Wraps to zero at the end: with three items, index 2 becomes 0, and with one item it
        // stays 0.
        _currentItemIndex = _currentItemIndex + 1 < ItemsSource.Count ? _currentItemIndex + 1 : 0;
        //If mainGrid contains sliderItem, remove it
        if (mainGrid.Children.Contains(_currentSliderItem))
        {
            mainGrid.Children.Remove(_currentSliderItem);
        }
        _currentSliderItem = new SliderImageUC() { DataContext = ItemsSource[_currentItemIndex] };
        mainGrid.Children.Add(_currentSliderItem);
        // This subscription chains the cycle, because each goodbye creates the next control.
        _currentSliderItem.TimeToSayGoodby += SliderItem_TimeToSayGoodby;
    }

    private void SliderItem_TimeToSayGoodby(SliderImageUC uc)
    {
        uc.TimeToSayGoodby -= SliderItem_TimeToSayGoodby;
        mainGrid.Children.Remove(uc);
        CreateNewItem();
    }
}
