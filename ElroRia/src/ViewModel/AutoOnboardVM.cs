/*
 * Base for automatic onboarding. InitItems resolves the project's region from its coordinates.
 * Subclasses implement Onboard by chaining the protected SetDefault steps, each of which passes
 * its result on through a callback. Hosts follow progress through the CodesDownloading and
 * SuccessfullyOnboarded actions; OnboardingDoneCommand raises the latter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorneVex;
using DorneVex.Communication;
using DorneVex.Utils.Command;
using GlassDatabase.model;
using static GlassDatabase.tools.HttpCommunication;
using ElroRia.Model;
using ElroRia.Utils;


namespace ElroRia.ViewModel
{
    public abstract class AutoOnboardVM : FPViewModelBase
    {
        private string _projectRegion;
        public string ProjectRegion
        {
            get => _projectRegion;
            set
            {
                _projectRegion = value;
                OnPropertyChanged(() => ProjectRegion);
            }
        }

        private CalculationProgressVM _caluclationProgress;
        public CalculationProgressVM CalculationProgress
        {
            get => _caluclationProgress;
            set
            {
                _caluclationProgress = value;
                OnPropertyChanged(() => CalculationProgress);
            }
        }
        
        private BuildingManagerVM _buildingManagerVM;
        public BuildingManagerVM BuildingManagerVM
        {
            get => _buildingManagerVM;
            set
            {
                _buildingManagerVM = value;
                OnPropertyChanged(() => BuildingManagerVM);
            }
        }

        private bool _continueSetupAvailable;

        public bool ContinueSetupAvailable
        {
            get => _continueSetupAvailable;
            set
            {
                _continueSetupAvailable = value;
                OnPropertyChanged(() => ContinueSetupAvailable);
            }
        }
        

        private FPCodeModel _selectedCode;

        public FPCodeModel SelectedCode
        {
            get => _selectedCode;
            set
            {
                _selectedCode = value;
                OnPropertyChanged(() => SelectedCode);
            }
        }

        private FPPerformanceManagerModel _performanceManager;

        public FPPerformanceManagerModel PerformanceManager
        {
            get => _performanceManager;
            set
            {
                _performanceManager = value;
                OnPropertyChanged(() => PerformanceManager);
            }
        }

        public abstract void Onboard();

        public ICommand OnboardingDoneCommand => new DelegateCommand(OnboardingDone);

        public System.Action CodesDownloading { get; set; }
        public System.Action SuccessfullyOnboarded { get; set; }

        public virtual void InitItems()
        {
            CalculationProgress = new CalculationProgressVM();

            // Sends the project's latitude and longitude as lat and lng to the region service and
            // keeps the first region returned, or null when the list is empty.
            ProjectRegion = HttpCommunicationBase<GetRegion, GetRegionModel>.Instance.Send(
                    new KeyValuePair<string, object>("lat", Building.Project.Latitude),
                    new KeyValuePair<string, object>("lng", Building.Project.Longitude))
                .regions.FirstOrDefault();
        }

        /// <summary>
        /// Raises CodesDownloading, then waits for the CodesVM to report downloaded codes. The
        /// first code whose name contains default in any letter case, such as Regional Default,
        /// becomes SelectedCode, and setup continues with that code passed to the callback through
        /// OnContinueSetup. If no name matches, SelectedCode becomes null and the callback is not
        /// run from here.
        /// </summary>
        protected virtual void SetDefaultCode(System.Action<FPCodeModel> callback)
        {
            CodesDownloading?.Invoke();

            CodesVM codesVM = new CodesVM
            {
                OnContinueSetup = c => { callback?.Invoke(c); }
            };
            codesVM.CodesDownloaded = codes =>
            {
                SelectedCode = codes.FirstOrDefault(i => i.CodeName.ToLower().Contains("default"));

                if (SelectedCode != null)
                    codesVM.ContinueSetup();
            };
        }

        /// <summary>
        /// ApplyCode must run before PerformanceManager is read so that the stored manager reflects
        /// the applied code; ContinueSetup runs last, with OnContinueSetup wired to the callback.
        /// </summary>
        protected virtual void SetDefaultPerformanceManager(System.Action callback)
        {
            PerformanceManagerVM performanceManagerVM = new PerformanceManagerVM()
            {
                OnContinueSetup = () => { callback?.Invoke(); }
            };

            performanceManagerVM.ApplyCode();
            PerformanceManager = performanceManagerVM.PerformanceManager;
            performanceManagerVM.ContinueSetup();
        }

        protected virtual void SetDefaultBuildingManager(System.Action callback)
        {
            BuildingManagerVM buildingManagerVM = new BuildingManagerVM();
            buildingManagerVM.AnalyzeBuilding();
            BuildingManagerVM = buildingManagerVM;
            callback?.Invoke();
        }

        /// <summary>
        /// Runs through OnboardingDoneCommand; since the method is virtual, subclasses can add work
        /// around the notification.
        /// </summary>
        protected virtual void OnboardingDone()
        {
            SuccessfullyOnboarded?.Invoke();
        }
    }
}
