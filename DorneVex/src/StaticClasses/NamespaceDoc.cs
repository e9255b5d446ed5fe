/*
 * Empty class whose only role is to declare this namespace.
 */
namespace DorneVex.StaticClasses;

internal static class NamespaceDoc { }
