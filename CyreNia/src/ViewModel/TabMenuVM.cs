/*
 * Drives onboarding as a chain of tabs: model checker, codes, performance manager, building
 * manager, then home. Each tab is activated when the previous one raises its continue event. The
 * handlers are nested, so each is attached only after the step before has continued once, and the
 * hooked flags keep a repeated Onboard from attaching any handler twice. ShortOnboard goes
 * straight to the building manager unless the model checker reports missing analytical properties,
 * spaces or surfaces, in which case it falls back to the full chain.
 */
using DorneVex;
using ElroRia.Model;
using ElroRia.ViewModel;
using System;

namespace CyreNia.ViewModel
{
    public abstract class TabMenuVM : ElroRia.ViewModel.TabMenuVM
    {
        private ModelCheckerVM _modelChecker;
        private CodesVM _codes;
        private PerformanceManagerVM _performanceManager;
        private BuildingManagerVM _buildingManager;
        private ShadingAnimationVM _shadingAnimation;
        private SnapshotsVM _snapshots;
        /// <summary>
        /// Each flag turns true once its step's handler is attached; without the flags, a second
        /// Onboard would add another handler and one continue would activate the next tab twice.
        /// </summary>
        private bool _modelCheckerHooked, _codesHooked, _performanceManagerHooked, _buildingManagerHooked;

        public ModelCheckerVM ModelChecker
        {
            get => _modelChecker;
            set
            {
                _modelChecker = value;
                OnPropertyChanged(() => ModelChecker);
            }
        }

        public CodesVM Codes
        {
            get => _codes;
            set
            {
                _codes = value;
                OnPropertyChanged(() => Codes);
            }
        }

        public PerformanceManagerVM PerformanceManager
        {
            get => _performanceManager;
            set
            {
                _performanceManager = value;
                OnPropertyChanged(() => PerformanceManager);
            }
        }

        public BuildingManagerVM BuildingManager
        {
            get => _buildingManager;
            set
            {
                _buildingManager = value;
                OnPropertyChanged(() => BuildingManager);
            }
        }

        public ShadingAnimationVM ShadingAnimation
        {
            get => _shadingAnimation;
            set
            {
                _shadingAnimation = value;
                OnPropertyChanged(() => ShadingAnimation);
            }
        }

        public SnapshotsVM Snapshots
        {
            get => _snapshots;
            set
            {
                _snapshots = value;
                OnPropertyChanged(() => Snapshots);
            }
        }

        protected TabMenuVM(MainVM mainVM) : base(mainVM)
        {
        }

        public override void Onboard()
        {
            Onboarding = true;
            Activate<ModelCheckerVM>();
            // Activation still happens on every call; only the subscription is skipped when it is
            // already hooked.
            if (_modelCheckerHooked) return;
            _modelCheckerHooked = true;
            ModelChecker.OnContinueSetup += () =>
            {
                Activate<CodesVM>();
                if (_codesHooked) return;
                _codesHooked = true;
                // The code passed with the codes step's continue is not used here.
                Codes.OnContinueSetup += (FPCodeModel code) =>
                {
                    Activate<PerformanceManagerVM>();
                    if (_performanceManagerHooked) return;
                    _performanceManagerHooked = true;
                    PerformanceManager.OnContinueSetup += () =>
                    {
                        Activate<BuildingManagerVM>();
                        if (_buildingManagerHooked) return;
                        _buildingManagerHooked = true;
                        BuildingManager.ContinueSetup += () =>
                        {
                            // BeginInvoke queues the switch to home on the main view's dispatcher
                            // and returns without waiting for it.
                            StaticInit.MainView.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Activate<HomeVM>();
                                Onboarding = false;
                            }));
                        };
                    };
                };
            };
        }

        public void ShortOnboard()
        {
            Onboarding = true;
            Activate<ModelCheckerVM>();
            // Any missing analytical data sends the user through the whole chain, starting again
            // at the model checker.
            if (ModelChecker.HasNoAnalyticalProperties || ModelChecker.HasNoAnalyticalSpaces || ModelChecker.HasNoAnalyticalSurfaces)
            {
                Onboard();
                return;
            }

            Activate<BuildingManagerVM>();
            BuildingManager.ContinueSetup += () =>
            {
                StaticInit.MainView.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Activate<HomeVM>();
                    Onboarding = false;
                }));
            };
        }
    }
}
