namespace DorneVex.UI.Enums;

/// <summary>
/// Holds the namespace, which project files import.
/// </summary>
internal static class NamespaceDoc
{
}
