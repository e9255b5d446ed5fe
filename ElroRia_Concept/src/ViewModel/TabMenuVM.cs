/*
 * Tab menu for the concept add-in that creates page view models on demand. Activate first
 * announces navigation through NavigatorEvents. It then builds the view model for the requested
 * type only if that slot is still empty, so each page is created once and reused on later visits.
 * Every page receives the main view model's building viewer and the same NavigatorEvents. The
 * surface, glazing, shading and surroundings pages are declared in this class and raise property
 * change notifications when set, so bindings see the new instance.
 */
using ElroRia.Utils;
using ElroRia.ViewModel;
using ValviTro.ViewModel;
using CyreNia.ViewModel;
using System;

namespace ElroRia_Concept.ViewModel
{
    public class TabMenuVM : CyreNia.ViewModel.TabMenuVM
    {
        /// <summary>
        /// Stays null until Activate, or any other caller, assigns a surface element details page.
        /// </summary>
        SurfaceElementDetailsVM _surfaceElementsDetails;
        public SurfaceElementDetailsVM SurfaceElementsDetails
        {
            get { return _surfaceElementsDetails; }
            set { _surfaceElementsDetails = value; OnPropertyChanged(() => SurfaceElementsDetails); }
        }
        AddGlazingVM _addGlazing;
        public AddGlazingVM AddGlazing
        {
            get { return _addGlazing; }
            set { _addGlazing = value; OnPropertyChanged(() => AddGlazing); }
        }
        AddShadingVM _addShading;
        public AddShadingVM AddShading
        {
            get { return _addShading; }
            set { _addShading = value; OnPropertyChanged(() => AddShading); }
        }
        AddSurroundingsVM _addSurroundings;
        public AddSurroundingsVM AddSurroundings
        {
            get { return _addSurroundings; }
            set { _addSurroundings = value; OnPropertyChanged(() => AddSurroundings); }
        }


        public TabMenuVM(MainVM mainVM) : base(mainVM)
        {
        }

        /// <summary>
        /// Only one branch runs per call. A type whose slot is already filled fails its own check
        /// and matches none of the later ones. A type not listed here creates nothing, though
        /// StartNavigating still fires for it.
        /// </summary>
        public override void Activate(Type type)
        {
            // Fires before the null checks, so listeners are notified on every visit, not just the
            // one that creates the page.
            NavigatorEvents.StartNavigating?.Invoke(type);


            if (type == typeof(CyreNia.ViewModel.HomeVM) &&
                Home == null)
            {
                Home = new CyreNia.ViewModel.HomeVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(ElroRia.ViewModel.ModelCheckerVM) &&
                ModelChecker == null)
            {
                ModelChecker = new ElroRia.ViewModel.ModelCheckerVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(ElroRia.ViewModel.CodesVM) &&
                Codes == null)
            {
                Codes = new ElroRia.ViewModel.CodesVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(CyreNia.ViewModel.PerformanceManagerVM) &&
                PerformanceManager == null)
            {
                PerformanceManager = new CyreNia.ViewModel.PerformanceManagerVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(CyreNia.ViewModel.BuildingManagerVM) &&
                BuildingManager == null)
            {
                BuildingManager = new CyreNia.ViewModel.BuildingManagerVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(SurfaceElementDetailsVM) &&
                SurfaceElementsDetails == null)
            {
                // The pages declared in this class are created the same way as the inherited ones.
                // Assigning through the property raises the change notification for the view.
                SurfaceElementsDetails = new SurfaceElementDetailsVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(AddGlazingVM) &&
                AddGlazing == null)
            {
                AddGlazing = new AddGlazingVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(AddShadingVM) &&
                AddShading == null)
            {
                AddShading = new AddShadingVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(AddSurroundingsVM) &&
                AddSurroundings == null)
            {
                AddSurroundings = new AddSurroundingsVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(ElroRia.ViewModel.ShadingAnimationVM) &&
                ShadingAnimation == null)
            {
                ShadingAnimation = new ElroRia.ViewModel.ShadingAnimationVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
            else if (type == typeof(ElroRia.ViewModel.SnapshotsVM) &&
                Snapshots == null)
            {
                Snapshots = new ElroRia.ViewModel.SnapshotsVM(_mainVM.BuildingViewer, NavigatorEvents);
            }
        }


    }
}
