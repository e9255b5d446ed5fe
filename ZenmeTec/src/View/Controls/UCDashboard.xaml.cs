/*
 * Code-behind for a dashboard panel whose markup places three dials in one row below a header
 * text; the constructor only loads that markup.
 */
using DorneVex.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace ZenmeTec.View.Controls
{
    /// <summary>
    /// Interaction logic for UCDashboard.xaml
    /// </summary>
    public partial class UCDashboard : UserControl
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="UCDashboard"/> class.
        /// </summary>
        public UCDashboard()
        {
            InitializeComponent();

        }
        #endregion
    }
}
