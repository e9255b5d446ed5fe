/*
 * Holds the single import choice, whether to duplicate the family, and on ApplyCommand passes its
 * current value to the Applied callback.
 */
using DorneVex.Utils.Command;
using ElroRia.Model;
using System;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public class GlassImportOptionsVM : FPViewModelBase
    {
        private bool _duplicateFamily;
        public bool DuplicateFamily
        {
            get => _duplicateFamily;
            set
            {
                _duplicateFamily = value;
                OnPropertyChanged(() => DuplicateFamily);
            }
        }

        public Action<bool> Applied { get; set; }

        /// <summary>
        /// Each read of the property creates a new command object.
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(() =>
        {
            Applied?.Invoke(DuplicateFamily);
        });
    }
}
