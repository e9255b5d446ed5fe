/*
 * Kinds of user edit operation; None is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum UserOperationTypeEnum
    {
        None,
        Addition,
        Deletion,
        Modification,
        Added = Addition,
        Deleted = Deletion,
        Modified = Modification
    }
}
