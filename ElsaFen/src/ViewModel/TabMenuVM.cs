/*
 * Tab menu of this add-in: it extends the shared tab menu with view models for adding windows and
 * curtain walls and creates every page view model on demand. Activate first announces the
 * navigation through NavigatorEvents. It then builds the view model of the requested type once,
 * handing it the main view model's BuildingViewer and the same NavigatorEvents. Later activations
 * of that type reuse the existing view model.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using DorneVex.Utils.Command;
using Common_Revit.Transactions;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.View;
using ElroRia.ViewModel;
using CyreNia.Utils;
using CyreNia.View;
using CyreNia.ViewModel;
using System;
using System.Windows;

namespace ElsaFen.ViewModel
{
    public class TabMenuVM : CyreNia.ViewModel.TabMenuVM
    {
        /// <summary>
        /// Created by Activate on first request and kept afterwards; the setter raises
        /// PropertyChanged so bound views pick up the new page.
        /// </summary>
        private AddWindowsVM _addWindows;
        public AddWindowsVM AddWindows
        {
            get { return _addWindows; }
            set
            {
                _addWindows = value;
                OnPropertyChanged(() => AddWindows);
            }
        }

        private AddCurtainWallsVM _addCurtainWalls;
        public AddCurtainWallsVM AddCurtainWalls
        {
            get { return _addCurtainWalls; }
            set
            {
                _addCurtainWalls = value;
                OnPropertyChanged(() => AddCurtainWalls);
            }
        }

        public TabMenuVM(MainVM mainVM) : base(mainVM)
        {

        }

        public override void Activate(Type type)
        {
            // StartNavigating listeners hear of every request, including types already created and
            // types not handled below.
            NavigatorEvents.StartNavigating?.Invoke(type);

            // Each branch fires only when its type matches and its property is still null, so a
            // view model is built at most once; an unknown or already built type creates nothing.
            // Example: a second Activate(typeof(AddWindowsVM)) matches no branch and keeps the
            // existing AddWindows.
            if (type == typeof(CyreNia.ViewModel.HomeVM) && Home == null) Home = new CyreNia.ViewModel.HomeVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if (type == typeof(ElroRia.ViewModel.ModelCheckerVM) && ModelChecker == null) ModelChecker = new ElroRia.ViewModel.ModelCheckerVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if (type == typeof(ElroRia.ViewModel.CodesVM) && Codes == null) Codes = new ElroRia.ViewModel.CodesVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if (type == typeof(CyreNia.ViewModel.PerformanceManagerVM) && PerformanceManager == null) PerformanceManager = new CyreNia.ViewModel.PerformanceManagerVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if (type == typeof(CyreNia.ViewModel.BuildingManagerVM) && BuildingManager == null) BuildingManager = new CyreNia.ViewModel.BuildingManagerVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if (type == typeof(ElroRia.ViewModel.SurfaceElementDetailsVM) && SurfaceElementsDetails == null) SurfaceElementsDetails = new ElroRia.ViewModel.SurfaceElementDetailsVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if(type == typeof(AddWindowsVM) && AddWindows == null) AddWindows = new AddWindowsVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if(type == typeof(AddCurtainWallsVM) && AddCurtainWalls == null) AddCurtainWalls = new AddCurtainWallsVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if(type == typeof(ElroRia.ViewModel.ShadingAnimationVM) && ShadingAnimation == null) ShadingAnimation = new ElroRia.ViewModel.ShadingAnimationVM(_mainVM.BuildingViewer, NavigatorEvents);
            else if(type == typeof(ElroRia.ViewModel.SnapshotsVM) && Snapshots == null) Snapshots = new ElroRia.ViewModel.SnapshotsVM(_mainVM.BuildingViewer, NavigatorEvents);
        }
    }
}
