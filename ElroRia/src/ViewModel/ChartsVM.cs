/*
 * Turns the building's wall surfaces into the four chart series (glazing, heat gain, daylight,
 * shading) and turns a chart pick back into a list of element unique ids. Each time the building
 * selection changes, the building is recalculated or the peak toggle is flipped, UpdateCharts
 * rebuilds every series. Checked walls get one bar each, or twelve monthly points when exactly one
 * of them carries heat gain or shading data. With no wall checked, walls are grouped into facades
 * instead. The chosen item's Object, either a wall or a facade group, is what ChangeSelection
 * later reports through SelectionChanged.
 */
using DorneVex.Utils.Command;
using DorneVex;
using ElroRia.Model;
using ElroRia.Utils.Enums;
using System.Windows.Input;
using ElroRia.Enums;
using DorneVex.Extensions;
using DorneVex.Objects;
using System.Collections;

namespace ElroRia.ViewModel;

public class ChartsVM : FPViewModelBase
{
    #region Read-only properties

    public bool ItemsInitialized { get; private set; }

    public SelectionEnum CurrentSurfaceSelection { get; private set; }

    #endregion


    #region Properties

    private List<ChartItemObject>? _facadeGlazingValues;
    public List<ChartItemObject>? FacadeGlazingValues
    {
        get { return _facadeGlazingValues; }
        set
        {
            // Reference comparison only, so the new list that UpdateCharts builds on every run
            // always raises a change notification.
            if(_facadeGlazingValues == value)
            {
                return;
            }
            _facadeGlazingValues = value;
            OnPropertyChanged(() => FacadeGlazingValues);
        }

    }

    private List<ChartItemObject>? _facadeHeatGainValues;

    public List<ChartItemObject>? FacadeHeatGainValues
    {
        get { return _facadeHeatGainValues; }
        set
        {
            if(_facadeHeatGainValues == value)
            {
                return;
            }
            _facadeHeatGainValues = value;
            OnPropertyChanged(() => FacadeHeatGainValues);
        }
    }

    private List<ChartItemObject>? _facadeDaylightValues;
    public List<ChartItemObject>? FacadeDaylightValues
    {
        get { return _facadeDaylightValues; }
        set
        {
            if(_facadeDaylightValues == value)
            {
                return;
            }
            _facadeDaylightValues = value;
            OnPropertyChanged(() => FacadeDaylightValues);
        }
    }

    private List<ChartItemObject>? _facadeShadingValues;
    public List<ChartItemObject>? FacadeShadingValues
    {
        get { return _facadeShadingValues; }
        set
        {
            if(_facadeShadingValues == value)
            {
                return;
            }
            _facadeShadingValues = value;
            OnPropertyChanged(() => FacadeShadingValues);
        }
    }

    private ChartItemObject? _selectedChartItem;

    public ChartItemObject? SelectedChartItem
    {
        get { return _selectedChartItem; }
        set { 
                // A null pick is ignored, so the UI clearing its selection neither clears the
                // stored item nor raises SelectionChanged; there is no equality check, so picking
                // the same item again reports it again.
                if(value is null)
                {
                    return;
                }
                _selectedChartItem = value;
                ChangeSelection(value);
                OnPropertyChanged(() => SelectedChartItem);
            }
    }

    private SelectionDisplayEnum _selectionDisplay;
    public SelectionDisplayEnum SelectionDisplay
    {
        get { return _selectionDisplay; }
        set {
            _selectionDisplay = value;
            OnPropertyChanged(() => SelectionDisplay);
            // The peak/average toggle applies only to the heat gain view. The constructor's
            // Glazing assignment therefore leaves it off at start.
            HeatGainPeaksAvailable = value == SelectionDisplayEnum.HeatGain;
            SelectionDisplayChanged?.Invoke(value);
        }
    }

    private bool _heatGainPeaksAvailable;
    public bool HeatGainPeaksAvailable
    {
        get { return _heatGainPeaksAvailable; }
        set { _heatGainPeaksAvailable = value;
            OnPropertyChanged(() => HeatGainPeaksAvailable);
        }
    }

    private bool _heatGainPeaks;
    public bool HeatGainPeaks
    {
        get { return _heatGainPeaks; }
        set { _heatGainPeaks = value;
            OnPropertyChanged(() => HeatGainPeaks);
        }
    }

    private bool _selectionGoBackAvailable;
    public bool SelectionGoBackAvailable
    {
        get 
        { 
            return _selectionGoBackAvailable; 
        }
        set
        {
            _selectionGoBackAvailable = value;
            OnPropertyChanged(() => SelectionGoBackAvailable);
        }

    }

    private bool _shadingAvailable;

    public bool ShadingAvailable
    {
        get { return _shadingAvailable; }
        set { _shadingAvailable = value;
            OnPropertyChanged(() => ShadingAvailable);
        }
    }

    #endregion

    #region Commands
    /// <summary>
    /// An empty id list is reported as the new selection. A new command is created on each read of
    /// the property.
    /// </summary>
    public ICommand SelectionGoBackCommand => new DelegateCommand(() => {
        SelectionChanged?.Invoke(new List<string>());
    });

    public ICommand PeakLoadsCommand => new DelegateCommand(() => {
        // The values are baked into the chart items, so the lists must be rebuilt for the new mode
        // to show.
        HeatGainPeaks = !HeatGainPeaks;

        UpdateCharts();
    });

    #endregion



    #region Property actions

    /// <summary>
    /// A single-delegate property: assigning it replaces any earlier handler rather than adding
    /// one.
    /// </summary>
    public Action<SelectionEnum>? ChartUpdated { get; set; }

    public Action<List<string>?>? SelectionChanged { get; set; }

    #endregion

    #region Events

    public Action<SelectionDisplayEnum>? SelectionDisplayChanged { get; set; }

    #endregion

    #region Constructor
    public ChartsVM()
    {
        SelectionDisplay = SelectionDisplayEnum.Glazing;
    }
    #endregion

    #region FPViewModelBase Overrides

    protected override void BuildingSelectionChanged(List<FPMeshElementModel> selectedItems)
    {
        // The base handler runs first, so UpdateCharts reads the updated Building state.
        base.BuildingSelectionChanged(selectedItems);

        UpdateCharts();
    }

    protected override void BuildingCalculated(bool model)
    {
        base.BuildingCalculated(model);

        UpdateCharts();
    }

    #endregion

    #region Methods

    public void UpdateCharts()
    {
        // Ordering by ElementId keeps bar order stable between updates. Building must already be
        // set, because it is dereferenced without a check.
        var surfaces = Building!.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().OrderBy(i => i.Id.ElementId).ToList();
        var exteriorSurfaces = surfaces.Where(i => i.IsChecked == true).ToList();

        ShadingAvailable = Building!.BuildingManager.CalculateShading;

        // Checked walls are charted one by one; with none checked the else branch charts whole
        // facades.
        if(exteriorSurfaces.Any())
        {
            FacadeGlazingValues = exteriorSurfaces.Select(i => new ChartItemObject() { Name = i.FriendlyName, Value = i.PercentageGlazing, Object = i }).ToList();

            // Exactly one wall with heat gain data switches to a monthly series, even if several
            // walls are checked. For example, three checked walls where only one has HeatGain give
            // twelve monthly points for that wall, not three bars.
            FacadeHeatGainValues = exteriorSurfaces.Where(i => i.HeatGain != null).Count() == 1 ? GetDatesForHeatGain(exteriorSurfaces.First(a => a.HeatGain != null)!).ToList()
                                : exteriorSurfaces.Where(i => i.HeatGain != null).Select(i => new ChartItemObject { Name = i.FriendlyName, Value = HeatGainPeaks ? i.HeatGain!.YearlyPeak : i.HeatGain!.YearlyAverage, Object = i }).ToList();

            FacadeDaylightValues = exteriorSurfaces.Select(i => new ChartItemObject() { Name = i.FriendlyName, Value = i.Daylighting, Object = i }).ToList();

            // Same single-versus-many rule as heat gain, counted over walls with shading data.
            // With many walls, each bar is the plain mean of all that wall's shading entries.
            FacadeShadingValues = exteriorSurfaces.Where(i => i.ShadingPercentage != null).Count() == 1 ? GetDatesForShading(exteriorSurfaces.First(a => a.ShadingPercentage != null)!).ToList()
                                : exteriorSurfaces.Where(i => i.ShadingPercentage != null).Select(i => new ChartItemObject { Name = i.FriendlyName, Value = i.ShadingPercentage!.Average(s => s.Value), Object = i }).ToList();
        }
        else
        {
            // Each bar is one facade, weighted by wall area: walls of 10 m² at 20% and 30 m² at
            // 60% give (200 + 1800) / 40 = 50%. Object holds the whole group, so picking the bar
            // selects every wall of that facade.
            FacadeGlazingValues = surfaces.GroupBy(s => s.FacadeNumber).Select(s => new ChartItemObject { Name = s.First().FacadeFriendlyName, Value = s.WeightedAverage(i => i.PercentageGlazing, j => j.Area), Object = s }).ToList();
            FacadeHeatGainValues = surfaces.Where(i => i.HeatGain != null).GroupBy(s => s.FacadeNumber).Select(s => new ChartItemObject { Name = s.First().FacadeFriendlyName, Value = s.WeightedAverage(i => HeatGainPeaks ? i.HeatGain!.YearlyPeak : i.HeatGain!.YearlyAverage, j => j.Area), Object = s }).ToList();
            FacadeDaylightValues = surfaces.GroupBy(s => s.FacadeNumber).Select(s => new ChartItemObject { Name = s.First().FacadeFriendlyName, Value = s.WeightedAverage(i => i.Daylighting, j => j.Area), Object = s }).ToList();
            // Walls without shading data are dropped before grouping, so a facade with none of it
            // gets no shading bar.
            FacadeShadingValues = surfaces.Where(i => i.ShadingPercentage != null).GroupBy(s => s.FacadeNumber).Select(s => new ChartItemObject { Name = s.First().FacadeFriendlyName, Value = s.WeightedAverage(i => i.ShadingPercentage!.Average(p => p.Value), j => j.Area), Object = s }).ToList();
        }

        // Counts checked walls, not walls with data: one gives Single, two or more Multiple, zero
        // None.
        CurrentSurfaceSelection = exteriorSurfaces.Count == 1 ? SelectionEnum.Single : exteriorSurfaces.Any() ? SelectionEnum.Multiple : SelectionEnum.None;
        ChartUpdated?.Invoke(CurrentSurfaceSelection);

        ItemsInitialized = true;
    }

    private IEnumerable<ChartItemObject> GetDatesForHeatGain(FPWallSurfaceModel selectedSurface)
    {
        // The year only seeds month names and Date values. "MMMM" gives the full month name in the
        // current culture.
        DateTime date = new(2000, 1, 1);
        for (int i = 0; i < 12; i++)
        {
            // The iterator is lazy, so HeatGainPeaks is read when UpdateCharts calls ToList. Both
            // monthly arrays are indexed 0 to 11, January first.
            yield return new ChartItemObject
            {
                Name = date.ToString("MMMM"),
                Value = HeatGainPeaks ? selectedSurface.HeatGain!.MonthlyPeaks[i].value : selectedSurface.HeatGain!.MonthlyAverages[i],
                Date = date,
                Object = selectedSurface
            };
            date = date.AddMonths(1);
        }
    }

    private IEnumerable<ChartItemObject> GetDatesForShading(FPWallSurfaceModel selectedSurface)
    {
        DateTime date = new(2000, 1, 1);
        for (int i = 0; i < 12; i++)
        {
            // Entries are matched on month alone, so data from different years falls into the same
            // month.
            var values = selectedSurface.ShadingPercentage!.Where(s => s.Key.Month == date.Month);
            // Months without entries are skipped, so this series can hold fewer than twelve items.
            // Unlike heat gain, no Date is set here.
            if (values.Any())
            {
                yield return new ChartItemObject
                {
                    Name = date.ToString("MMMM"),
                    Value = values.Average(s => s.Value),
                    Object = selectedSurface
                };
            }
            date = date.AddMonths(1);
        }
    }

    private void ChangeSelection(ChartItemObject selectedItem)
    {
        var item = selectedItem.Object;
        // A facade bar holds its group of walls, which is enumerable, so all their unique ids are
        // reported. A per-wall or monthly item holds one wall. Any other Object type reports
        // nothing.
        if (item is IEnumerable enumerable)
        {
            SelectionChanged?.Invoke(enumerable.OfType<FPMeshElementModel>().Select(i => i.Id.UniqueId).ToList());
        }
        else if (item is FPMeshElementModel meshElement)
        {
            SelectionChanged?.Invoke(new List<string> { meshElement.Id.UniqueId });
        }
    }

    #endregion
}
