/*
 * Glass-catalogue view model built on the glass database's LincVM: it loads regionalized glass for
 * the project's coordinates and reacts when the user selects a glass. A selection enables the
 * enquiry and web actions and exposes the glass's product links, which commands then open in the
 * system browser or hand to callback actions the host assigns. The catalogue filters can be
 * widened while the list type advances, and several actions record a session operation.
 */
using DorneVex;
using DorneVex.Communication;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using GlassDatabase.viewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using static DorneVex.Utils.FPModelConstants;

namespace ElroRia.ViewModel
{
    /// <summary>
    /// The global:: qualifier is needed because this namespace declares its own LincVM, which would
    /// otherwise be the one resolved.
    /// </summary>
    public class LincBaseVM : global::GlassDatabase.viewModel.LincVM
    {
        private readonly FPProjectModel _project;
        protected readonly FPBuildingModel _building;

        private object _selectedVendor;
        private bool _askEnabled;
        private bool _wwwEnabled;
        private List<ProductUrl> _productUrls;
        private object _selectedProductUrl;

        /// <summary>
        /// A new list is built on every read; each tuple holds a vendor id, which SelectedVendor
        /// passes to GoToGlassAnalytics, and a display name.
        /// </summary>
        public List<Tuple<string, string>> VendorsList
        {
            get
            {
                return new List<Tuple<string, string>>{
                        new Tuple<string, string>("5ca2139e76d189ed32b5ad3b", "Vitro")
                    };
            }
        }

        public object SelectedVendor
        {
            get
            {
                return _selectedVendor;
            }
            set
            {
                _selectedVendor = value;
                OnPropertyChanged(() => SelectedVendor);

                // Only a tuple triggers navigation, so null or another type is just stored;
                // assigning the same tuple again opens the page again.
                if (value is Tuple<string, string> vendor)
                {
                    GoToGlassAnalytics(vendor.Item1);
                }
            }
        }

        /// <summary>
        /// Maps a vendor id to an analytics page, appending the session token for the first id and
        /// using a configured address for the second; any other id does nothing. UseShellExecute
        /// must be true on .NET for a URL to open in the default browser instead of being run as a
        /// program.
        /// </summary>
        private void GoToGlassAnalytics(string vendorId)
        {
            switch (vendorId)
            {
                case "5ca2139e76d189ed32b5ad3b":
                    var psi = new ProcessStartInfo
                    {
                        FileName = EndPoints.VITRO_GLASS_ANALYTICS + FPToken.Instance.GetToken,
                        UseShellExecute = true
                    };
                    Process.Start(psi);
                    break;
                case "5db01eb170f1a299c2216c15":
                    var psi2 = new ProcessStartInfo
                    {
                        FileName = AppInit.Instance.GuardianGlassAnalytics,
                        UseShellExecute = true
                    };
                    Process.Start(psi2);
                    break;
            }
        }

        public bool AskEnabled
        {
            get
            {
                return _askEnabled;
            }
            set
            {
                _askEnabled = value;
                OnPropertyChanged(() => AskEnabled);
            }
        }

        public bool WwwEnabled
        {
            get
            {
                return _wwwEnabled;
            }
            set
            {
                _wwwEnabled = value;
                OnPropertyChanged(() => WwwEnabled);
            }
        }

        public List<ProductUrl> ProductUrls
        {
            get
            {
                return _productUrls;
            }
            set
            {
                _productUrls = value;
                OnPropertyChanged(() => ProductUrls);
            }
        }

        public object SelectedProductUrl
        {
            get
            {
                return _selectedProductUrl;
            }
            set
            {
                _selectedProductUrl = value;
                OnPropertyChanged(() => SelectedProductUrl);

                // The link opens first, then OnProductUrlSelected is raised so the host can react.
                if (value is ProductUrl product_url)
                {
                    var psi = new ProcessStartInfo
                    {
                        FileName = product_url.url,
                        UseShellExecute = true
                    };
                    Process.Start(psi);
                    OnProductUrlSelected?.Invoke();
                }
            }
        }

        public Action OnProductUrlSelected { get; set; }
        public Action OnGlazingAnalyticsOpen { get; set; }
        public Action OnGlassDetailsOpen { get; set; }

        /// <summary>
        /// These command getters build a new DelegateCommand on every read.
        /// </summary>
        public ICommand ChangeGlassListTypeCommand
        {
            get
            {
                return new DelegateCommand(ChangeGlassListType);
            }
        }

        public ICommand ContactGlassExpertCommand
        {
            get
            {
                return new DelegateCommand(ContactProductExpert);
            }
        }

        public ICommand GlazingAnalyticsCommand
        {
            get
            {
                return new DelegateCommand(GlazingAnalytics);
            }
        }

        public ICommand GlazingDetailsCommand
        {
            get
            {
                return new DelegateCommand(GlazingDetails);
            }
        }

        /// <summary>
        /// Load and GetRegionalizedGlass run before the building is read and before GlassSelected
        /// is subscribed, so the handler is not attached during the initial load.
        /// </summary>
        public LincBaseVM(FPProjectModel project)
        {
            _project = project;
            Load();
            GetRegionalizedGlass(_project.Latitude, _project.Longitude);

            _building = StaticBuildingData.Building;
            GlassVM.OnSelectedItem += GlassSelected;
        }

        /// <summary>
        /// A null selection disables both actions but leaves ProductUrls as it was, since the list
        /// is replaced only for a non-null glass.
        /// </summary>
        private void GlassSelected(DorneVex.Model.GlassModel obj)
        {
            AskEnabled = obj != null;
            WwwEnabled = obj != null;
            if (obj != null)
            {
                ProductUrls = obj.product_url;
            }
        }

        /// <summary>
        /// Every range is widened to its full span (U-value 0 to 7, SHGC and VLT 0 to 1) before the
        /// list type advances, so Filter runs on the new list without bounds left over from the old
        /// one.
        /// </summary>
        private void ChangeGlassListType()
        {
            GlassVM.MinUvalue = 0;
            GlassVM.MaxUvalue = 7;
            GlassVM.UValueFrom = GlassVM.MinUvalue;
            GlassVM.UValueTo = GlassVM.MaxUvalue;

            GlassVM.MinSHGC = 0;
            GlassVM.MaxSHGC = 1;
            GlassVM.SHGCfrom = GlassVM.MinSHGC;
            GlassVM.SHGCto = GlassVM.MaxSHGC;

            GlassVM.MinVLT = 0;
            GlassVM.MaxVLT = 1;
            GlassVM.VLTfrom = GlassVM.MinVLT;
            GlassVM.VLTto = GlassVM.MaxVLT;

            GlassVM.GlassListType = GlassVM.GlassListType.EnumNext();
            GlassVM.Filter();
        }

        private void ContactProductExpert()
        {
            // Needs a selected glass, as its id is read without a check; for a host view H and id
            // abc the page opened is H/glass_enquiry?glass_id=abc.
            var url = new EndPoints().GetHostView() + "/glass_enquiry?glass_id=" + GlassVM.SelectedGlass._id;
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });

            FpSessionLoggingUtils.Instance.AddSessionOperation(DorneVex.Enums.SessionOperation.GlassProductExpert);
        }

        private void GlazingAnalytics()
        {
            // With vendorization on and the current vendor equal to the VendorNames member
            // compared here, an external calculator page opens and the method returns early;
            // otherwise the host's OnGlazingAnalyticsOpen runs. Both paths log one GlassAnalytics
            // operation.
            if (AppInit.Instance.Vendorization)
            {
                if (StaticInit.CurrentVendor == VendorNames.GUARDIAN.ToString())
                {
                    var psi = new ProcessStartInfo
                    {
                        FileName = "https://performancecalculator.guardian.com/app/configure",
                        UseShellExecute = true
                    };
                    Process.Start(psi);
                    FpSessionLoggingUtils.Instance.AddSessionOperation(DorneVex.Enums.SessionOperation.GlassAnalytics);
                    return;
                }
            }

            OnGlazingAnalyticsOpen?.Invoke();
            FpSessionLoggingUtils.Instance.AddSessionOperation(DorneVex.Enums.SessionOperation.GlassAnalytics);
        }

        private void GlazingDetails()
        {
            if (GlassVM.SelectedGlass == null)
            {
                return;
            }

            // Custom glass goes to the analytics page of its first vendor, so vendor must hold at
            // least one entry or First throws.
            if (GlassVM.SelectedGlass.custom_data)
            {
                var customVendor = GlassVM.SelectedGlass.vendor.First();
                GoToGlassAnalytics(customVendor._id);

                return;
            }

            // Assumption: If there are more options, the VendorSelection Window should should. Else it goes to the Glass site url
            if (GlassVM.SelectedGlass.product_url.Count > 1)
            {
                OnGlassDetailsOpen?.Invoke();
            }
            else if (GlassVM.SelectedGlass.product_url.Count == 1)
            {
                // Reached with exactly one link; with none there is nothing to open.
                var psi3 = new ProcessStartInfo
                {
                    FileName = GlassVM.SelectedGlass.product_url.First().url,
                    UseShellExecute = true
                };
                Process.Start(psi3);
            }
        }

        /// <summary>
        /// Empty hook for subclasses; this class never calls it.
        /// </summary>
        public virtual void ApplyFilters(bool defaultValues)
        {

        }
    }
}
