/*
 * Holds the text typed for a new element name. When the rename command runs, it records a
 * name-change session operation and signals the NameChanged handler, which must apply
 * ElementNewName itself.
 */
using DorneVex.Utils.Command;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public class RenameElementVM : FPViewModelBase
    {
        private string _elementNewName;
        public string ElementNewName { get => _elementNewName; set
        {
            _elementNewName = value;
            OnPropertyChanged(() => ElementNewName);
        }}

        public Action NameChanged { get; set; }

        /// <summary>
        /// A new DelegateCommand is built on every read of this property.
        /// </summary>
        public ICommand RenameCommand { get => new DelegateCommand(() =>
        {
            FpSessionLoggingUtils.Instance.AddSessionOperation(DorneVex.Enums.SessionOperation.CHANGE_A_NAME);
            NameChanged?.Invoke();
        });}
        /// <summary>
        /// constructor
        /// </summary>
        public RenameElementVM()
        {
        }
    }
}
