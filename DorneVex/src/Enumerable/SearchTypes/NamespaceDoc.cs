/*
 * Empty class whose only role is to declare this namespace.
 */
namespace DorneVex.Enumerable.SearchTypes;

internal static class NamespaceDoc { }
