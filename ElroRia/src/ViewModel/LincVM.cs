/*
 * Catalogue view model that adds a surface-fix flag and a command raising the OpenSurfaceFix
 * action assigned by the host, passing the project straight to the base constructor.
 */
using DorneVex.Utils.Command;
using ElroRia.Model;
using GlassDatabase.viewModel;
using System;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public class LincVM : LincBaseVM
    {
        private bool _isSurfaceFixActive;
        public bool IsSurfaceFixActive
        {
            get
            {
                return _isSurfaceFixActive;
            }
            set
            {
                _isSurfaceFixActive = value;
                OnPropertyChanged(() => IsSurfaceFixActive);
            }
        }

        public ICommand SurfaceFixCommand
        {
            get
            {
                return new DelegateCommand(SurfaceFix);
            }
        }

        public Action OpenSurfaceFix { get; set; }

        public LincVM(FPProjectModel project) : base(project)
        {

        }

        /// <summary>
        /// Does nothing if no handler is assigned.
        /// </summary>
        private void SurfaceFix()
        {
            OpenSurfaceFix?.Invoke();
        }
    }
}
