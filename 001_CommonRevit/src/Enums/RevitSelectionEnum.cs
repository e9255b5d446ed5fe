namespace Common_Revit.Enums
{
    public enum RevitSelectionEnum
    {
        Deselection,
        SurfaceSelection,
        FamilyInstanceSelection
    }
}
