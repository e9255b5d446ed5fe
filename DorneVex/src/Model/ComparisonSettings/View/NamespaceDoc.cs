/*
 * Empty class whose only role is to declare this namespace.
 */
namespace DorneVex.Model.ComparisonSettings.View;

internal static class NamespaceDoc { }
