/*
 * Warning severities numbered 0 to 3, so numeric comparison ranks NoWarning lowest and RedWarning
 * highest.
 */
namespace ElroRia.Utils.Enums
{
    public enum WarningLevelEnum
    {
        NoWarning,
        GreenWarning,
        YellowWarning,
        RedWarning,
        Ignore = NoWarning,
        Warning = YellowWarning,
        Error = RedWarning
    }
}
