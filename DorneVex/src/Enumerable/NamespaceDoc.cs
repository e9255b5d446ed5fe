/*
 * Empty class whose only role is to declare this namespace.
 */
namespace DorneVex.Enumerable;

internal static class NamespaceDoc { }
