namespace Common_Revit.Enums
{
    public enum UpdateRevitEnum
    {
        CanNotUpdate,
        NotInFile,
        Success //means element is updated
    }
}
