/*
 * Yields the descendants of a given type depth-first, each before its own children, without
 * yielding the start element. The results are produced lazily as the caller enumerates.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DorneVex.UserControls.Helpers;

/// <summary>
/// Finds the descendants of an element at every depth, in the visual or in the logical tree.
/// </summary>
public static class ChildrenTree
{
    public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
    {
        // Only visuals have visual children, so any other element yields nothing.
        if (parent is not (Visual or Visual3D)) yield break;

        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found) yield return found;

            // The search continues below a match, so nested matches are also returned.
            foreach (var descendant in FindVisualChildren<T>(child))
                yield return descendant;
        }
    }

    public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject parent) where T : DependencyObject
    {
        if (parent == null) yield break;

        // Logical children can be plain data such as strings; only dependency objects are
        // examined.
        foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
        {
            if (child is T found) yield return found;

            foreach (var descendant in FindLogicalChildren<T>(child))
                yield return descendant;
        }
    }
}
