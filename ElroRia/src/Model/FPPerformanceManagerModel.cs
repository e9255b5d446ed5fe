/*
 * Holds the building's envelope performance summary. Roofs, ground floors and exterior walls each
 * have an overall value, a selected value and a total area; glazing has overall and selected
 * U-values, an overall SHGC, an overall visible light transmittance and an area. Each setter
 * stores its value and notifies with no equality check, so even equal assignments refresh
 * bindings. Nothing in this class computes these figures; they are all set from outside, and the
 * same type is also held by FPPermamentCacheModel.
 */
using DorneVex.Base;
using ElroRia.Utils.Enums;

namespace ElroRia.Model
{
    public class FPPerformanceManagerModel : BindableBase
    {
        /// <summary>
        /// Overall and selected values are separate fields. Nothing here derives one from the other
        /// or from the area, so setting an area never updates a performance value.
        /// </summary>
        double _overallRoofsPerformance;
        double _selectedRoofsPerformance;
        /// <summary>
        /// Backs RoofsArea; the field name is singular while the property name is plural.
        /// </summary>
        double _roofArea;
        double _overallGroundFloorsPerformance;
        double _selectedGroundFloorsPerformance;
        double _groundFloorsArea;
        double _overallExteriorWallsPerformance;
        double _selectedExteriorWallsPerformance;
        double _exteriorWallsArea;
        /// <summary>
        /// Glazing keeps both an overall and a selected U-value, but SHGC and VLT have overall
        /// values only, so there is no selected glazing SHGC or VLT to bind to.
        /// </summary>
        double _overallGlazingUvalue;
        double _selectedGlazingUvalue;
        /// <summary>
        /// Backs OverallGlazingShgc despite the different spelling; a rename of either must keep
        /// the getter and setter on this same field.
        /// </summary>
        double _overallGlazginShgc;
        double _overallGlazingVlt;
        /// <summary>
        /// All fields start at 0, so a summary that was never set reads as zero rather than as
        /// missing.
        /// </summary>
        double _glazingArea;

        public double OverallRoofsPerformance
        {
            get
            {
                return _overallRoofsPerformance;
            }
            set
            {
                _overallRoofsPerformance = value;
                OnPropertyChanged(() => OverallRoofsPerformance);
            }
        }
        public double SelectedRoofsPerformance
        {
            get
            {
                return _selectedRoofsPerformance;
            }
            set
            {
                _selectedRoofsPerformance = value;
                OnPropertyChanged(() => SelectedRoofsPerformance);
            }
        }
        public double RoofsArea
        {
            get
            {
                return _roofArea;
            }
            set
            {
                _roofArea = value;
                OnPropertyChanged(() => RoofsArea);
            }
        }
        /// <summary>
        /// Covers ground floors only; the matching code target in FPCodeModel is named
        /// FloorPerformance.
        /// </summary>
        public double OverallGroundFloorsPerformance
        {
            get
            {
                return _overallGroundFloorsPerformance;
            }
            set
            {
                _overallGroundFloorsPerformance = value;
                OnPropertyChanged(() => OverallGroundFloorsPerformance);
            }
        }
        public double SelectedGroundFloorsPerformance
        {
            get
            {
                return _selectedGroundFloorsPerformance;
            }
            set
            {
                _selectedGroundFloorsPerformance = value;
                OnPropertyChanged(() => SelectedGroundFloorsPerformance);
            }
        }
        public double GroundFloorsArea
        {
            get
            {
                return _groundFloorsArea;
            }
            set
            {
                _groundFloorsArea = value;
                OnPropertyChanged(() => GroundFloorsArea);
            }
        }
        public double OverallExteriorWallsPerformance
        {
            get
            {
                return _overallExteriorWallsPerformance;
            }
            set
            {
                _overallExteriorWallsPerformance = value;
                OnPropertyChanged(() => OverallExteriorWallsPerformance);
            }
        }
        public double SelectedExteriorWallsPerformance
        {
            get
            {
                return _selectedExteriorWallsPerformance;
            }
            set
            {
                _selectedExteriorWallsPerformance = value;
                OnPropertyChanged(() => SelectedExteriorWallsPerformance);
            }
        }
        public double ExteriorWallsArea
        {
            get
            {
                return _exteriorWallsArea;
            }
            set
            {
                _exteriorWallsArea = value;
                OnPropertyChanged(() => ExteriorWallsArea);
            }
        }
        /// <summary>
        /// Spelled Uvalue here, unlike UValue on FPAnalyticalProperties; C# names are
        /// case-sensitive, so each must be referenced exactly as written.
        /// </summary>
        public double OverallGlazingUvalue
        {
            get
            {
                return _overallGlazingUvalue;
            }
            set
            {
                _overallGlazingUvalue = value;
                OnPropertyChanged(() => OverallGlazingUvalue);
            }
        }
        public double SelectedGlazingUvalue
        {
            get
            {
                return _selectedGlazingUvalue;
            }
            set
            {
                _selectedGlazingUvalue = value;
                OnPropertyChanged(() => SelectedGlazingUvalue);
            }
        }
        public double OverallGlazingShgc
        {
            get
            {
                return _overallGlazginShgc;
            }
            set
            {
                _overallGlazginShgc = value;
                OnPropertyChanged(() => OverallGlazingShgc);
            }
        }
        public double OverallGlazingVlt
        {
            get
            {
                return _overallGlazingVlt;
            }
            set
            {
                _overallGlazingVlt = value;
                OnPropertyChanged(() => OverallGlazingVlt);
            }
        }
        public double GlazingArea
        {
            get
            {
                return _glazingArea;
            }
            set
            {
                _glazingArea = value;
                OnPropertyChanged(() => GlazingArea);
            }
        }
    }
}
