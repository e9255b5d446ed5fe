using Autodesk.Revit.DB;
using Common_Revit.Transactions;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common_Revit
{
    /// <summary>
    /// Reads and writes the analytical (energy) parameters of glazing family types. The writers queue
    /// a transaction on the given manager and report through the callback once it has run.
    /// </summary>
    public class RevitParameterUtils
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static RevitParameterUtils Instance { get; } = new RevitParameterUtils();

        public BuiltInParameter _analyticalConstructionParameter = BuiltInParameter.ANALYTIC_CONSTRUCTION_LOOKUP_TABLE;
        public BuiltInParameter _uValueParameter = BuiltInParameter.ANALYTICAL_HEAT_TRANSFER_COEFFICIENT;
        public BuiltInParameter _visualLightTransmittanceParameter = BuiltInParameter.ANALYTICAL_VISUAL_LIGHT_TRANSMITTANCE;
        public BuiltInParameter _shgcParameter = BuiltInParameter.ANALYTICAL_SOLAR_HEAT_GAIN_COEFFICIENT;

        #region read
        public double GetAnalyticData_HeatTransferCoefficient(Element element) => GetDouble(element, _uValueParameter);

        public double GetAnalyticData_SolarHeatGainCoefficient(Element element) => GetDouble(element, _shgcParameter);

        public double GetAnalyticData_ThermalResistance(Element element) => GetDouble(element, BuiltInParameter.ANALYTICAL_THERMAL_RESISTANCE);

        public double GetAnalyticData_VisualLightTransmittance(Element element) => GetDouble(element, _visualLightTransmittanceParameter);

        public string GetAnalyticData_AnalyticConstruction(Element element) => element.get_Parameter(_analyticalConstructionParameter)?.AsString();

        public double GetMullionRecWidthSideOne(Element element) => GetDouble(element, BuiltInParameter.RECT_MULLION_WIDTH1);

        public double GetMullionRecWidthSideTwo(Element element) => GetDouble(element, BuiltInParameter.RECT_MULLION_WIDTH2);

        private static double GetDouble(Element element, BuiltInParameter parameter) => element.get_Parameter(parameter)?.AsDouble() ?? 0;
        #endregion

        /// <summary>
        /// The name of the type that carries the glass, e.g. "Fixed 1200x1500 - Clear 6mm".
        /// </summary>
        public string GetNewFamilyTypeName(string currentTypeName, string glassName) => $"{currentTypeName} - {glassName}";

        /// <summary>
        /// Whether Revit has resolved the type's analytical construction to the glass, i.e. knows the
        /// construction from its constructions file.
        /// </summary>
        public bool IsAnalyticalPropertyUpdated(FamilyInstance familyInstance, string glassName) =>
            familyInstance.Symbol?.get_Parameter(_analyticalConstructionParameter)?.AsValueString() == glassName;

        #region write
        public void SetAnalyticalData_ConstructionName(FamilyInstance item, string name, RevitTransactionManager manager, Action<bool, FamilyInstance> callback) =>
            SetConstructionName(new List<Element> { item }, name, manager, canSet => callback?.Invoke(canSet, item));

        public void SetAnalyticalData_ConstructionName(List<FamilyInstance> items, string name, RevitTransactionManager manager, Action<bool, List<FamilyInstance>> callback) =>
            SetConstructionName(items.Cast<Element>().ToList(), name, manager, canSet => callback?.Invoke(canSet, items));

        public void SetAnalyticalData_ConstructionName(Element item, string name, RevitTransactionManager manager, Action<bool, Element> callback) =>
            SetConstructionName(new List<Element> { item }, name, manager, canSet => callback?.Invoke(canSet, item));

        public void SetAnalyticalData_ConstructionName(List<Element> items, string name, RevitTransactionManager manager, Action<bool, List<Element>> callback) =>
            SetConstructionName(items, name, manager, canSet => callback?.Invoke(canSet, items));

        /// <summary>
        /// Gives each instance a type named after the glass (duplicated from its own type unless one of
        /// that name exists) that carries the glass's analytical construction.
        /// </summary>
        public void SetAnalyticalData_DuplicateAndSetFamily(List<FamilyInstance> items, string glassName, RevitTransactionManager manager, Action<bool, List<FamilyInstance>> callback)
        {
            manager.AddToTransactionQueue(new RevitTransaction("Duplicate family type for selected element", app =>
            {
                var canSet = Run(() =>
                {
                    var documents = manager.Documents?.Select(i => i.Document).ToList() ?? new List<Document> { app.ActiveUIDocument.Document };
                    foreach (var group in items.GroupBy(i => i.Symbol.Id))
                    {
                        var symbol = group.First().Symbol;
                        var typeName = GetNewFamilyTypeName(symbol.Name, glassName);
                        var newType = RenvoLinFamilyLoadOptions.GetFamilyType(documents, typeName) ?? (FamilySymbol)symbol.Duplicate(typeName);
                        if (!SetConstruction(newType, glassName)) return false;
                        foreach (var instance in group) instance.Symbol = newType;
                    }
                    return true;
                });
                callback?.Invoke(canSet, items);
            }));
        }

        public void SetAnalyticalData_FamilyType(FamilyInstance instance, FamilySymbol familyType, RevitTransactionManager manager)
        {
            manager.AddToTransactionQueue(new RevitTransaction("Set the family type", app => instance.Symbol = familyType));
        }

        private void SetConstructionName(List<Element> items, string name, RevitTransactionManager manager, Action<bool> callback)
        {
            manager.AddToTransactionQueue(new RevitTransaction("Edit RenvoLin analytical parameter for family", app =>
            {
                var canSet = Run(() => items.Select(i => (i as FamilyInstance)?.Symbol ?? i).Distinct().ToList().All(i => SetConstruction(i, name)));
                callback(canSet);
            }));
        }

        private bool SetConstruction(Element type, string name) =>
            type?.get_Parameter(_analyticalConstructionParameter)?.Set(name) == true;

        private bool Run(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }
        #endregion
    }
}
