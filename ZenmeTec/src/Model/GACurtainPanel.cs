/*
 * Models a Revit curtain panel by its element id, host id, name, family symbol name and opening
 * dimensions, plus any sub-panels it contains. It implements INode by exposing the integer value
 * of the panel's element id as Id. The first constructor starts the panel with an empty sub-panel
 * list.
 */
using Autodesk.Revit.DB;
using ZenmeTec.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ZenmeTec.Model;

public class GACurtainPanel : INode
{
    public GACurtainPanel(ElementId panelId, ElementId hostId, string name, string familySymbolName, OpeningDimension openingDims)
    {
        Name = name;
        PanelId = panelId;
        HostId = hostId;
        SubPanels = new List<GASubPanel>(0);
        FamilySymbolName = familySymbolName;
        Opening = openingDims;
    }

    /// <summary>
    /// Stores the caller's list itself rather than a copy, so later changes the caller makes to
    /// that list show up in SubPanels.
    /// </summary>
    public GACurtainPanel(ElementId panelId, ElementId hostId, string name, string familySymbolName, OpeningDimension openingDims, List<GASubPanel> subPanels)
    {
        Name = name;
        PanelId = panelId;
        SubPanels = subPanels;
        HostId = hostId;
        FamilySymbolName = familySymbolName;
        Opening = openingDims;
    }

    public int Id => PanelId.IntegerValue;

    public ElementId PanelId { get; set; }

    public ElementId HostId { get; set; }
    public string Name { get; set; }
    public List<GASubPanel> SubPanels { get; private set; }
    public string FamilySymbolName { get; }
    public bool HasSubPanels => SubPanels.Count > 0;
    public OpeningDimension Opening { get; set; }
    /// <summary>
    /// Matches on the integer value of each sub-panel's element id and returns false when there are
    /// no sub-panels.
    /// </summary>
    public bool HasSubPanelId(int id)
    {
        var b = false;
        if (SubPanels.Any(sp => sp.SubPanelId.IntegerValue == id)) { b = true; }
        return b;
    }
}
