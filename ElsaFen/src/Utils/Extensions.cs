/*
 * Copies a Revit type's identity and its analytical parameters onto an FPBuildingElementModel's
 * Properties, and collects the family symbols of a category from a document. The analytical
 * parameters are construction name, U-value, visible light transmittance and solar heat gain
 * coefficient. Both SetAnalyticalProperties overloads look up the same four parameters through
 * RevitParameterUtils and fill the same fields. They differ only in where the family and type
 * names come from.
 */
using Autodesk.Revit.DB;
using ElroRia.Model;
using ElroRia.Utils;

namespace ElsaFen.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// For a general Element, both FamilyName and TypeName receive the element's Name.
        /// </summary>
        public static void SetAnalyticalProperties(this FPBuildingElementModel element, Element familyType)
        {
            var analyticalPropsName = familyType.get_Parameter(Common_Revit.RevitParameterUtils.Instance._analyticalConstructionParameter);
            var uValueParam = familyType.get_Parameter(Common_Revit.RevitParameterUtils.Instance._uValueParameter);
            var vltParam = familyType.get_Parameter(Common_Revit.RevitParameterUtils.Instance._visualLightTransmittanceParameter);
            var shgcParam = familyType.get_Parameter(Common_Revit.RevitParameterUtils.Instance._shgcParameter);

            // With no Properties object nothing is written; the parameter lookups above have
            // already run, but their results are dropped.
            if (element.Properties == null) return;
            element.Properties.FamilyName = familyType.Name;
            element.Properties.TypeId = familyType.Id.IntegerValue;
            element.Properties.TypeName = familyType.Name;
            element.Properties.AnalyticalPropertiesName = analyticalPropsName != null ? analyticalPropsName.AsString() : Common_Revit.StringUtils.Instance.NOT_AVAILABLE;
            // A missing U-value parameter gives -1, while missing transmittance or SHGC parameters
            // give 0; AsDouble returns the parameter in Revit's internal units.
            element.Properties.UValue = uValueParam?.AsDouble() ?? -1;
            element.Properties.VisualLightTransmittance = vltParam?.AsDouble() ?? 0;
            element.Properties.SolarHeatGainCoeff = shgcParam?.AsDouble() ?? 0;
        }

        public static void SetAnalyticalProperties(this FPBuildingElementModel element, FamilySymbol familySymbol)
        {
            var analyticalPropsName = familySymbol.get_Parameter(Common_Revit.RevitParameterUtils.Instance._analyticalConstructionParameter);
            var uValueParam = familySymbol.get_Parameter(Common_Revit.RevitParameterUtils.Instance._uValueParameter);
            var vltParam = familySymbol.get_Parameter(Common_Revit.RevitParameterUtils.Instance._visualLightTransmittanceParameter);
            var shgcParam = familySymbol.get_Parameter(Common_Revit.RevitParameterUtils.Instance._shgcParameter);

            if (element.Properties == null) return;
            // A FamilySymbol carries its family's name separately, so FamilyName and TypeName can
            // differ here.
            element.Properties.FamilyName = familySymbol.FamilyName;
            element.Properties.TypeId = familySymbol.Id.IntegerValue;
            element.Properties.TypeName = familySymbol.Name;
            element.Properties.AnalyticalPropertiesName = analyticalPropsName != null ? analyticalPropsName.AsString() : Common_Revit.StringUtils.Instance.NOT_AVAILABLE;
            element.Properties.UValue = uValueParam?.AsDouble() ?? -1;
            element.Properties.VisualLightTransmittance = vltParam?.AsDouble() ?? 0;
            element.Properties.SolarHeatGainCoeff = shgcParam?.AsDouble() ?? 0;
        }

        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, BuiltInCategory category)
        {
            // OfClass keeps only FamilySymbol elements, so the Cast cannot fail; Cast is deferred,
            // so the collector is walked only when the result is enumerated.
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(category).Cast<FamilySymbol>();
        }
    }
}
