using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DorneVex.UserControls.Helpers;

/// <summary>
/// Finds the nearest ancestor of a type, the element itself excluded; null when there is none.
/// </summary>
public static class ParentTree
{
    /// <summary>Walks the visual tree, and the logical tree where an element has no visual parent.</summary>
    public static T FindParent<T>(DependencyObject child) where T : DependencyObject
    {
        var parent = GetParent(child);
        while (parent != null && parent is not T)
            parent = GetParent(parent);

        return parent as T;
    }

    public static T FindLogicalParent<T>(this DependencyObject child) where T : DependencyObject
    {
        var parent = child == null ? null : LogicalTreeHelper.GetParent(child);
        while (parent != null && parent is not T)
            parent = LogicalTreeHelper.GetParent(parent);

        return parent as T;
    }

    private static DependencyObject GetParent(DependencyObject element)
    {
        var parent = element is Visual or Visual3D ? VisualTreeHelper.GetParent(element) : null;
        return parent ?? LogicalTreeHelper.GetParent(element);
    }
}
