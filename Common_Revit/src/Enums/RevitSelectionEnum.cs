/*
 * Three selection modes numbered 0 to 2; each later name is an alias sharing one of those values.
 */
namespace Common_Revit.Enums
{
    public enum RevitSelectionEnum
    {
        Deselection,
        SurfaceSelection,
        FamilyInstanceSelection,

        // As the callers name them.
        NotSelected = Deselection,
        Element = SurfaceSelection,
        FamilyInstance = FamilyInstanceSelection
    }
}
