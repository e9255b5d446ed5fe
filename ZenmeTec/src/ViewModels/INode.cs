/*
 * Requires a read-only name and integer id from each node.
 */
using System.Data.Common;

namespace ZenmeTec.ViewModels
{
    public interface INode
    {
        string Name { get; }
        int Id { get; }
    }
}
