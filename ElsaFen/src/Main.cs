/*
 * Entry command class that inherits the shared base command and, when constructed, replaces the
 * static building with a new empty model.
 */
using Autodesk.Revit.Attributes;
using DorneVex.Utils.Attributes;
using CyreNia;
using ElroRia.Utils.BuildingAnalyze;

namespace ElsaFen;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
[Logger]
public class Main : CyreNia.Main
{
    public Main()
    {
        StaticBuildingData.Building = new ElroRia.Model.FPBuildingModel();
    }
}
