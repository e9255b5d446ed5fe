namespace DorneVex.View.Windows;

/// <summary>
/// Holds the namespace, which project files import.
/// </summary>
internal static class NamespaceDoc
{
}
