/*
 * Holds every glass loaded so far and derives the shown list from it. AddGlasses appends glasses,
 * and every filter setter re-runs Filter. Filter picks the glasses of the current list type and
 * applies search, ranges, EPD and regions. It then moves generic and vendor glasses and reapplies
 * the sort chosen through Order. Selection is handled separately: setting SelectedGlass raises
 * OnSelectedItem.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Model;
using GlassDatabase.tools.enums;
using GlassDatabase.tools.extensions;
using System.Collections.Generic;
using System.Linq;

namespace GlassDatabase.viewModel
{
    /// <summary>
    /// The glass list: all glasses loaded, the ones that pass the filters and the selected one.
    /// </summary>
    public class GlassViewModel : BindableBase
    {
        public delegate void SelectedItemDelegate(GlassModel obj);

        /// <summary>
        /// Raised each time a glass is selected (null: none).
        /// </summary>
        public event SelectedItemDelegate OnSelectedItem;

        /// <summary>
        /// Starts empty so bindings see a list before the first Filter.
        /// </summary>
        private List<GlassModel> _items = new List<GlassModel>();
        private GlassModel _selectedGlass;
        private List<string> _regions;
        private List<string> _selectedRegions;
        private GlassListTypeEnum _glassListType;
        private string _searchText;
        private SearchByEnum _searchBy;
        private OrderByEnum _orderBy;
        private OrderTypeEnum _orderType;
        private bool _isEpdFiltered;
        private bool _epd;
        private double _uValueFrom;
        /// <summary>
        /// The upper bounds start at the same defaults as the Max values below, so before any range
        /// is loaded the filters span 0 to 7 for U-value and 0 to 1 for SHGC and VLT.
        /// </summary>
        private double _uValueTo = 7;
        private double _shgcFrom;
        private double _shgcTo = 1;
        private double _vltFrom;
        private double _vltTo = 1;

        /// <summary>
        /// Holds glasses of both list types; only AddGlasses adds to it here, and Filter rebuilds
        /// Items from it.
        /// </summary>
        public List<GlassModel> AllGlasses { get; } = new List<GlassModel>();

        public List<GlassModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                OnPropertyChanged(() => Items);
            }
        }

        public GlassModel SelectedGlass
        {
            get => _selectedGlass;
            set
            {
                _selectedGlass = value;
                OnPropertyChanged(() => SelectedGlass);
                // Raised on every assignment, even of the same glass or of null.
                OnSelectedItem?.Invoke(value);
            }
        }

        public List<string> Regions
        {
            get => _regions;
            set
            {
                _regions = value;
                OnPropertyChanged(() => Regions);
            }
        }

        /// <summary>
        /// Only glasses sold in one of these regions are listed; all when none is selected.
        /// </summary>
        public List<string> SelectedRegions
        {
            get => _selectedRegions;
            set
            {
                _selectedRegions = value;
                OnPropertyChanged(() => SelectedRegions);
                // Every filter setter re-filters at once, so setting six ranges in a row, as
                // LincVM.Load does, filters six times.
                Filter();
            }
        }

        public GlassListTypeEnum GlassListType
        {
            get => _glassListType;
            set
            {
                // Changing the list type does not re-filter; the new type applies from the next
                // Filter call.
                _glassListType = value;
                OnPropertyChanged(() => GlassListType);
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(() => SearchText);
                Filter();
            }
        }

        public SearchByEnum SearchBy
        {
            get => _searchBy;
            set
            {
                _searchBy = value;
                OnPropertyChanged(() => SearchBy);
                Filter();
            }
        }

        public bool IsEpdFiltered
        {
            get => _isEpdFiltered;
            set
            {
                _isEpdFiltered = value;
                OnPropertyChanged(() => IsEpdFiltered);
                Filter();
            }
        }

        public bool EPD
        {
            get => _epd;
            set
            {
                _epd = value;
                OnPropertyChanged(() => EPD);
                Filter();
            }
        }

        #region ranges
        /// <summary>
        /// Whole ranges taken from the service; Filter uses only the From and To values below.
        /// </summary>
        public int MinUvalue { get; set; }
        public int MaxUvalue { get; set; } = 7;
        public int MinSHGC { get; set; }
        public int MaxSHGC { get; set; } = 1;
        public int MinVLT { get; set; }
        public int MaxVLT { get; set; } = 1;

        public double UValueFrom
        {
            get => _uValueFrom;
            set
            {
                _uValueFrom = value;
                OnPropertyChanged(() => UValueFrom);
                Filter();
            }
        }

        public double UValueTo
        {
            get => _uValueTo;
            set
            {
                _uValueTo = value;
                OnPropertyChanged(() => UValueTo);
                Filter();
            }
        }

        public double SHGCfrom
        {
            get => _shgcFrom;
            set
            {
                _shgcFrom = value;
                OnPropertyChanged(() => SHGCfrom);
                Filter();
            }
        }

        public double SHGCto
        {
            get => _shgcTo;
            set
            {
                _shgcTo = value;
                OnPropertyChanged(() => SHGCto);
                Filter();
            }
        }

        public double VLTfrom
        {
            get => _vltFrom;
            set
            {
                _vltFrom = value;
                OnPropertyChanged(() => VLTfrom);
                Filter();
            }
        }

        public double VLTto
        {
            get => _vltTo;
            set
            {
                _vltTo = value;
                OnPropertyChanged(() => VLTto);
                Filter();
            }
        }
        #endregion

        public void AddGlasses(IEnumerable<GlassModel> glasses)
        {
            // Called for each page loaded, so Items grows page by page.
            AllGlasses.AddRange(glasses);
            Filter();
        }

        /// <summary>
        /// Lists the glasses of the list type that pass the search and the filters, in the chosen order
        /// (by default the current vendor's first and generic ones last).
        /// </summary>
        public void Filter()
        {
            // Each glass's custom_data must equal whether the custom list is chosen: with
            // CustomGlass only glasses with custom_data true stay, otherwise only those with
            // false.
            var glasses = AllGlasses.Where(i => i.custom_data == (GlassListType == GlassListTypeEnum.CustomGlass)).ToList()
                .Search(SearchText, SearchBy)
                .FilterByUV(UValueFrom, UValueTo)
                .FilterBySHGC(SHGCfrom, SHGCto)
                .FilterByVLT(VLTfrom, VLTto)
                .FilterByEPD(EPD, IsEpdFiltered);

            if (SelectedRegions != null && SelectedRegions.Any())
            {
                // Each region is filtered on its own and the results are joined. Distinct keeps a
                // glass sold in two regions once, at its first place, using GlassModel's equality.
                glasses = SelectedRegions.SelectMany(i => glasses.FilterByRegion(i, true)).Distinct().ToList();
            }

            glasses = glasses.GenericLast();
            // Comparing with true also covers a missing AppInit instance.
            if (AppInit.Instance?.Vendorization == true)
            {
                glasses = glasses.PriorityVendor(StaticInit.CurrentVendor);
            }

            // Reapplying the stored sort keeps the user's chosen column order across refilters.
            Items = Sort(glasses);
        }

        /// <summary>
        /// Orders the list by a column.
        /// </summary>
        public void Order(OrderTypeEnum orderType, OrderByEnum orderBy)
        {
            _orderType = orderType;
            _orderBy = orderBy;
            // Re-sorts the list already shown without filtering again.
            Items = Sort(Items);
        }

        private List<GlassModel> Sort(List<GlassModel> glasses)
        {
            // With no column chosen, the list is returned as it is, keeping the vendor and generic
            // order.
            if (_orderBy == OrderByEnum.None) return glasses;

            IEnumerable<GlassModel> ordered = _orderBy switch
            {
                OrderByEnum.Description => Order(glasses, i => i.description),
                OrderByEnum.UV => Order(glasses, i => i.uv),
                OrderByEnum.SHGC => Order(glasses, i => i.shgc.First().value),
                _ => Order(glasses, i => i.vlt)
            };
            return ordered.ToList();
        }

        /// <summary>
        /// OrderBy and OrderByDescending are stable, so glasses with equal keys keep their current
        /// order.
        /// </summary>
        private IEnumerable<GlassModel> Order<T>(List<GlassModel> glasses, System.Func<GlassModel, T> key) =>
            _orderType == OrderTypeEnum.Descending ? glasses.OrderByDescending(key) : glasses.OrderBy(key);
    }
}
