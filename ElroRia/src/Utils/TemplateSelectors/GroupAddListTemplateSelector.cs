/*
 * Chooses list templates for custom group entries and surface entries. An entry whose Id or
 * SurfaceId is -1 gets LastItemTemplate, and any other entry gets ItemTeplate, so a list can end
 * with a distinct item.
 */
using ElroRia.Utils.Objects;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.Utils.TemplateSelectors
{
    public class GroupAddListTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTeplate { get; set; }

        public DataTemplate LastItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only these two types are checked. Any other item, including null, gets ItemTeplate.
            if (item is CustomGroupItemObject customGroup)
            {
                if (customGroup.Id != -1) return ItemTeplate;
                else return LastItemTemplate;
            }
            else if (item is SurfaceItemGroupObject surface)
            {
                if (surface.SurfaceId != -1) return ItemTeplate;
                else return LastItemTemplate;
            }
            else return ItemTeplate;
        }
    }
}
