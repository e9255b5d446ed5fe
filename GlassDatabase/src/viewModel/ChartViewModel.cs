/*
 * Drives a scatter chart of glass records: each record becomes a dot whose X and Y values are
 * read, by reflection, from the properties chosen in the two axis selections. The source is either
 * the full list passed to SetList or the page passed to PageItemsBinded, and ChartPagination picks
 * between them. Changing either axis or the pagination switch rebuilds Items and resets the axis
 * extents and filter ranges through SetMinMaxValues. The filter command keeps only the dots inside
 * the From/To ranges, and removing the filter rebuilds Items from the source. A selected family
 * instance becomes a marked dot that the extents are widened to include, and picked dots or
 * records are mapped back to source records and raised as events.
 */
using DorneVex.Base;
using DorneVex.Model;
using GlassDatabase.tools.commands;
using GlassDatabase.tools.enums;
using GlassDatabase.tools.objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace GlassDatabase.viewModel
{
    public class ChartViewModel : BindableBase
    {
        /// <summary>
        /// Signature shared by both selection events; the argument is the matching source record,
        /// or null when there is no match or no selection.
        /// </summary>
        public delegate void SelectedItemDelegate(GlassModel? obj);

        /// <summary>
        /// Full list stored by SetList; BackupGlasses returns it while ChartPagination is off.
        /// </summary>
        private List<GlassModel>? _glasses;
        /// <summary>
        /// Page stored by PageItemsBinded even while pagination is off, so turning pagination on
        /// later can use it straight away.
        /// </summary>
        private List<GlassModel>? _paginatedGlasses;

        private Autodesk.Revit.DB.FamilyInstance _selectedFamily;
        private GlassDatabase.tools.objects.DotChartObject? _markedItem;
        private List<DotChartObject>? _items;
        private List<DotChartObject>? _pageItems;
        private Dictionary<string, ChartSelectionEnum> _xSelections;
        private ChartSelectionEnum _xSelection;
        private string _xSelectionFriendlyName;
        private Dictionary<string, ChartSelectionEnum> _ySelections;
        private ChartSelectionEnum _ySelection;
        private string _ySelectionFriendlyName;
        private double _minXValue;
        private double _maxXValue;
        private double _xValueFrom;
        private double _xValueTo;
        private double _minYValue;
        private double _maxYValue;
        private double _yValueFrom;
        private double _yValueTo;
        private bool _isFiltered;

        private bool _chartPagination;

        /// <summary>
        /// Setting it also recomputes MarkedItem on the current axes, but the extents are not
        /// recalculated here; a marked dot outside them is only included by the next
        /// SetMinMaxValues call.
        /// </summary>
        public Autodesk.Revit.DB.FamilyInstance SelectedFamily {
            get { return _selectedFamily; }
            set { 
                _selectedFamily = value;
                OnPropertyChanged(() => SelectedFamily);
                this.MarkedItem = MarkedItemFor(value);
            }
        }
        // The dot of the selected window on the current axes, or none without a selection.
        private DotChartObject? MarkedItemFor(Autodesk.Revit.DB.FamilyInstance family) =>
            family != null ? DataConverter(Common_Revit.Extensions.FamilyInstanceToGlass(family)) : null;

        public DotChartObject? MarkedItem
        {
            get { return _markedItem; }
            set { 
                _markedItem = value; 
                OnPropertyChanged(() => MarkedItem); 
            }
        }
        public List<DotChartObject> Items
        {
            get { return _items; }
            set { 
                _items = value; 
                OnPropertyChanged(() => Items); 
            }
        }
        public List<DotChartObject> PageItems {
            get { return _pageItems; }
            set
            {
                _pageItems = value;
                OnPropertyChanged(() => PageItems);
            }
        }
        public Dictionary<string, ChartSelectionEnum> XSelections
        {
            get { return _xSelections; }
            set { 
                _xSelections = value; 
                OnPropertyChanged(() => XSelections); 
            }
        }
        /// <summary>
        /// The setter updates the label, then the marked dot, and only then rebuilds Items and the
        /// extents, so SetMinMaxValues widens the bounds around the marker on the new axis. In the
        /// constructor no source exists yet, so only the label and marker change.
        /// </summary>
        public ChartSelectionEnum XSelection
        {
            get { return _xSelection; }
            set { 
                _xSelection = value; 
                OnPropertyChanged(() => XSelection);

                this.XSelectionFriendlyName = SelectionFriendlyName(value);
                this.MarkedItem = MarkedItemFor(_selectedFamily);

                if (BackupGlasses() != null)
                    Items = DataConverter(BackupGlasses()).ToList();

                if (Items != null)
                    SetMinMaxValues(Items);
            }
        }
        public string XSelectionFriendlyName {
            get { return _xSelectionFriendlyName; }
            set { 
                _xSelectionFriendlyName = value; 
                OnPropertyChanged(() => XSelectionFriendlyName); 
            }
        }
        public Dictionary<string, ChartSelectionEnum> YSelections
        {
            get { return _ySelections; }
            set { 
                _ySelections = value; 
                OnPropertyChanged(() => YSelections); 
            }
        }
        /// <summary>
        /// Mirrors XSelection for the vertical axis, with the same order of steps.
        /// </summary>
        public ChartSelectionEnum YSelection
        {
            get { return _ySelection; }
            set { 
                _ySelection = value; 
                OnPropertyChanged(() => YSelection);

                this.YSelectionFriendlyName = SelectionFriendlyName(value);
                this.MarkedItem = MarkedItemFor(_selectedFamily);

                if (BackupGlasses() != null)
                    Items = DataConverter(BackupGlasses()).ToList();

                if (Items != null)
                    SetMinMaxValues(Items);
            }
        }
        public string YSelectionFriendlyName {
            get { return _ySelectionFriendlyName; }
            set { 
                _ySelectionFriendlyName = value;
                OnPropertyChanged(() => YSelectionFriendlyName);
            }
        }

        /// <summary>
        /// MinXValue/MaxXValue hold the full extent of the dots, and XValueFrom/XValueTo hold the
        /// filter range; SetMinMaxValues sets both pairs to the same values.
        /// </summary>
        public double MinXValue {
            get { return _minXValue; }
            set { 
                _minXValue = value; 
                OnPropertyChanged(() => MinXValue); 
            }
        }
        public double MaxXValue {
            get { return _maxXValue; }
            set { 
                _maxXValue = value; 
                OnPropertyChanged(() => MaxXValue); 
            }
        }
        public double XValueFrom {
            get { return _xValueFrom; }
            set { 
                _xValueFrom = value; 
                OnPropertyChanged(() => XValueFrom); 
            }
        }
        public double XValueTo {
            get { return _xValueTo; }
            set { 
                _xValueTo = value; 
                OnPropertyChanged(() => XValueTo); 
            }
        }

        public double MinYValue
        {
            get { return _minYValue; }
            set { 
                _minYValue = value; 
                OnPropertyChanged(() => MinYValue); 
            }
        }
        public double MaxYValue
        {
            get { return _maxYValue; }
            set { 
                _maxYValue = value; 
                OnPropertyChanged(() => MaxYValue); 
            }
        }
        public double YValueFrom {
            get { return _yValueFrom; }
            set { 
                _yValueFrom = value; 
                OnPropertyChanged(() => YValueFrom); 
            }
        }
        public double YValueTo
        {
            get { return _yValueTo; }
            set { 
                _yValueTo = value; 
                OnPropertyChanged(() => YValueTo); 
            }
        }

        public bool IsFiltered {
            get { return _isFiltered; }
            set
            {
                _isFiltered = value;
                OnPropertyChanged(() => IsFiltered);
            }
        }
        /// <summary>
        /// Rebuilds Items from the chosen list; if that list is null, Items keeps its previous dots
        /// and only the extents are recomputed.
        /// </summary>
        public bool ChartPagination {
            get { return _chartPagination; }
            set { 
                _chartPagination = value;
                OnPropertyChanged(() => ChartPagination);

                if (value && _paginatedGlasses != null)
                    Items = DataConverter(_paginatedGlasses).ToList();
                else if (!value && _glasses != null)
                    Items = DataConverter(_glasses).ToList();

                if (Items != null)
                    SetMinMaxValues(Items);
            }
        }

        /// <summary>
        /// Raised by OnItemSelected when a dot on the chart is picked.
        /// </summary>
        public event SelectedItemDelegate OnSelectedItem;
        /// <summary>
        /// Raised by SelectItem when a record is passed in from outside the chart.
        /// </summary>
        public event SelectedItemDelegate OnSelectItem;
        public ICommand FilterCommand
        {
            get {
                return new DelegateCommand(() => {
                    // Each run filters the whole source rather than the current Items, so widening
                    // a range can bring back dots dropped by an earlier filter.
                    var data = BackupGlasses();
                    var items = DataConverter(data);
                    // Both ends are inclusive: with XValueFrom 1.0 and XValueTo 2.0, dots at
                    // exactly 1.0 and 2.0 are kept.
                    var filtered = items.Where(i => i.ValueX >= XValueFrom && i.ValueX <= XValueTo && i.ValueY >= YValueFrom && i.ValueY <= YValueTo);
                    this.Items = filtered.ToList();
                    // The extents shrink to the dots that remain, plus the marked dot, so From/To
                    // snap to them; if no dot remains, SetMinMaxValues returns early and the old
                    // bounds stay.
                    SetMinMaxValues(Items);
                    IsFiltered = true;
                });
            }
        }
        public ICommand RemoveFilterCommand { 
            get {
                return new DelegateCommand(() => {
                    this.Items = DataConverter(BackupGlasses()).ToList();
                    SetMinMaxValues(Items);
                    IsFiltered = false;
                });
            }
        }

        /// <summary>
        /// Both axis lists get the same dictionary instance. X starts on U-value and Y on VLT, and
        /// assigning them runs their setters while no source list is set.
        /// </summary>
        public ChartViewModel()
        {
            var temp = new Dictionary<string, ChartSelectionEnum>()
            { {"U-Value", ChartSelectionEnum.uv}, { "SHGC", ChartSelectionEnum.shgc}, {"VLT", ChartSelectionEnum.vlt } };
            this.YSelections = temp;
            this.XSelections = temp;
            this.XSelection = ChartSelectionEnum.uv;
            this.YSelection = ChartSelectionEnum.vlt;
        }

        /// <summary>
        /// Items and the extents are built before _glasses is stored, and this happens even when
        /// pagination is on; the stored list is used later by axis changes and filtering.
        /// </summary>
        public void SetList(List<GlassModel> data)
        {
            this.Items = DataConverter(data).ToList();
            SetMinMaxValues(Items);
            this._glasses = data;
        }

        /// <summary>
        /// The page is always stored, but Items is rebuilt only when pagination is on.
        /// </summary>
        public void PageItemsBinded(List<GlassModel> data)
        {
            this._paginatedGlasses = data;
            if (!ChartPagination)
                return;

            Items = DataConverter(_paginatedGlasses).ToList();
            SetMinMaxValues(Items);
        }

        /// <summary>
        /// For each axis, the extent and the filter range are taken from the dots and widened to
        /// include MarkedItem. Example: dots with X 1.1, 1.4 and 2.0 and a marker at 0.9 give
        /// MinXValue = XValueFrom = 0.9 and MaxXValue = XValueTo = 2.0. An empty list returns
        /// first, because Min and Max throw on an empty sequence.
        /// </summary>
        private void SetMinMaxValues(List<DotChartObject> items)
        {
            if (items.Count == 0)
                return;

            var tempMin = items.Min(i => i.ValueX);
            if (MarkedItem != null && MarkedItem.ValueX < tempMin) tempMin = MarkedItem.ValueX;
            this.MinXValue = XValueFrom = tempMin;

            var tempMax = items.Max(i => i.ValueX);
            if (MarkedItem != null && MarkedItem.ValueX > tempMax) tempMax = MarkedItem.ValueX;
            MaxXValue = XValueTo = tempMax;

            tempMin = items.Min(i => i.ValueY);
            if (MarkedItem != null && MarkedItem.ValueY < tempMin) tempMin = MarkedItem.ValueY;
            this.MinYValue = YValueFrom = tempMin;

            tempMax = items.Max(i => i.ValueY);
            if (MarkedItem != null && MarkedItem.ValueY > tempMax) tempMax = MarkedItem.ValueY;
            MaxYValue = YValueTo = tempMax;
        }

        /// <summary>
        /// A lazy iterator that runs only when ToList or Where enumerates it. The property is
        /// looked up by the enum member's name, so each ChartSelectionEnum name must match a
        /// property of the record. Records where either value is missing are skipped.
        /// </summary>
        private IEnumerable<DotChartObject> DataConverter(List<GlassModel> inputItems)
        {
            foreach (var item in inputItems)
            {
                var valueX = item.GetType().GetProperty(XSelection.ToString()).GetValue(item);
                var valueY = item.GetType().GetProperty(YSelection.ToString()).GetValue(item);

                // A collection is reduced to its first element; an empty collection gives null,
                // and the record is then skipped.
                if (valueX is ICollection) valueX = (valueX as ICollection).Cast<object>().FirstOrDefault();
                if (valueY is ICollection) valueY = (valueY as ICollection).Cast<object>().FirstOrDefault();

                if (valueX == null || valueY == null)
                    continue;

                // v device na glass majú niektoré property <value>, media na glass sú double
                if (valueX.GetType().GetProperty("value") != null)
                    valueX = valueX.GetType().GetProperty("value").GetValue(valueX);
                if (valueY.GetType().GetProperty("value") != null)
                    valueY = valueY.GetType().GetProperty("value").GetValue(valueY);

                if (valueX == null || valueY == null)
                    throw new Exception("Object has to have a <value> property");

                // These casts unbox, so each value must be a boxed double; a boxed int or decimal
                // throws InvalidCastException.
                yield return new DotChartObject() { Item = item, ValueX = (double)valueX, ValueY = (double)valueY };
            }
        }

        /// <summary>
        /// Single-record version used for the marked dot; where the list version skips a record,
        /// this one returns null.
        /// </summary>
        private DotChartObject? DataConverter(GlassModel item)
        {
            var valueX = item.GetType().GetProperty(XSelection.ToString()).GetValue(item);
            var valueY = item.GetType().GetProperty(YSelection.ToString()).GetValue(item);

            if (valueX is ICollection) valueX = (valueX as ICollection).Cast<object>().FirstOrDefault();
            if (valueY is ICollection) valueY = (valueY as ICollection).Cast<object>().FirstOrDefault();

            if (valueX == null || valueY == null)
                return null;

            // v device na glass majú niektoré property <value>, media na glass sú double
            if (valueX.GetType().GetProperty("value") != null)
                valueX = valueX.GetType().GetProperty("value").GetValue(valueX);
            if (valueY.GetType().GetProperty("value") != null)
                valueY = valueY.GetType().GetProperty("value").GetValue(valueY);

            if (valueX == null || valueY == null)
                throw new Exception("Object has to have a <value> property");

            return new DotChartObject() { Item = item, ValueX = (double)valueX, ValueY = (double)valueY };
        }

        /// <summary>
        /// Looks up the record by _id in the current source list, so the event carries the source's
        /// own instance; the result is null when the id is not in that list.
        /// </summary>
        public void SelectItem(GlassModel? item)
        {
            OnSelectItem?.Invoke(item != null ? BackupGlasses().FirstOrDefault(i => i._id == item._id) : null);
        }

        /// <summary>
        /// Same _id lookup for a dot picked on the chart, using the record stored in the dot's
        /// Item.
        /// </summary>
        public void OnItemSelected(DotChartObject obj)
        {
            OnSelectedItem?.Invoke(obj != null ? BackupGlasses().FirstOrDefault(i => i._id == (obj.Item as GlassModel)._id) : null);
        }

        /// <summary>
        /// The source that axis changes, filtering and the selection lookups read from.
        /// </summary>
        private List<GlassModel> BackupGlasses()
        {
            return ChartPagination ? _paginatedGlasses : _glasses;
        }

        /// <summary>
        /// Any value other than shgc and uv gets the VLT label.
        /// </summary>
        private string SelectionFriendlyName(ChartSelectionEnum value)
        {
            return value switch
            {
                ChartSelectionEnum.shgc => "Solar Heat Gain Coefficient",
                ChartSelectionEnum.uv => "U-Value",
                _ => "Visual Light Transmittance",
            };
        }
    }
}
