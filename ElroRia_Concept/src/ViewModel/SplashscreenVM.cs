/*
 * Splash screen view model that starts a session on a chosen conceptual mass. Start offers to
 * clear the saved caches and clears them when the user confirms. It then asks the user to pick a
 * mass through the mass-only filter, stores the mass's id in StaticInit and calls GetData. Any
 * failure along the way is shown in a message box and logged.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DorneVex;
using DorneVex.Base;
using DorneVex.Model;
using Common_Revit;
using Common_Revit.Model;
using Autodesk.Revit.DB;
using Common_Revit.Transactions;
using ElroRia.Model;
using ElroRia.Utils.CacheUtils;
using ElroRia_Concept.Utils;
using CyreNia;
using CyreNia.ViewModel;
using NLog;
using System;
using System.Windows;

namespace ElroRia_Concept.ViewModel
{
    public class SplashscreenVM : CyreNia.ViewModel.SplashscreenVM
    {
        /// <summary>
        /// Set while the mass pick is pending and cleared after it succeeds. If picking fails, it
        /// stays true, because the catch block does not reset it.
        /// </summary>
        private bool _massElementSelection;

        public bool MassElementSelection
        {
            get { return _massElementSelection; }
            set
            {
                _massElementSelection = value;
                OnPropertyChanged(() => MassElementSelection);
            }
        }


        public SplashscreenVM(RevitTransactionManager transaction) : base(transaction)
        {
        }


        protected override void Start()
        {
            try
            {
                //A confirmation dialog is shown if there is a saved model, cache files will be deleted if the answer is Yes
                if (ContinueEnabled)
                {
                    // Only Yes clears the temporary, permanent and building caches. With either
                    // answer, the flow goes on to the mass pick.
                    if (MessageBox.Show(ElroRia.Properties.Resources.LooseCacheDataWarning, ElroRia.Properties.Resources.Question, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        TemporaryCacheManager.Instance.DeleteCache();
                        PermamentCacheManager.Instance.DeleteCache();
                        BuildingCacheManager.Instance.DeleteCache();
                    }
                }

                // The user has to select a mass element
                var massElem = ChooseMass();
                
                StaticInit.SelectedMassID = massElem.Id.IntegerValue;

                MassElementSelection = false;


                GetData();


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Logger.Error(ex);
            }
        }

        private Element ChooseMass()
        {
            MassElementSelection = true;
            var element = new SelectionFilter();
            // PickObject blocks until the user picks. Cancelling in Revit throws an
            // OperationCanceledException, which reaches the catch in Start.
            var reference = StaticRevitData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element,
                element, "Please select a conceptual mass");
            
            
            
            return StaticRevitData.Application.ActiveUIDocument.Document.GetElement(reference);
        }

    }
    
}
