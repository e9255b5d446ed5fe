using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Common_Revit
{
    /// <summary>
    /// The Revit session of the running command, set once when the command starts.
    /// </summary>
    public static class StaticRevitData
    {
        public static UIApplication Application { get; set; }

        public static Document Document => Application?.ActiveUIDocument?.Document;
    }
}
