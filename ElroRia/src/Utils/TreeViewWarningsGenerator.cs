/*
 * Turns a list of element check results into a two-level display tree, one root node per warning
 * category and one child per checked element. Each node's header shows the highest warning level
 * beneath it and a matching summary text. Categories and elements with no warnings get no-warning
 * headers. While building, the singleton collects every warning it sees and keeps a running count
 * of those above the informational level. That count is only valid after a call to GetWarnings,
 * since each call starts from empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DorneVex.Objects;
using ElroRia.Model;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;

namespace ElroRia.Utils;

public class TreeViewWarningsGenerator
{
    /// <summary>
    /// Created on first access of Instance and shared after that, so WarningsCount reflects the
    /// most recent GetWarnings call from any caller.
    /// </summary>
    private static TreeViewWarningsGenerator? _instance;
    public int WarningsCount { get; private set; }
    private List<WarningItemObject> Warnings { get; set; } = null!;

    public static TreeViewWarningsGenerator Instance => _instance ??= new TreeViewWarningsGenerator();

    /// <summary>
    /// Clears the collected warnings and the count first, so repeated calls never carry results
    /// over from earlier input.
    /// </summary>
    public List<SurfaceTreeObject> GetWarnings(List<FPElementTestModel> testObjects)
    {
        Warnings = [];
        WarningsCount = 0;
        List<SurfaceTreeObject> treeItems = [];

        // Elements are grouped by their category value, and the root heading is taken from the
        // first element of each group.
        foreach (var group in testObjects.GroupBy(i => i.WarningCategory))
        {
            var warningItemObjects = group.SelectMany(i => i.Warnings ?? Enumerable.Empty<WarningItemObject>()).ToArray();
            // An empty category falls back to literal 0, which the switch below treats as
            // NoWarning and so gives an empty summary text.
            var maxWarning = warningItemObjects.Any() ? warningItemObjects.Max(i => i.WarningLevel) : 0;
            SurfaceTreeItemsObject surfaceRootItemObject = new()
            {
                Header = new VisualElementTreeHeaderObject
                {
                    IsElementVisible = true,
                    IsMainNode = true,
                    HeaderText = GetCategoryName(group.First()),
                    WarningLevel = maxWarning,
                    WarningText =
                        maxWarning switch
                        {
                            WarningLevelEnum.NoWarning => string.Empty,
                            WarningLevelEnum.GreenWarning => Properties.Resources.ChildrenItemsWithInformation,
                            _ => Properties.Resources
                                .ChildrenItemsWithWarnings
                        }
                },
                Items = GenerateItems(group.ToList())
            };
            treeItems.Add(surfaceRootItemObject);
        }

        return treeItems;
    }

    /// <summary>
    /// Elements with at least one warning become expandable nodes whose children are their
    /// warnings. Elements with a null or empty list become plain header leaves at NoWarning level.
    /// </summary>
    private IEnumerable<object> GenerateItems(List<FPElementTestModel> list)
    {
        List<object> items = new();
        foreach (var warningObject in list)
        {
            if (warningObject.Warnings is not null && warningObject.Warnings.Any())
            {
                var maxWarning = warningObject.Warnings.Max(i => i.WarningLevel);
                items.Add(new SurfaceTreeObject
                {
                    Header = new VisualElementTreeHeaderObject()
                    {
                        IsElementVisible = true,
                        HeaderText = warningObject.HeaderText,
                        WarningLevel = maxWarning,
                        WarningText =
                            maxWarning switch
                            {
                                WarningLevelEnum.NoWarning => string.Empty,
                                WarningLevelEnum.GreenWarning => Properties.Resources.ChildrenItemsWithInformation,
                                _ => Properties.Resources
                                    .ChildrenItemsWithWarnings
                            }
                    },
                    Items = warningObject.Warnings
                });
                Warnings.AddRange(warningObject.Warnings);
                // Recounted over all warnings gathered so far, so after the loop it holds the
                // total above GreenWarning across every category handled in this GetWarnings call.
                WarningsCount = Warnings.Count(i => i.WarningLevel > WarningLevelEnum.GreenWarning);
            }
            else
            {
                items.Add(new VisualElementTreeHeaderObject
                {
                    IsElementVisible = true,
                    HeaderText = warningObject.HeaderText,
                    WarningLevel = WarningLevelEnum.NoWarning,
                });
            }
        }

        return items;
    }

    private string GetCategoryName(FPElementTestModel warningObject)
    {
        var result = string.Empty;
        // Splits before each capital letter except the first character, so "WallInsulation" gives
        // "Wall" and "Insulation".
        var words = Regex.Split(warningObject.WarningCategory.ToString()!, @"(?<!^)(?=[A-Z])");
        foreach (var word in words)
        {
            // Joins the pieces with single spaces and adds no trailing space after the last word,
            // turning the example into "Wall Insulation".
            result += result.Length > 0 ? " " + word : word;
        }

        return result;
    }
}
