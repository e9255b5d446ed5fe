/*
 * Chooses the details template for the selected item from its CategoryId, compared against
 * BuiltInCategoryEnum values cast to int. Any item that is not an FPMeshElementModel, including
 * null, gets the building template. Analytical surfaces are then split further by their model
 * type.
 */
using ElroRia.Model;
using ElroRia.Utils.Enums;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.Utils.TemplateSelectors
{
    public class ItemDetailsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BuildingTemplate { get; set; }
        public DataTemplate WallsTemplate { get; set; }
        public DataTemplate RoofsTemplate { get; set; }
        public DataTemplate FloorsTemplate { get; set; }
        public DataTemplate GlassTemplate { get; set; }
        public DataTemplate AnalyticalSurfacesTemplate { get; set; }
        public DataTemplate FloorsSurfaceTemplate { get; set; }
        public DataTemplate RoofsSurfaceTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not FPMeshElementModel element)
                return BuildingTemplate;

            switch (element.CategoryId)
            {
                case (int)BuiltInCategoryEnum.OST_Walls:
                    return WallsTemplate;
                case (int)BuiltInCategoryEnum.OST_Roofs:
                    return RoofsTemplate;
                case (int)BuiltInCategoryEnum.OST_Floors:
                    return FloorsTemplate;
                case (int)BuiltInCategoryEnum.OST_Windows:
                // Windows and doors fall through to the same case, so they share GlassTemplate.
                case (int)BuiltInCategoryEnum.OST_Doors:
                    return GlassTemplate;

                case (int)BuiltInCategoryEnum.AnalyticalSurface:
                    // Floor and roof surface models both have the AnalyticalSurface category, so
                    // only this type test tells them apart. Every other analytical surface gets
                    // AnalyticalSurfacesTemplate.
                    if (element is FPFloorSurfaceModel)
                        return FloorsSurfaceTemplate;

                    if (element is FPRoofSurfaceModel)
                        return RoofsSurfaceTemplate;

                    return AnalyticalSurfacesTemplate;

                // A category id with no case above gets DefaultTemplate.
                default:
                    return DefaultTemplate;
            }
        }
    }
}
