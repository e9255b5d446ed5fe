/*
 * Revit command that installs its own AppInit, opens a web page, records the launch if a session
 * log exists, and always reports success.
 */
using DorneVex;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorneVex.Utils.SessionLogging;
using System.Diagnostics;
using DorneVex.Enums;

namespace ObnoNix;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]

public class Main : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData,  ref string message, ElementSet elements)
    {
        // Set first, so later readers of AppInit.Instance get this command's cache folder.
        AppInit.Instance = new FPPltAppInit();

        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = @"https://platform.elroria.example/";
        // Shell execution is needed so the address opens in the default browser.
        startInfo.UseShellExecute = true;
        System.Diagnostics.Process.Start(startInfo);

        if(SessionLog.Instance != null)
        {
            SessionLog.Instance.AddOperation(SessionOperation.app_obnonix);
        }

        return Result.Succeeded;
    }
}
