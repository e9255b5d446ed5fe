using DorneVex;
using DorneVex.Base;
using DorneVex.Model;
using DorneVex.Utils;
using GlassDatabase.model;
using GlassDatabase.tools.enums;
using System;
using System.Collections.Generic;
using System.Linq;
using static GlassDatabase.tools.HttpCommunication;

namespace GlassDatabase.viewModel
{
    /// <summary>
    /// The glass catalogue: loads the glass database page by page into the glass list, which the
    /// chart follows (or, with its pagination on, the last page loaded); a glass selected in one is
    /// selected in the other.
    /// </summary>
    public class LincVM : ViewModelBase
    {
        private const string AllRegions = "All Regions";

        private readonly GlassesModel _model = new GlassesModel();
        private readonly GetDataModel _filter;

        public GlassViewModel GlassVM { get; } = new GlassViewModel();
        public ChartViewModel ChartVM { get; } = new ChartViewModel();

        public LincVM()
        {
            _filter = new GetDataModel
            {
                Page = 1,
                Items = 100,
                Region = AllRegions,
                MinUV = 0,
                MaxUV = 100,
                MinSHGC = 0,
                MaxSHGC = 1,
                MinVLT = 0,
                MaxVLT = 1,
                IsVendorFiltered = AppInit.Instance?.Vendorization ?? false,
                Vendor = StaticInit.CurrentVendor,
                ListType = GlassListTypeEnum.DatabaseGlass
            };

            _model.OnItemsBinded += Model_OnItemsBinded;
            GlassVM.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(GlassViewModel.Items)) ChartVM.SetList(GlassVM.Items);
            };
            // The chart marks a glass; it has none to mark when the selection is cleared.
            GlassVM.OnSelectedItem += glass => { if (glass != null) ChartVM.SelectItem(glass); };
            ChartVM.OnSelectedItem += glass => GlassVM.SelectedGlass = glass;
        }

        /// <summary>
        /// The regions and the filters' full ranges from the glass service.
        /// </summary>
        public void Load()
        {
            try
            {
                GlassVM.Regions = GetRegion.Instance.Send()?.regions ?? new List<string>();

                var ranges = DefaultOptionFilter.Instance.Send(new KeyValuePair<string, object>("Region", AllRegions));
                if (ranges == null) return;

                GlassVM.MinUvalue = ranges.MinUV;
                GlassVM.MaxUvalue = ranges.MaxUV;
                GlassVM.MinSHGC = ranges.MinSHGC;
                GlassVM.MaxSHGC = ranges.MaxSHGC;
                GlassVM.MinVLT = ranges.MinVLT;
                GlassVM.MaxVLT = ranges.MaxVLT;
                GlassVM.UValueFrom = ranges.MinUV;
                GlassVM.UValueTo = ranges.MaxUV;
                GlassVM.SHGCfrom = ranges.MinSHGC;
                GlassVM.SHGCto = ranges.MaxSHGC;
                GlassVM.VLTfrom = ranges.MinVLT;
                GlassVM.VLTto = ranges.MaxVLT;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Lists the glasses of the region at the location (degrees).
        /// </summary>
        public void GetRegionalizedGlass(double latitude, double longitude)
        {
            try
            {
                var region = GetRegion.Instance.Send(new KeyValuePair<string, object>("lat", latitude),
                    new KeyValuePair<string, object>("lng", longitude))?.regions?.FirstOrDefault();
                if (region != null)
                {
                    GlassVM.SelectedRegions = new List<string> { region };
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Loads the whole glass database, one page after the other.
        /// </summary>
        public void GetData()
        {
            GlassVM.AllGlasses.Clear();
            _filter.Page = 1;
            GetPage();
        }

        private void GetPage()
        {
            try
            {
                _model.GetData(_filter, FPToken.Instance.GetToken);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                GlassVM.Filter();
            }
        }

        protected virtual void Model_OnItemsBinded(PaginatedGlass data)
        {
            var page = data.data ?? new List<GlassModel>();
            GlassVM.AddGlasses(page);
            ChartVM.PageItemsBinded(page);

            if (_filter.Page < data.pageCount)
            {
                _filter.Page++;
                GetPage();
            }
        }

        public override void Dispose()
        {
            _model.OnItemsBinded -= Model_OnItemsBinded;
            base.Dispose();
        }
    }
}
