/*
 * Picks the main node or sub node header template for a SurfaceTreeHeaderObject, based on its
 * IsMainNode flag.
 */
using ElroRia.Utils.Objects;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.Utils.TemplateSelectors
{
    public class TreeViewHeaderTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MainNodeDataTemplate { get; set; }

        public DataTemplate SubNodesDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not SurfaceTreeHeaderObject header)
                return new DataTemplate();

            if (header.IsMainNode)
                return MainNodeDataTemplate;
            else
                return SubNodesDataTemplate;
        }
    }
}
