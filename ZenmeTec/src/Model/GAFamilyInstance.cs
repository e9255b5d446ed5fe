/*
 * Wraps a Revit family instance as an INode, reading its name and integer id from the instance on
 * each access.
 */
using Autodesk.Revit.DB;
using ZenmeTec.ViewModels;

namespace ZenmeTec.Model;
internal class GAFamilyInstance : INode
{
    public FamilyInstance Instance { get; set; }
    public string Name => Instance.Name;
    public int Id => Instance.Id.IntegerValue;
}
