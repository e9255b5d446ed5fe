/*
 * Sources that model data can come from; the first member is 0 and the default.
 */
namespace ElroRia.Utils.Enums
{
    public enum DataSourceEnum
    {
        Revit,
        ElroRia,
        Forma,
        RevitFile = Revit,
        IFC,
        GoogleSketchUp,
        Energy
    }
}
