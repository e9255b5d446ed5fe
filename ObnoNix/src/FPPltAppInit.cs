/*
 * Gives AppInit a separate cache folder named for this command.
 */
using DorneVex;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorneVex.Utils.SessionLogging;
using DorneVex.Enums;

namespace ObnoNix;

class FPPltAppInit : AppInit
{
    public override string CacheFolderName => "ElroRia";

    /// <summary>
    /// The folder sits one level below the inherited cache path.
    /// </summary>
    public override string CachePath => base.CachePath + "\\" + CacheFolderName;
}
