/*
 * Resets warnings on the building's mesh elements and levels, then finds check classes in this
 * assembly and in the add-in's assemblies by reflection, runs them in category order and gathers
 * their results. Warning ids come from a counter that each AutomaticTest run restarts, so ids are
 * unique only within one run. GenerateWarningsText reduces a warning set to its highest level.
 */
using DorneVex.Extensions;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ElroRia.Utils.BuildingTests
{
  public class Utils
  {
    const string BUILDING_TESTS_NAMESPACE = "ElroRia.Utils.BuildingTests";
    private int _warningIdCounter;

    private static Utils _instance;
    /// <summary>
    /// Created on first access and then shared, so all callers share one warning id counter.
    /// </summary>
    public static Utils Instance => _instance ?? (_instance = new Utils());

    public string GenerateWarningsText(IEnumerable<WarningItemObjectBase> warnings)
    {
      // Copies a non-array sequence once so it is not enumerated twice.
      var warningsArray = warnings as WarningItemObjectBase[] ?? warnings.ToArray();
      if (!warningsArray.Any())
        return string.Empty;

      string warningsText = string.Empty;
      // With levels 1, 2, 2, only the two level-2 warnings are kept, and only the first per
      // header.
      var maxWarnings = warningsArray
        .Max(i => i.WarningLevel);

      foreach (var warning in warningsArray
        .Where(i => i.WarningLevel == maxWarnings)
        .DistinctByItem(i => i.WarningHeader))
      {
        warningsText += $"{warning}{System.Environment.NewLine}";
      }
      return warningsText;
    }

    public List<FPElementTestModel> AutomaticTest()
    {
      List<FPElementTestModel> testModels = new List<FPElementTestModel>();
      Assembly asm = Assembly.GetAssembly(this.GetType());
      _warningIdCounter = 1;

      // Must run before the checks, so that they append to empty lists instead of to warnings from
      // an earlier run.
      InitWarningsFromElements();

      // The add-in's own checks (e.g. the energy model test of the Revit command base) run in the
      // same sequence as the shared ones.
      var assemblies = new[] { asm, DorneVex.Utils.NavigationService.Instance.GlobalAssembly, DorneVex.Utils.NavigationService.Instance.LocalAssembly };
      foreach (var type in assemblies.Where(i => i != null).Distinct().SelectMany(i => i.GetTypes())
          .Where(i => (i.Namespace == BUILDING_TESTS_NAMESPACE || i.Namespace?.EndsWith(".Utils.BuildingTests") == true) && i.GetCustomAttributes(false).OfType<WarningCategoryAttribute>().Any())
          .OrderBy(i => i.GetCustomAttributes(false).OfType<WarningCategoryAttribute>().First().Index))
      {
        if (Activator.CreateInstance(type) is TestBase test)
        {
          test.Test();
          if (test.Tests != null && test.Tests.Any())
            testModels.AddRange(test.Tests);
        }
      }


      return testModels;
    }

    private void InitWarningsFromElements()
    {
      foreach (var mesh in GetMeshElements())
      {
        mesh.Warnings = new List<WarningItemObjectBase>();
      }

      StaticBuildingData.Building.Levels.ForEach(i => i.Warnings = new List<WarningItemObjectBase>());
    }

    private IEnumerable<FPMeshElementModel> GetMeshElements()
    {
      // Union removes duplicates, so an element found in several collections is reset only once.
      return StaticBuildingData.Building.BuildingElements.GetAllElements().OfType<FPMeshElementModel>()
        .Union(StaticBuildingData.Building.AnalyticalSurfaces)
        .Union(StaticBuildingData.Building.AnalyticalSpaces)
        .Union(StaticBuildingData.Building.AnalyticalOpenings);
    }

    public int GenerateWarningId(Enums.WarningSubCategoryEnum subCategory, int typeId = -1)
    {
      // These subcategories return typeId unchanged, which is -1 by default, and leave the counter
      // as it is.
      if (
        subCategory == Enums.WarningSubCategoryEnum.General
        || subCategory == Enums.WarningSubCategoryEnum.WallsThermalProperties
        || subCategory == Enums.WarningSubCategoryEnum.RoofsThermalProperties
        || subCategory == Enums.WarningSubCategoryEnum.FloorsThermalProperties)
        return typeId;

      // Joins the digits of the subcategory number and the counter, so subcategory 3 with counter
      // 12 gives 312.
      string value = $"{(int)subCategory}{_warningIdCounter}";
      _warningIdCounter++;

      // If the joined digits overflow int, the counter value after the increment is returned
      // instead.
      if (!int.TryParse(value, out int result))
        return _warningIdCounter;

      return result;
    }
  }
}
