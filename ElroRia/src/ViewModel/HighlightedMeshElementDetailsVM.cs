/*
 * Holds the display values for whichever building element is highlighted in the 3D view, as
 * bindable properties that raise a change notification on every set. GetData tests the element
 * against the wall, floor, roof and analytical-space model types and copies or derives the fields
 * each type carries. Each branch sets only its own subset, so properties it does not touch keep
 * the values from an earlier call.
 */
using System.Linq;
using System.Windows.Media.Media3D;
using DorneVex.Extensions;
using ElroRia.Model;

namespace ElroRia.ViewModel
{
    public class HighlightedMeshElementDetailsVM : FPViewModelBase
    {
        private string _friendlyName;
        public string FriendlyName
        {
            get
            {
                return _friendlyName;
            }
            set
            {
                _friendlyName = value;
                OnPropertyChanged(() => FriendlyName);
            }
        }
        private string _typeName;
        public string TypeName
        {
            get
            {
                return _typeName;
            }
            set
            {
                _typeName = value;
                OnPropertyChanged(() => TypeName);
            }
        }
        private string _levelName;
        public string LevelName
        {
            get
            {
                return _levelName;
            }
            set
            {
                _levelName = value;
                OnPropertyChanged(() => LevelName);
            }
        }
        private double _percentageGLazing;
        public double PercentageGlazing
        {
            get
            {
                return _percentageGLazing;
            }
            set
            {
                _percentageGLazing = value;
                OnPropertyChanged(() => PercentageGlazing);
            }
        }
        private double _area;
        public double Area
        {
            get
            {
                return _area;
            }
            set
            {
                _area = value;
                OnPropertyChanged(() => Area);
            }
        }
        /// <summary>
        /// Sum of the areas of all surfaces that bound an analytical space, as opposed to Area,
        /// which is copied from the element itself; only the analytical-space branch of GetData
        /// sets it.
        /// </summary>
        private double _surfacesArea;
        public double SurfacesArea
        {
            get
            {
                return _surfacesArea;
            }
            set
            {
                _surfacesArea = value;
                OnPropertyChanged(() => SurfacesArea);
            }
        }
        /// <summary>
        /// Counts only glazing elements with non-null Properties, the same set the averages are
        /// taken over; only the wall branch sets it.
        /// </summary>
        private int _numberOfGlazingElements;
        public int NumberOfGlazingElements
        {
            get
            {
                return _numberOfGlazingElements;
            }
            set
            {
                _numberOfGlazingElements = value;
                OnPropertyChanged(() => NumberOfGlazingElements);
            }
        }
        private double _perimeterDepth;
        public double PerimeterDepth
        {
            get
            {
                return _perimeterDepth;
            }
            set
            {
                _perimeterDepth = value;
                OnPropertyChanged(() => PerimeterDepth);
            }
        }
        /// <summary>
        /// For walls and spaces this comes from glazing values combined through WeightedAverage,
        /// while for floors and roofs it is the construction's own U-value, so its meaning depends
        /// on the element type.
        /// </summary>
        private double _uValue;
        public double UValue
        {
            get
            {
                return _uValue;
            }
            set
            {
                _uValue = value;
                OnPropertyChanged(() => UValue);
            }
        }
        private double _shgc;
        public double SHGC
        {
            get
            {
                return _shgc;
            }
            set
            {
                _shgc = value;
                OnPropertyChanged(() => SHGC);
            }
        }
        private double _vlt;
        public double VLT
        {
            get
            {
                return _vlt;
            }
            set
            {
                _vlt = value;
                OnPropertyChanged(() => VLT);
            }
        }
        /// <summary>
        /// Set only for floor and roof surfaces.
        /// </summary>
        private double _altitude;
        public double Altitude
        {
            get
            {
                return _altitude;
            }
            set
            {
                _altitude = value;
                OnPropertyChanged(() => Altitude);
            }
        }
        private double _volume;
        public double Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                _volume = value;
                OnPropertyChanged(() => Volume);
            }
        }

        private Point3D _normal;
        public Point3D Normal
        {
            get
            {
                return _normal;
            }
            set
            {
                _normal = value;
                OnPropertyChanged(() => Normal);
            }
        }

        /// <summary>
        /// A null element or an unlisted type matches no branch and changes nothing; the type tests
        /// are separate ifs, so each one is tried in turn.
        /// </summary>
        public void GetData(FPMeshElementModel highlightedElement)
        {
            if (highlightedElement is FPWallSurfaceModel wall)
            {
                FriendlyName = wall.FriendlyName;
                if (wall.SurfaceElements != null)
                {
                    // Glazing with null Properties is dropped first because the selectors below
                    // read Properties without a check; a wall with three glazing elements, one
                    // lacking properties, gives a count of 2 and values taken over those two.
                    var glazingElements = wall.SurfaceElements.OfType<FPGlazingElementModel>()
                        .Where(i => i.Properties != null).ToList();

                    // Each call passes the glazing property as the value selector and the
                    // element's Area as the second selector.
                    UValue = glazingElements.WeightedAverage(i => i.Properties.UValue, j => j.Area);
                    SHGC = glazingElements.WeightedAverage(i => i.Properties.SolarHeatGainCoeff, j => j.Area);
                    VLT = glazingElements.WeightedAverage(i => i.Properties.VisualLightTransmittance, j => j.Area);

                    NumberOfGlazingElements = glazingElements.Count;
                }

                // These are copied even when SurfaceElements is null, in which case the glazing
                // values and count keep whatever they held before.
                PercentageGlazing = wall.PercentageGlazing;
                Area = wall.Area;
                Normal = wall.Normal;
                PerimeterDepth = wall.PerimeterDepth;
                
            }

            if (highlightedElement is FPFloorSurfaceModel floor)
            {
                FriendlyName = floor.FriendlyName;

                // Floor and its Properties can each be missing; then TypeName and UValue are left
                // unchanged.
                if (floor.Floor != null && floor.Floor.Properties != null)
                {
                    TypeName = floor.Floor.Properties.TypeName;
                    UValue = floor.Floor.Properties.UValue;
                }

                Area = floor.Area;

                if (floor.Level != null)
                {
                    LevelName = floor.Level.LevelName;
                }

                Altitude = floor.Altitude;
            }

            if (highlightedElement is FPRoofSurfaceModel roof)
            {
                FriendlyName = roof.FriendlyName;

                if (roof.Roof != null && roof.Roof.Properties != null)
                {
                    TypeName = roof.Roof.Properties.TypeName;
                    UValue = roof.Roof.Properties.UValue;
                }

                Area = roof.Area;

                if (roof.Level != null)
                {
                    LevelName = roof.Level.LevelName;
                }

                Altitude = roof.Altitude;
            }

            if (highlightedElement is FPAnalyticalSpaceModel analyticalSpace)
            {
                FriendlyName = analyticalSpace.FriendlyName;

                if (analyticalSpace.AnalyticalSurfaces != null)
                {
                    // Only wall surfaces contribute glazing: OfType skips floors and roofs, walls
                    // without SurfaceElements are removed before SelectMany flattens the rest, and
                    // glazing without Properties is dropped as in the wall branch.
                    var glazingElements = analyticalSpace.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                        .Where(i => i.SurfaceElements != null)
                        .SelectMany(i => i.SurfaceElements).OfType<FPGlazingElementModel>()
                        .Where(i => i.Properties != null).ToList();

                    UValue = glazingElements.WeightedAverage(i => i.Properties.UValue, j => j.Area);
                    SHGC = glazingElements.WeightedAverage(i => i.Properties.SolarHeatGainCoeff, j => j.Area);
                    VLT = glazingElements.WeightedAverage(i => i.Properties.VisualLightTransmittance, j => j.Area);

                    // The Any guard leaves SurfacesArea unchanged for a space with no surfaces,
                    // where Sum would give 0; surfaces of 10, 12.5 and 20 give 42.5.
                    if (analyticalSpace.AnalyticalSurfaces.Any())
                    {
                        SurfacesArea = analyticalSpace.AnalyticalSurfaces.Sum(i => i.Area);
                    }
                }

                // Area and Volume are set even when AnalyticalSurfaces is null; the glazing count
                // is not updated for spaces.
                Area = analyticalSpace.Area;

                Volume = analyticalSpace.Volume;
            }

        }
    }
}
