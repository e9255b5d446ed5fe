/*
 * Shows SurfaceTreeHeaderObject items, including subclasses such as VisualElementTreeHeaderObject,
 * with SuccessTemplate. Every other item, including null, gets WarningTemplate.
 */
using ElroRia.Utils.Objects;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.Utils.TemplateSelectors
{
    public class WarningsTreeItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WarningTemplate { get; set; }

        public DataTemplate SuccessTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is SurfaceTreeHeaderObject)
                return SuccessTemplate;
            else
                return WarningTemplate;
        }
    }
}
