/*
 * Code-behind for the building-code list view; the constructor only loads the XAML-defined
 * content, and no selection or other logic lives here.
 */
using DorneVex.UserControls;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.View.UserControls
{

    /// <summary>
    /// Interaction logic for CodesUC.xaml
    /// </summary>
    public partial class CodesUC : UserControl
    {
        #region Constructor

        public CodesUC()
        {
            InitializeComponent();
        }

        #endregion
    }
}
