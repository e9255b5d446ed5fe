/*
 * Shared base for the bitmap view models. At construction it snapshots the building's elements and
 * wall surfaces and picks a render resolution from the wall count; progress goes out through the
 * ProgressChanged callback.
 */
using System.Collections.Generic;
using System.Linq;
using ElroRia.Model;

namespace ElroRia.ViewModel
{
    public abstract class BitmapBaseVM : FPViewModelBase
    {
        public abstract string FolderPath { get; }

        public List<FPBuildingElementModel> BuildingElements { get; }
        public List<FPWallSurfaceModel> AnalyticalSurfaces { get; }
        public int Resolution { get; }

        public System.Action<int> ProgressChanged { get; set; }

        protected BitmapBaseVM()
        {
            BuildingElements = Building.BuildingElements;
            AnalyticalSurfaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList();
            Resolution = GetResolution();
        }

        public void OnProgressChanged(int progress)
        {
            ProgressChanged?.Invoke(progress);
        }

        /// <summary>
        /// Only wall surfaces are counted. Fewer than 80 walls give 300, 80 to 149 give 400, and
        /// 150 or more give 500, so 120 walls give 400.
        /// </summary>
        private int GetResolution()
        {
            var numberOfSurfaces = AnalyticalSurfaces.Count;
            return numberOfSurfaces switch
            {
                < 80 => 300,
                < 150 => 400,
                _ => 500
            };
        }
    }
}
