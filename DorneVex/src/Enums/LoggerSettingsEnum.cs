namespace DorneVex.Enums;

/// <summary>
/// Log level chosen in the application settings: Debug logs at debug level, anything else at info.
/// </summary>
public enum LoggerSettingsEnum
{
    Verbose,
    Debug
}
