/*
 * Splash-screen view model whose Start asks before discarding cached data, then loads the building
 * data through the base class's GetData.
 */
using System.Windows;
using Autodesk.Revit.UI;
using DorneVex;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils.CacheUtils;
using Common_Revit.Transactions;
using ElroRia.ViewModel;
using CyreNia.Utils;
using SharpDX.Mathematics.Interop;
using ElroRia.Model.DX;
using ElroRia.Properties;
using GlassDatabase;
using DorneVex.Base;

namespace ElsaFen.ViewModel
{
    public class SplashscreenVM : CyreNia.ViewModel.SplashscreenVM
    {
        public SplashscreenVM(RevitTransactionManager transaction) : base(transaction)
        {

        }

        protected override void Start()
        {
            // When ContinueEnabled is set, answering No keeps the caches and skips GetData;
            // otherwise data is loaded with the caches as they are.
            if (ContinueEnabled)
            {
                if (MessageBox.Show(Resources.LooseCacheDataWarning, Resources.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    TemporaryCacheManager.Instance.DeleteCache();
                    PermamentCacheManager.Instance.DeleteCache();
                    BuildingCacheManager.Instance.DeleteCache();
                    // All three caches are deleted before the flag is set and GetData runs.
                    CreateNewEnergyModel = true;
                    GetData();
                }
            }
            else
            {
                GetData();
            }
        }
    }
}
