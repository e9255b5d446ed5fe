/*
 * Describes a curtain panel's sub-panel by its element id, the ids of its parent panel and curtain
 * wall, and its names. The constructor does not set Orientation, so callers assign it afterwards.
 */
using Autodesk.Revit.DB;

namespace ZenmeTec.Model;

public class GASubPanel
{
    public GASubPanel(ElementId id, ElementId panelId, ElementId curtainWallId, string name, string familySymbolName)
    {
        SubPanelId = id;
        Name = name;
        PanelId = panelId;
        CurtainWallId = curtainWallId;
        FamilySymbolName = familySymbolName;
    }

    public ElementId SubPanelId { get; set; }
    public string Name { get; set; }
    public Orientation Orientation { get; set; }
    public ElementId PanelId { get; set; }
    public ElementId CurtainWallId { get; set; }
    public string FamilySymbolName { get; }
}
