/*
 * Loads the building energy codes that apply at the project's latitude and longitude on a
 * background thread as soon as the view model is constructed. The reply becomes a list of code
 * models with the default code appended, and that list is published through Codes. Setting Codes
 * picks the selection and raises CodesDownloaded. ApplyCode only writes the selection to the
 * building, while ContinueSetup also caches it so the next load preselects it. EditCodes opens the
 * platform page built from the endpoint kept from the last reply.
 */
using DorneVex;
using DorneVex.Communication;
using DorneVex.Enums;
using DorneVex.Model;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using static ElroRia.Utils.HttpCommunication;
using ElroRia.Utils.Objects.ApiObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static DorneVex.Utils.FPModelConstants;

namespace ElroRia.ViewModel
{
    public class CodesVM : ActivatorBaseVM
    {
        /// <summary>
        /// Set only when the service returns a non-null reply; until then EditCodes builds its URL
        /// from the site root alone.
        /// </summary>
        private string _codesPlatformEndpoint;
        private string _climateZone;
        private List<FPCodeModel> _codes;
        private FPCodeModel _selectedCode;
        private bool _isCodeSelected;

        public string ClimateZone
        {
            get => _climateZone;
            set
            {
                _climateZone = value;
                OnPropertyChanged(() => ClimateZone);
            }
        }

        public List<FPCodeModel> Codes
        {
            get => _codes;
            set
            {
                _codes = value;
                OnPropertyChanged(() => Codes);
                // Runs on whichever thread assigned Codes, which for the initial load is the
                // background thread.
                var cachedCode = PermamentCacheManager.Instance.GetCachedModel<FPCodeModel>();
                // Matches on name, year, type and usage only, so differing zone or performance
                // values still match. If a cached code exists but is not in the list,
                // FirstOrDefault yields null, leaving nothing selected rather than falling back to
                // the first item.
                SelectedCode = cachedCode != null ? value.FirstOrDefault(i =>
                    i.CodeName == cachedCode.CodeName &&
                    i.CodeYear == cachedCode.CodeYear &&
                    i.CodeType == cachedCode.CodeType &&
                    i.CodeUsage == cachedCode.CodeUsage) : value.FirstOrDefault();

                CodesDownloaded?.Invoke(value);
            }
        }

        public FPCodeModel SelectedCode
        {
            get => _selectedCode;
            set
            {
                _selectedCode = value;
                OnPropertyChanged(() => SelectedCode);
                // Logged on every assignment, including the automatic preselection made by the
                // Codes setter.
                FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.ApplySelectedCode);
                IsCodeSelected = value != null;
            }
        }

        public bool IsCodeSelected
        {
            get => _isCodeSelected;
            set
            {
                _isCodeSelected = value;
                OnPropertyChanged(() => IsCodeSelected);
            }
        }

        /// <summary>
        /// Each read of these properties creates a new DelegateCommand instance.
        /// </summary>
        public ICommand EditCodesCommand => new DelegateCommand(EditCodes);

        public ICommand RefreshCodesCommand => new DelegateCommand(() => GetCodes(true));

        public ICommand ContinueSetupCommand => new DelegateCommand(ContinueSetup);

        public ICommand ApplyCodeCommand => new DelegateCommand(ApplyCode);

        public Action<List<FPCodeModel>> CodesDownloaded { get; set; }

        public Action<FPCodeModel> OnContinueSetup { get; set; }

        public CodesVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
            : base(buildingElements, navigatorEvents)
        {
            // Started from the constructor, so the fetch may still be running, or may have failed,
            // when the screen is first shown.
            var codesThread = new System.Threading.Thread(() => GetCodes(false));
            codesThread.Start();
        }

        public CodesVM()
        {
            var codesThread = new System.Threading.Thread(() => GetCodes(false));
            codesThread.Start();
        }

        private void GetCodes(bool refreshing)
        {
            try
            {
                var codes = HttpCommunicationBase<GetRegionalCodes, CodeObject>.Instance.Send(
                        new KeyValuePair<string, object>("lat", Building.Project.Latitude),
                        new KeyValuePair<string, object>("lng", Building.Project.Longitude));

                Codes = CreateCodeModel(codes).ToList();
            }
            catch (Exception ex)
            {
                // On failure Codes is not reassigned, so the previous list and selection stay as
                // they were.
                Logger.Error(ex);
                return;
            }
            // The "updated" message appears only after a refresh whose request succeeded.
            if (refreshing)
            {
                MessageBox.Show(Resources.CodeListUpdated, Resources.Info, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Re-syncs the flag with the current selection each time the screen is activated.
            IsCodeSelected = SelectedCode != null;
        }

        private IEnumerable<FPCodeModel> CreateCodeModel(CodeObject codes)
        {
            FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.GetCodesFromServer);
            // A null reply yields an empty list, which the Codes setter turns into a null
            // selection.
            if (codes == null) return new List<FPCodeModel>();
            _codesPlatformEndpoint = codes.platform_endpoint;
            if (codes.codes == null) codes.codes = new List<CodeThermalModel>();
            // Mutates the reply's list, so every non-null reply ends with the default code. For
            // example, two server codes produce three models.
            codes.codes.Add(AppInit.Instance.DefaultCode);
            ClimateZone = codes.climate_zone;

            // Missing performance values become 0, and present ones are rounded to two decimals
            // (0.2849 becomes 0.28). Every model, including the default one, takes the reply's
            // climate zone.
            return codes.codes.Select(item => new FPCodeModel()
            {
                Zone = codes.climate_zone,
                CodeType = item.type,
                CodeName = item.name,
                CodeYear = item.year,
                CodeUsage = item.usage,
                RoofPerformance = item.roof == null ? 0 : Math.Round((double)item.roof, 2),
                FloorPerformance = item.floor == null ? 0 : Math.Round((double)item.floor, 2),
                WallPerformance = item.wall == null ? 0 : Math.Round((double)item.wall, 2),
                GlassPerformance = item.glass == null ? 0 : Math.Round((double)item.glass, 2),
                PercentageGlazing = item.percent_glazing
            });
        }

        private void EditCodes()
        {
            var siteRoot = StaticInit.CurrentVendor == VendorNames.Teldevex.ToString() ? EndPoints.PLATFORM_HOME : EndPoints.NEW_PLATFORM_HOME;
            var codesPlatformUrl = new Uri($"{siteRoot}{_codesPlatformEndpoint}");
            if (MessageBox.Show(Resources.CodesEditMessage, Resources.ManageCodesOnline, MessageBoxButton.OK, MessageBoxImage.Information) == MessageBoxResult.OK)
            {
                var ps = new ProcessStartInfo(codesPlatformUrl.AbsoluteUri)
                {
                    UseShellExecute = true
                };
                Process.Start(ps);
            }
        }

        public void ContinueSetup()
        {
            // Caching here is what lets the Codes setter preselect this code on the next load.
            Building.Code = SelectedCode;
            PermamentCacheManager.Instance.SetCacheModel(SelectedCode);
            OnContinueSetup?.Invoke(SelectedCode);
        }

        private void ApplyCode()
        {
            if (SelectedCode == null)
            {
                MessageBox.Show(Resources.ChooseCodeWarning, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Unlike ContinueSetup, this does not cache the choice, so it is not preselected next
            // time.
            Building.Code = SelectedCode;
        }
    }
}
