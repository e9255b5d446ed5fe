/*
 * Checks that the concept add-in's SelectionFilter admits only an element of the Mass category,
 * both through AllowElement and through Selection.PickObject as the splash screen calls it; a wall
 * and a model line are refused either way.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ElroRia_Concept.Utils;
using Xunit;

namespace Tests.Concept;

public class ConceptTests
{
    [Fact]
    public void OnlyAConceptualMassCanBePicked()
    {
        var document = new Document(new Autodesk.Revit.ApplicationServices.Application(), "Concept");
        var wall = document.Add(new Wall());
        var mass = document.Add(new FamilyInstance { Category = new Category(BuiltInCategory.OST_Mass) });
        var line = document.Add(new ModelCurve());
        var filter = new SelectionFilter();

        Assert.True(filter.AllowElement(mass));
        Assert.False(filter.AllowElement(wall));
        Assert.False(filter.AllowElement(line));

        // The splash screen picks the mass the way Revit lets the user pick it.
        var selection = new UIDocument(document).Selection;
        // PickObject picks from the ids set here: with the mass among them the mass is returned,
        // and a wall alone ends in OperationCanceledException, as a cancelled pick does.
        selection.SetElementIds(new List<ElementId> { wall.Id, line.Id, mass.Id });
        Assert.Same(mass, document.GetElement(selection.PickObject(ObjectType.Element, filter, "Please select a conceptual mass")));
        selection.SetElementIds(new List<ElementId> { wall.Id });
        Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => selection.PickObject(ObjectType.Element, filter, ""));
    }
}
