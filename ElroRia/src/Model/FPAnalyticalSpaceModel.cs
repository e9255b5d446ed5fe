/*
 * Describes an analytical space as a mesh element, with its bounding surfaces, walls, level and
 * size; only FriendlyName notifies bindings when it changes.
 */
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPAnalyticalSpaceModel : FPMeshElementModel
    {
        string _friendlyName;

        public string SpaceName { get; set; }

        public string FriendlyName 
        {
            get
            {
                return _friendlyName;
            }
            set
            {
                _friendlyName = value;
                // Raises change notification on every assignment, even when the value is the same;
                // SpaceName, just above, has no notification at all.
                OnPropertyChanged(() => FriendlyName);
            }
        }
        public List<FPAnalyticalSurfaceModel> AnalyticalSurfaces { get; set; }
        public List<FPBuildingElementModel> Walls { get; set; }
        public FPLevelModel Level { get; set; }
        public double Height { get; set; }
        public double Volume { get; set; }
    }
}
