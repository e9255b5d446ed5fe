/*
 * Entry class for the add-in, run with manual transactions and manual regeneration. Its
 * constructor replaces the shared static building with a new empty model. SetInit then installs
 * the AppInit singleton, labels the version as alpha, sets the current vendor name and creates the
 * license helper.
 */
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using CyreNia;
using Autodesk.Revit.Attributes;
using DorneVex.Utils;
using DorneVex.Utils.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using DorneVex;

namespace ElroRia_Concept
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Logger()]
    public class Main : CyreNia.Main
    {
        public Main() : base()
        {
            ElroRia.Utils.BuildingAnalyze.StaticBuildingData.Building = new ElroRia.Model.FPBuildingModel();
        }


        protected override void SetInit()
        {
            AppInit.Instance = new AppInit();

            NavigationService.Instance.VersionType = " alpha";

            StaticInit.CurrentVendor = FPModelConstants.VendorNames.Fenestra.ToString();

            LicenseUtils = new LicenseUtils();
        }

    }
}
