/*
 * Tracks whether one screen's view-model is the one currently shown, and while it is, keeps it
 * subscribed to building selection and calculation events. The navigator's Navigated event drives
 * OnNavigated, which pairs OnActivated and OnDeactivated with the IsActive flag so that handlers
 * are added and removed once each. Closing the main window also deactivates a screen that is
 * active. Onboarding starts true when the main menu has no home screen yet. Reaching a home screen
 * type sets it false, which raises OnboardingFinished.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.View;
using ElroRia.ViewModel;
using System;
using System.Windows;

namespace ElroRia.ViewModel
{
    public abstract class ActivatorBaseVM : FPViewModelBase
    {
        private bool _onboarding;
        public bool Onboarding
        {
            get => _onboarding;
            set
            {
                // Every assignment of false runs OnOnboardingFinished, even when the value was
                // already false; OnNavigated checks the flag first so the event fires once.
                _onboarding = value;
                OnPropertyChanged(() => Onboarding);

                if (!value)
                {
                    OnOnboardingFinished();
                }
            }
        }

        public BuildingViewer3DVM BuildingViewer { get; }

        protected bool IsActive { get; private set; }

        public Action Activated { get; set; }
        public Action Deactivated { get; set; }
        public Action OnboardingFinished { get; set; }

        protected ActivatorBaseVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
        {
            BuildingViewer = buildingElements;
            MainVM mainVM = StaticInit.MainView.DataContext as MainVM;
            // If the menu already has a home screen, or the main window has no MainVM, this sets
            // false and runs OnOnboardingFinished during construction, before any caller can
            // attach an OnboardingFinished handler.
            Onboarding = mainVM != null && mainVM.Menu != null && mainVM.Menu.Home == null;

            if (navigatorEvents != null)
            {
                navigatorEvents.Navigated += OnNavigated;
            }
            StaticInit.MainView.Closing += MainView_Closing;
        }

        /// <summary>
        /// Hooks neither navigation nor window closing, so an instance built this way is never
        /// activated through OnNavigated.
        /// </summary>
        public ActivatorBaseVM()
        {
            Onboarding = true;
        }

        protected override void SubscribeEvents()
        {
            StaticBuildingData.SelectionChanged += BuildingSelectionChanged;
        }

        protected override void UnsubscribeEvents()
        {
            StaticBuildingData.SelectionChanged -= BuildingSelectionChanged;
        }

        #region Event Handler

        private void MainView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsActive)
            {
                OnDeactivated();
            }
        }

        private void OnNavigated(Type vmType)
        {
            // OnActivated runs before IsActive turns true, and IsActive turns false before
            // OnDeactivated; each branch requires the opposite state, so navigating to the same
            // type again does not subscribe twice.
            if (vmType.IsAssignableFrom(GetType()) && !IsActive)
            {
                OnActivated();
                IsActive = true;
            }
            else if (!vmType.IsAssignableFrom(GetType()) && IsActive)
            {
                IsActive = false;
                OnDeactivated();
            }

            // Only HomeVM or a type deriving directly from it ends onboarding; for a deeper
            // subclass, BaseType is not HomeVM.
            if (vmType == typeof(HomeVM) || vmType.BaseType == typeof(HomeVM))
            {
                if (Onboarding)
                {
                    Onboarding = false;
                }
            }
        }

        protected virtual void OnOnboardingFinished()
        {
            OnboardingFinished?.Invoke();
        }

        #endregion

        #region Event Subscribe

        protected virtual void OnActivated()
        {
            Activated?.Invoke();
            SubscribeEvents();
            StaticBuildingData.OnBuildingCalculationStarted += BuildingCalculationStart;
            StaticBuildingData.OnBuildingCalculated += BuildingCalculated;
        }

        protected virtual void OnDeactivated()
        {
            Deactivated?.Invoke();
            UnsubscribeEvents();
            StaticBuildingData.OnBuildingCalculationStarted -= BuildingCalculationStart;
            StaticBuildingData.OnBuildingCalculated -= BuildingCalculated;
            base.OnDisposed();
        }

        #endregion
    }
}
