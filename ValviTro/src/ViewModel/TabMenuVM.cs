/*
 * Builds the navigation menu's page view models on demand and chains them into a guided setup
 * sequence. Activate creates each page view model the first time its type is requested and keeps
 * it for later visits. Every page gets the main view model's BuildingViewer and the shared
 * NavigatorEvents. Onboard walks the model checker, codes, performance manager and building
 * manager pages in turn, each moving on when that page raises its continue event, and ends on the
 * home page.
 */
using DorneVex;
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace ValviTro.ViewModel
{
    public class TabMenuVM : ElroRia.ViewModel.TabMenuVM
    {

        /// <summary>
        /// Each backing field stays null until Activate first builds that page, and the setter's
        /// change notification is what lets a bound view pick up the new instance.
        /// </summary>
        ElroRia.ViewModel.ModelCheckerVM _modelChecker;
        /// <summary>
        /// Model checker
        /// </summary>
        public ElroRia.ViewModel.ModelCheckerVM ModelChecker
        {
            get
            {
                return _modelChecker;
            }
            set
            {
                _modelChecker = value;
                OnPropertyChanged(() => ModelChecker);
            }
        }

        ElroRia.ViewModel.CodesVM _codes;
        /// <summary>
        /// Codes
        /// </summary>
        public ElroRia.ViewModel.CodesVM Codes
        {
            get
            {
                return _codes;
            }
            set
            {
                _codes = value;
                OnPropertyChanged(() => Codes);
            }
        }

        ElroRia.ViewModel.PerformanceManagerVM _performanceManager;
        /// <summary>
        /// Performance manager
        /// </summary>
        public ElroRia.ViewModel.PerformanceManagerVM PerformanceManager
        {
            get
            {
                return _performanceManager;
            }
            set
            {
                _performanceManager = value;
                OnPropertyChanged(() => PerformanceManager);
            }
        }


        BuildingManagerVM _buildingManager;
        /// <summary>
        /// BuildingManager
        /// </summary>
        public BuildingManagerVM BuildingManager
        {
            get
            {
                return _buildingManager;
            }
            set
            {
                _buildingManager = value;
                OnPropertyChanged(() => BuildingManager);
            }
        }

        private AddGlazingVM _addGlazing;
        public AddGlazingVM AddGlazing
        {
            get
            {
                return _addGlazing;
            }
            set
            {
                _addGlazing = value;
                OnPropertyChanged(() => AddGlazing);
            }
        }

        AddShadingVM _addShading;
        public AddShadingVM AddShading
        {
            get
            {
                return _addShading;
            }
            set
            {
                _addShading = value;
                OnPropertyChanged(() => AddShading);
            }
        }

        AddSurroundingsVM _addSurroundings;
        /// <summary>
        /// Add surroundings
        /// </summary>
        public AddSurroundingsVM AddSurroundings
        {
            get
            {
                return _addSurroundings;
            }
            set
            {
                _addSurroundings = value;
                OnPropertyChanged(() => AddSurroundings);
            }
        }

        ElroRia.ViewModel.ShadingAnimationVM _shadingAnimation;
        /// <summary>
        /// Shading animation
        /// </summary>
        public ElroRia.ViewModel.ShadingAnimationVM ShadingAnimation
        {
            get
            {
                return _shadingAnimation;
            }
            set
            {
                _shadingAnimation = value;
                OnPropertyChanged(() => ShadingAnimation);
            }
        }

        ElroRia.ViewModel.SnapshotsVM _snapshots;
        /// <summary>
        /// Snapshot
        /// </summary>
        public ElroRia.ViewModel.SnapshotsVM Snapshots
        {
            get
            {
                return _snapshots;
            }
            set
            {
                _snapshots = value;
                OnPropertyChanged(() => Snapshots);
            }
        }



        /// <summary>
        /// These record which continue handlers Onboard has already attached, so running onboarding
        /// again does not stack a second handler on the same instance and move on twice per event.
        /// </summary>
        private bool _modelCheckerHooked, _codesHooked, _performanceManagerHooked, _buildingManagerHooked;

        /// <summary>
        /// Nothing is built here; every page view model is created lazily in Activate.
        /// </summary>
        public TabMenuVM(MainVM mainVM) : base(mainVM) { }

        /// <summary>
        /// Calls the selected page view model 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override void Activate(Type type)
        {
            // Listeners hear about the navigation before any page view model for it is built.
            NavigatorEvents.StartNavigating?.Invoke(type);

            /// Home
            if (type == typeof(HomeVM) && Home == null)
                Home = new HomeVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Model Checker
            if (type == typeof(ElroRia.ViewModel.ModelCheckerVM) && ModelChecker == null)
                ModelChecker = new ElroRia.ViewModel.ModelCheckerVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Code
            if (type == typeof(ElroRia.ViewModel.CodesVM)&& Codes == null)
                Codes = new ElroRia.ViewModel.CodesVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Performance manager
            if (type == typeof(ElroRia.ViewModel.PerformanceManagerVM) && PerformanceManager == null)
                PerformanceManager = new PerformanceManagerVM(_mainVM.BuildingViewer, NavigatorEvents);


            /// Building manager
            if (type == typeof(BuildingManagerVM) && BuildingManager == null)
                BuildingManager = new BuildingManagerVM(_mainVM.BuildingViewer, NavigatorEvents);

            // SurfaceElementsDetails comes from the base class and is filled lazily in the same
            // way as the pages declared here.
            if (type == typeof(ElroRia.ViewModel.SurfaceElementDetailsVM) && SurfaceElementsDetails == null)
                SurfaceElementsDetails = new ElroRia.ViewModel.SurfaceElementDetailsVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Add Glazing
            if (type == typeof(AddGlazingVM) && AddGlazing == null)
                AddGlazing = new AddGlazingVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Add Shading
            if (type == typeof(AddShadingVM) && AddShading == null)
                AddShading = new AddShadingVM(_mainVM.BuildingViewer, NavigatorEvents);


            /// Add Surroundings
            if (type == typeof(AddSurroundingsVM) && AddSurroundings == null)
                AddSurroundings = new AddSurroundingsVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Shading Animation
            if (type == typeof(ElroRia.ViewModel.ShadingAnimationVM) && ShadingAnimation == null)
                ShadingAnimation = new ElroRia.ViewModel.ShadingAnimationVM(_mainVM.BuildingViewer, NavigatorEvents);

            /// Snapshots
            if (type == typeof(ElroRia.ViewModel.SnapshotsVM) && Snapshots == null)
                Snapshots = new ElroRia.ViewModel.SnapshotsVM(_mainVM.BuildingViewer, NavigatorEvents);

        }

        public override void Onboard()
        {
            // Onboarding stays true from here until the final step on the home page clears it.
            Onboarding = true;
            Activate<ElroRia.ViewModel.ModelCheckerVM>();
            // The check comes after Activate, so a repeated Onboard still navigates to the model
            // checker but leaves the one existing handler in place.
            if (_modelCheckerHooked) return;
            _modelCheckerHooked = true;
            // ModelChecker is used right after Activate, so that call must already have created
            // the model checker; the same holds for Codes, PerformanceManager and BuildingManager
            // at each later step.
            ModelChecker.OnContinueSetup += () =>
            {
                Activate<ElroRia.ViewModel.CodesVM>();
                if (_codesHooked) return;
                _codesHooked = true;
                // The chosen code passed with this event is not used; it only triggers the move to
                // the next page.
                Codes.OnContinueSetup += (code) =>
                {
                    Activate<ElroRia.ViewModel.PerformanceManagerVM>();
                    // Because each page view model is created once and then kept, one flag per
                    // step is enough to match the one instance its handler is attached to.
                    if (_performanceManagerHooked) return;
                    _performanceManagerHooked = true;
                    PerformanceManager.OnContinueSetup += () =>
                    {
                        Activate<BuildingManagerVM>();
                        if (_buildingManagerHooked) return;
                        _buildingManagerHooked = true;
                        BuildingManager.ContinueSetup += () =>
                        {
                            // The last step is queued on the main view's dispatcher, so the switch
                            // to the home page and clearing Onboarding run on that UI thread
                            // rather than inside the building manager's event.
                            StaticInit.MainView.Dispatcher.BeginInvoke(() =>
                            {
                                Activate<HomeVM>();
                                Onboarding = false;
                            });
                        };
                    };
                };
            };


        }

    }
}
