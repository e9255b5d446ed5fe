/*
 * Builds the detail rows for wall surfaces shown in the facade view. On activation the rows come
 * from every checked wall surface in the building. On each selection change they are rebuilt from
 * the current pick, and a picked space adds all of its walls. Both paths go through
 * ToSurfaceDetails and replace SelectedItems.
 */
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia.ViewModel
{
    public class SurfaceElementDetailsVM : ActivatorBaseVM
    {
        private List<FPSurfaceDetailsModel> _selectedItems;
        public List<FPSurfaceDetailsModel> SelectedItems
        {
            get => _selectedItems;
            set
            {
                _selectedItems = value;
                // Assigning raises change notification so the view rebinds, so replace the list
                // rather than adding to it in place.
                OnPropertyChanged(() => SelectedItems);
            }
        }
        public SurfaceElementDetailsVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
        {
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Only surfaces whose IsChecked compares equal to true are listed.
            SelectedItems = ToSurfaceDetails(StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Where(i => i.IsChecked == true).ToList());
        }

        protected override void BuildingSelectionChanged(List<FPMeshElementModel> selectedItems)
        {
            base.BuildingSelectionChanged(selectedItems);

            // Cleared first so an empty pick leaves no rows from the previous selection.
            SelectedItems = new List<FPSurfaceDetailsModel>();
            if (selectedItems.Count == 0)
            {
                return;
            }

            List<FPWallSurfaceModel> wallSurfaces = new List<FPWallSurfaceModel>();

            foreach (FPMeshElementModel item in selectedItems)
            {
                if (item is FPWallSurfaceModel wallSurface)
                {
                    wallSurfaces.Add(wallSurface);
                }
                else if (item is FPAnalyticalSpaceModel asm)
                {
                    List<FPWallSurfaceModel> walls = asm.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList();
                    wallSurfaces.AddRange(walls);
                }
            }
            SelectedItems = ToSurfaceDetails(wallSurfaces);
        }

        /// <summary>
        /// Each host row repeats the surface's wall count, so a surface over three walls gives
        /// three rows, each with NumberOfElements 3.
        /// </summary>
        public List<FPSurfaceDetailsModel> ToSurfaceDetails(List<FPWallSurfaceModel> wallSurfaces)
        {
            // Elements are grouped by type id and category, so two windows of one type give one
            // row with count 2. The group's first element supplies its category, glazing flag and
            // properties.
            return wallSurfaces.Select(i => new FPSurfaceDetailsModel()
            {
                SurfaceName = $"{i.FriendlyName}  ( {i.FacadeFriendlyName} )",
                SurfaceHosts = i.Walls.Select(w => new FPSurfaceHostDetailsModel()
                {
                    NumberOfElements = i.Walls.Count,
                    HostId = w.Element.Id.ElementId,
                    HostName = w.Element.Properties is not null ? w.Element.Properties.AnalyticalPropertiesName : "Wall",
                    Coverage = w.Coverage
                }).ToList(),
                SurfaceElements = i.SurfaceElements.GroupBy(se => new { se.Properties.TypeId, se.CategoryId }).Select(s => new FPSurfaceElementDetailsModel()
                {
                    NumberOfElements = s.Count(),
                    CategoryId = s.First().CategoryId,
                    CategoryName = ((BuiltInCategoryEnum)s.First().CategoryId).ToFriendlyName(),
                    IsGlazing = s.First() is FPGlazingElementModel,
                    Properties = s.First().Properties
                }).ToList()
            }).ToList();
        }
    }
}
