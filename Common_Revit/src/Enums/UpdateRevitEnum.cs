namespace Common_Revit.Enums
{
    public enum UpdateRevitEnum
    {
        CanNotUpdate,
        NotInFile,
        Success, //means element is updated

        // The same three outcomes as the callers name them.
        Updated = Success,
        Succeeded = Success,
        SuccessAndRemoveFromJsonFile = Success,
        NoChange = NotInFile,
        DidNothing = NotInFile,
        SuccessAndRequiredReload = NotInFile,
        Fail = CanNotUpdate
    }
}
