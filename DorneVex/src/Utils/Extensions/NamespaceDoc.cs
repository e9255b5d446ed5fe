/*
 * Holds an empty internal static class so that this namespace exists.
 */
namespace DorneVex.Utils.Extensions;

internal static class NamespaceDoc
{
}
