/*
 * Chooses the tree item template from the item's runtime type, testing types in a fixed order. The
 * order is: surface tree entries, building elements (split by IsEnvelope), the wall, floor and
 * roof surface kinds, and analytical spaces. Anything left over falls back to the building
 * elements template.
 */
using DorneVex.Objects;
using ElroRia.Model;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.Utils.TemplateSelectors
{
    public class TreeViewItemsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SurfaceTreeTemplate { get; set; }

        public DataTemplate BuildingElementsTemplate { get; set; }

        public DataTemplate BuildingEnvelopeTemplate { get; set; }

        public DataTemplate WallSurfacesTemplate { get; set; }

        public DataTemplate FloorSurfacesTemplate { get; set; }

        public DataTemplate RoofSurfacesTemplate { get; set; }

        public DataTemplate AnalyticalSpacesTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // SurfaceTreeObject is tested first, so subclasses such as SurfaceTreeItemsObject get
            // this template even though they also carry a category.
            if (item is SurfaceTreeObject)
                return SurfaceTreeTemplate;

            if (item is FPBuildingElementModel element)
                return element.IsEnvelope() ? BuildingEnvelopeTemplate : BuildingElementsTemplate;

            if (item is FPAnalyticalSurfaceModel)
            {
                // An analytical surface that is not a wall, floor or roof model leaves this block
                // with no template. Unless it is also an FPAnalyticalSpaceModel, it then gets
                // BuildingElementsTemplate.
                if (item is FPWallSurfaceModel)
                    return WallSurfacesTemplate;
                else if (item is FPFloorSurfaceModel)
                    return FloorSurfacesTemplate;
                else if (item is FPRoofSurfaceModel)
                    return RoofSurfacesTemplate;
            }

            if (item is FPAnalyticalSpaceModel)
                return AnalyticalSpacesTemplate;

            return BuildingElementsTemplate;
        }
    }
}
