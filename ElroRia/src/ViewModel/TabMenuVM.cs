/*
 * Holds the shared state behind a tab menu: the home view-model, whether any surface is selected,
 * the selected surface details and whether onboarding is running. The constructor subscribes to
 * the static building-data selection event, which sets the availability flag, and OnDisposed
 * removes that handler. Each setter raises a property change, and two of them also call an
 * optional callback.
 */
using DorneVex;
using DorneVex.Base;
using ElroRia.Model;
using ElroRia.Utils;
using System;

namespace ElroRia.ViewModel
{
	public abstract class TabMenuVM : ViewModelBase
	{
		private HomeVM _home;
		private bool _surfaceDetailesAvailable;
		private SurfaceElementDetailsVM _surfaceElementsDetails;
		private bool _onboarding;

		public abstract void Activate(Type type);
		public abstract void Onboard();

		public MenuNavigatorEvents NavigatorEvents { get; }

		public HomeVM Home
		{
			get => _home;
			set
			{
				_home = value;
				OnPropertyChanged(() => Home);
			}
		}
		public bool SurfaceDetailsAvailable
		{
			get => _surfaceDetailesAvailable;
			set
			{
				_surfaceDetailesAvailable = value;
				OnPropertyChanged(() => SurfaceDetailsAvailable);
				// Fires on every set, even when the value is unchanged.
				SurfaceDetailsAvailabilityChanged?.Invoke(value);
			}
		}
		public SurfaceElementDetailsVM SurfaceElementsDetails
		{
			get => _surfaceElementsDetails;
			set
			{
				_surfaceElementsDetails = value;
				OnPropertyChanged(() => SurfaceElementsDetails);
			}
		}
		public bool Onboarding
		{
			get => _onboarding;
			set
			{
				_onboarding = value;
				OnPropertyChanged(() => Onboarding);
				// OnboardingFinished runs each time false is assigned, even if it was already
				// false.
				if (!value)
				{
					OnboardingFinished?.Invoke();
				}
			}
		}
		public Action OnboardingFinished { get; set; }
		public Action MenuItemsLoaded { get; set; }
		public Action<bool> SurfaceDetailsAvailabilityChanged { get; set; }

		protected readonly MainVM _mainVM;

		public TabMenuVM(MainVM mainVM)
		{
			_mainVM = mainVM;
			NavigatorEvents = new MenuNavigatorEvents();
			// The static event keeps this instance reachable until OnDisposed removes the handler.
			ElroRia.Utils.BuildingAnalyze.StaticBuildingData.SelectionChanged += OnSelectionsChanged;
		}
		public void Activate<T>()
		{
			Activate(typeof(T));
		}
		private void OnSelectionsChanged(System.Collections.Generic.List<FPMeshElementModel> obj)
		{
			// A null or empty selection gives false.
			SurfaceDetailsAvailable = obj != null
				&& obj.Count > 0;
		}
		public override void OnDisposed()
		{
			base.OnDisposed();
			ElroRia.Utils.BuildingAnalyze.StaticBuildingData.SelectionChanged -= OnSelectionsChanged;
		}
	}
}
