/*
 * Base for the view models: each instance is tied to the shared building in StaticBuildingData and
 * subscribes to its calculation-started, calculated and selection events when it is constructed.
 * It unsubscribes in OnDisposed. Every handler is virtual and by default forwards to a matching
 * Action property; an override that skips calling base stops that forwarding.
 */
using DorneVex.Base;
using ElroRia.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using ElroRia.Utils.BuildingAnalyze;

namespace ElroRia.ViewModel
{
    public class FPViewModelBase : ViewModelBase
    {
        public Action OnBuildingStartCalculating { get; set; }

        public Action<bool> OnBuildingCalculated { get; set; }

        public Action<List<FPMeshElementModel>> OnSelectionChanged { get; set; }

        /// <summary>
        /// Building data.
        /// </summary>
        public FPBuildingModel Building => StaticBuildingData.Building;

        public FPViewModelBase()
        {
            // From here until OnDisposed, the static events keep a reference to this instance.
            SubscribeEvents();
        }

        protected virtual void SubscribeEvents()
        {
            StaticBuildingData.OnBuildingCalculationStarted += BuildingCalculationStart;
            StaticBuildingData.OnBuildingCalculated += BuildingCalculated;
            StaticBuildingData.SelectionChanged += BuildingSelectionChanged;
        }

        protected virtual void UnsubscribeEvents()
        {
            StaticBuildingData.OnBuildingCalculationStarted -= BuildingCalculationStart;
            StaticBuildingData.OnBuildingCalculated -= BuildingCalculated;
            StaticBuildingData.SelectionChanged -= BuildingSelectionChanged;
        }

        protected virtual void BuildingCalculationStart()
        {
            OnBuildingStartCalculating?.Invoke();
        }

        protected virtual void BuildingCalculated(bool model)
        {
            OnBuildingCalculated?.Invoke(model);
        }

        protected virtual void BuildingSelectionChanged(List<FPMeshElementModel> selectedItems)
        {
            OnSelectionChanged?.Invoke(selectedItems);
        }

        public override void OnDisposed()
        {
            base.OnDisposed();

            UnsubscribeEvents();
        }
    }
}
