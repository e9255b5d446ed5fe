/*
 * Code-behind for the concept splash screen. It adds nothing to the shared base view except
 * loading its own XAML layout through InitializeComponent, which runs after the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Common_Revit;
using Autodesk.Revit.DB;
using Common_Revit.Transactions;
using Autodesk.Revit.UI;
using DorneVex;
using ElroRia;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using Common_Revit.Model;
using DorneVex.Base;

namespace ElroRia_Concept.View
{
    /// <summary>
    /// Interaction logic for SplashscreenView.xaml
    /// </summary>
    public partial class SplashscreenView : CyreNia.View.SplashscreenView
    {
        public SplashscreenView() : base()
        {
            this.InitializeComponent();
        }
    }
}
