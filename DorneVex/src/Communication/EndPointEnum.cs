namespace DorneVex.Enums;

/// <summary>
/// The service environment whose hosts EndPoints uses; kept in the application settings cache.
/// </summary>
public enum EndPointEnum
{
    Production,
    Staging,
    Development
}
