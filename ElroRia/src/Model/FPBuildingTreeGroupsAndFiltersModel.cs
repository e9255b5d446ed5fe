/*
 * Holds the current grouping and filter choices for the surfaces tree: the group and filter
 * selections, the glazing-percentage and area ranges, the orientation, the level, and whether
 * roofs and floors are shown. Every setter stores its value and notifies with no equality check,
 * so bound controls refresh on each assignment. No filtering happens in this class; it only
 * carries the state for other code to apply.
 */
using DorneVex.Base;
using DorneVex.Model;
using ElroRia.Utils.Objects;
using System.Windows.Media.Media3D;

namespace ElroRia.Model
{
    public class FPBuildingTreeGroupsAndFiltersModel : BindableBase
    {
        /// <summary>
        /// Both selections start as null, and readers see null until a value is assigned.
        /// </summary>
        SurfacesTreeGroupObject _selectedSurfaceGroup;
        SurfacesTreeFilterObject _selectedSurfaceFilter;

        /// <summary>
        /// Each range is a From/To pair of independent fields that both start at 0, so a range
        /// never touched is 0 to 0; nothing enforces that From stays at or below To.
        /// </summary>
        double _percentageGlazingFrom;
        double _percentageGlazingTo;
        double _areaFrom;
        double _areaTo;
        Orientation _selectedOrientation;
        /// <summary>
        /// Starts as null until a level is chosen.
        /// </summary>
        FPLevelModel _selectedLevel;
        /// <summary>
        /// Starts as false until it is assigned.
        /// </summary>
        bool _showRoofsAndFloors;

        public SurfacesTreeGroupObject SelectedSurfaceGroup
        {
            get
            {
                return _selectedSurfaceGroup;
            }
            set
            {
                _selectedSurfaceGroup = value;
                OnPropertyChanged(() => SelectedSurfaceGroup);
            }
        }
        public SurfacesTreeFilterObject SelectedSurfaceFilter
        {
            get
            {
                return _selectedSurfaceFilter;
            }
            set
            {
                _selectedSurfaceFilter = value;
                OnPropertyChanged(() => SelectedSurfaceFilter);
            }
        }
        /// <summary>
        /// A plain double with no clamping to the 0–100 range in this class.
        /// </summary>
        public double PercentageGlazingFrom
        {
            get
            {
                return _percentageGlazingFrom;
            }
            set
            {
                _percentageGlazingFrom = value;
                OnPropertyChanged(() => PercentageGlazingFrom);
            }
        }
        public double PercentageGlazingTo
        {
            get
            {
                return _percentageGlazingTo;
            }
            set
            {
                _percentageGlazingTo = value;
                OnPropertyChanged(() => PercentageGlazingTo);
            }
        }
        public double AreaFrom
        {
            get
            {
                return _areaFrom;
            }
            set
            {
                _areaFrom = value;
                OnPropertyChanged(() => AreaFrom);
            }
        }
        public double AreaTo
        {
            get
            {
                return _areaTo;
            }
            set
            {
                _areaTo = value;
                OnPropertyChanged(() => AreaTo);
            }
        }
        public Orientation SelectedOrientation
        {
            get
            {
                return _selectedOrientation;
            }
            set
            {
                _selectedOrientation = value;
                OnPropertyChanged(() => SelectedOrientation);
            }
        }
        public FPLevelModel SelectedLevel
        {
            get
            {
                return _selectedLevel;
            }
            set
            {
                _selectedLevel = value;
                OnPropertyChanged(() => SelectedLevel);
            }
        }
        public bool ShowRoofsAndFloors
        {
            get
            {
                return _showRoofsAndFloors;
            }
            set
            {
                _showRoofsAndFloors = value;
                OnPropertyChanged(() => ShowRoofsAndFloors);
            }
        }

    }
}
