/*
 * Declares the DorneVex.Client.HttpCommunication namespace through an empty internal class.
 */
namespace DorneVex.Client.HttpCommunication;

internal static class NamespaceDoc
{
}
