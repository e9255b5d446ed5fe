/*
 * Holds the two glass database panels, Linc and SurfaceFix, both built on the shared project. Each
 * panel's data is loaded only once. IsSurfaceFixEnabled follows the selection and is true only
 * when some checked wall carries a glazing element. DeactivateSurfaceFix is fired when that
 * becomes false while the surface fix panel is the current one.
 */
using DorneVex.Base;
using ElroRia.Model;
using GlassDatabase.viewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElroRia.ViewModel
{
    public class GlassDatabaseVM : FPViewModelBase
    {
        /// <summary>
        /// One-time load guards: once set, later activations of the panel skip loading.
        /// </summary>
        protected bool _lincLoaded;
        protected bool _surfaceFixLoaded;

        private global::GlassDatabase.viewModel.LincVM _linc;
        public global::GlassDatabase.viewModel.LincVM Linc
        {
            get => _linc;
            set
            {
                _linc = value;
                OnPropertyChanged(() => Linc);
            }
        }

        private global::GlassDatabase.viewModel.LincVM _surfaceFix;
        public global::GlassDatabase.viewModel.LincVM SurfaceFix
        {
            get => _surfaceFix;
            set
            {
                _surfaceFix = value;
                OnPropertyChanged(() => SurfaceFix);
            }
        }

        private bool _isSurfaceFixEnabled;
        public bool IsSurfaceFixEnabled
        {
            get => _isSurfaceFixEnabled;
            set
            {
                _isSurfaceFixEnabled = value;
                OnPropertyChanged(() => IsSurfaceFixEnabled);

                // Enabling never fires the callback; only a change to disabled while the surface
                // fix panel is current does.
                if (!value && IsSurfaceFixActive)
                {
                    DeactivateSurfaceFix?.Invoke();
                }
            }
        }

        protected bool IsSurfaceFixActive { get; set; }
        public Action DeactivateSurfaceFix { get; set; }

        public GlassDatabaseVM()
        {
            InitGlassDatabase();
        }

        protected virtual void InitGlassDatabase()
        {
            Linc = new LincVM(Building.Project);
            SurfaceFix = new SurfaceFixVM(Building.Project);

            // Linc is loaded right away and marked, so activating it later does not reload it;
            // SurfaceFix waits for its first activation.
            _lincLoaded = true;
            Linc.GetData();

            IsSurfaceFixEnabled = AreSurfacesWithGlazingSelected();
        }

        /// <summary>
        /// Base is not called, so OnSelectionChanged is never raised for this view model.
        /// </summary>
        protected override void BuildingSelectionChanged(List<FPMeshElementModel> selectedItems)
        {
            IsSurfaceFixEnabled = AreSurfacesWithGlazingSelected();
        }

        /// <summary>
        /// Receives the panel just shown and records in IsSurfaceFixActive which of the two is
        /// current; any other view model leaves the flags unchanged.
        /// </summary>
        public virtual void ViewModelActivated(ViewModelBase selectedVM)
        {
            if (selectedVM is LincVM linc)
            {
                if (!_lincLoaded)
                {
                    _lincLoaded = true;
                    linc.GetData();
                }

                IsSurfaceFixActive = false;
            }

            if (selectedVM is SurfaceFixVM surfaceFix)
            {
                if (!_surfaceFixLoaded)
                {
                    _surfaceFixLoaded = true;
                    surfaceFix.InitValues();
                }

                IsSurfaceFixActive = true;
            }
        }

        public bool AreSurfacesWithGlazingSelected()
        {
            // Walls whose SurfaceElements is null are skipped rather than inspected.
            return Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                .Where(i => i.IsChecked == true && i.SurfaceElements != null)
                .SelectMany(i => i.SurfaceElements).Any(i=>i is FPGlazingElementModel);
        }
    }
}
