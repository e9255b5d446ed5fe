/*
 * Holds the "fix all" step: FixAll enables the Done button, and disposing clears the shared 3D
 * view-model's mesh selection so it is not left behind after this view closes.
 */
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using HelixToolkit.Wpf.SharpDX;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace ElroRia.ViewModel
{
   public class BuildingQuickFixVM : FPViewModelBase
   {
      #region Fields (2)

      /// <summary>
      /// Shared with other view-models and supplied by the caller; only its selection is touched
      /// here.
      /// </summary>
      protected readonly BuildingViewer3DVM _buildingElements;

      private bool _doneEnabled;

      #endregion Fields
      #region Properties (2)

      public bool DoneEnabled
      {
         get { return _doneEnabled; }
         set
         {
            _doneEnabled = value;
            OnPropertyChanged(() => DoneEnabled);
         }
      }

      public ICommand FixAllCommand
      {
         get
         {
            return new DelegateCommand(FixAll);
         }
      }

      #endregion Properties

      #region Constructors (1)

      public BuildingQuickFixVM(BuildingViewer3DVM buildingElements)
      {
         _buildingElements = buildingElements;
      }

      #endregion Constructors

      #region Methods (2)

      // Protected Methods (1) 

      protected virtual void FixAll()
      {
         // Derived classes can override this to do the actual fixing; this base version only
         // enables Done.
         DoneEnabled = true;
      }
      // Public Methods (1) 

      public override void OnDisposed()
      {
         // Both checks avoid a null dereference when no viewer was supplied or nothing is
         // selected.
         if (_buildingElements != null && _buildingElements.SelectedBuildingMeshElements != null)
         {
            _buildingElements.SelectedBuildingMeshElements = null;
         }
         base.OnDisposed();
      }

      #endregion Methods
   }
}
