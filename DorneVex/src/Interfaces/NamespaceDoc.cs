/*
 * Empty class whose only role is to declare this namespace.
 */
namespace DorneVex.Interfaces;

internal static class NamespaceDoc { }
