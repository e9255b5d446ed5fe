/*
 * Holds the chosen energy code and its targets: zone, code type, name, year and usage as text,
 * envelope performance targets for roof, floor, wall and glass, and a glazing percentage. Each
 * setter stores its value and notifies on every assignment. The same type is held by both
 * FPBuildingModel.Code and FPPermamentCacheModel.Code.
 */
using DorneVex.Base;

namespace ElroRia.Model
{
    public class FPCodeModel : BindableBase
    {
        /// <summary>
        /// The text fields start as null until they are set.
        /// </summary>
        string _zone;
        string _codeType;
        string _codeName;
        /// <summary>
        /// The year is kept as a string, so any numeric use needs parsing first.
        /// </summary>
        string _codeYear;
        string _codeUsage;
        /// <summary>
        /// There is one target per envelope category; nothing in this class links them to the
        /// overall values in FPPerformanceManagerModel.
        /// </summary>
        double _roofPerformance;
        double _floorPerformance;
        double _wallPerformance;
        double _glassPerformance;
        /// <summary>
        /// An int, unlike the double PercentageGlazing on FPEnergyModelInfo and
        /// FPSurfaceCacheModel. Copying a double value in needs rounding or a cast, and an (int)
        /// cast truncates, so 39.7 becomes 39.
        /// </summary>
        int _percentageGlazing;

        public string Zone
        {
            get
            {
                return _zone;
            }
            set
            {
                _zone = value;
                OnPropertyChanged(() => Zone);
            }
        }
        public string CodeType
        {
            get
            {
                return _codeType;
            }
            set
            {
                _codeType = value;
                OnPropertyChanged(() => CodeType);
            }
        }
        public string CodeName
        {
            get
            {
                return _codeName;
            }
            set
            {
                _codeName = value;
                OnPropertyChanged(() => CodeName);
            }
        }
        public string CodeYear
        {
            get
            {
                return _codeYear;
            }
            set
            {
                _codeYear = value;
                OnPropertyChanged(() => CodeYear);
            }
        }
        public string CodeUsage
        {
            get
            {
                return _codeUsage;
            }
            set
            {
                _codeUsage = value;
                OnPropertyChanged(() => CodeUsage);
            }
        }
        public double RoofPerformance
        {
            get
            {
                return _roofPerformance;
            }
            set
            {
                _roofPerformance = value;
                OnPropertyChanged(() => RoofPerformance);
            }
        }
        public double FloorPerformance
        {
            get
            {
                return _floorPerformance;
            }
            set
            {
                _floorPerformance = value;
                OnPropertyChanged(() => FloorPerformance);
            }
        }
        public double WallPerformance
        {
            get
            {
                return _wallPerformance;
            }
            set
            {
                _wallPerformance = value;
                OnPropertyChanged(() => WallPerformance);
            }
        }
        public double GlassPerformance
        {
            get
            {
                return _glassPerformance;
            }
            set
            {
                _glassPerformance = value;
                OnPropertyChanged(() => GlassPerformance);
            }
        }
        public int PercentageGlazing
        {
            get
            {
                return _percentageGlazing;
            }
            set
            {
                _percentageGlazing = value;
                OnPropertyChanged(() => PercentageGlazing);
            }
        }
    }
}
