namespace DorneVex.Base.DM55;

/// <summary>
/// Holds the namespace, which project files import.
/// </summary>
internal static class NamespaceDoc
{
}
