/*
 * A bindable settings model for adding a curtain wall. It holds glazing targets, cill and head
 * heights, panel and mullion choices, wall size, grid spacing and gridline and solid-panel flags,
 * each paired with a private backing field. Every property with a backing field raises
 * OnPropertyChanged, through a lambda naming itself, whenever it is assigned, so a bound view
 * refreshes. Points and MaintenanceFactor are plain auto-properties and raise nothing. The two
 * _Imp properties are read-only conversions of the entered width and height to Revit internal
 * length units.
 */
using DorneVex.Base;
using DorneVex_22.Enums;
using Common_Revit;

namespace ElsaFen.Utils.AddGlazingUtils
{
    /// <summary>
    /// Setters store whatever they are given: none compare a value with its Max counterpart or
    /// reject negatives, so any range rule must be kept by the caller or the view.
    /// </summary>
    public class AddCurtainWallModel : BindableBase
    {
        /// <summary>
        /// Each backing field below is written only through its matching property setter, so
        /// changes made that way are always announced.
        /// </summary>
        private bool _createInternalGrids;

        private double _percentageGlazing;

        private double _solarLoad;

        private double _daylighting;

        private double _headHeight;

        private double _maxHeadHeight;

        private double _cillHeight;

        private double _maxCillHeight;

        private PanelSpecification _selectedGlazedPanelSpecification;

        private PanelSpecification _selectedSolidPanelSpecification;

        private MullionSpecification _selectedMullionSpecification;

        private double _curtainWallWidth;

        private double _maxCurtainWallWidth;

        private double _curtainWallHeight;

        private double _maxCurtainWallHeight;

        private double _verticalGridDistance;

        private double _horizontalGridDistance;

        private bool _willPlaceCillGridline;

        private bool _willPlaceCeilingGridline;

        private bool _isSolidPanelBelowCill;

        private bool _isSolidPanelAboveCeiling;

        private string _wallTypeName;

        private CreationPriorityEnum _creationPriority;

        public bool CreateInternalGrids
        {
            get => _createInternalGrids;
            set
            {
                _createInternalGrids = value;
                // The notification is raised even when the new value equals the old one, since the
                // setter makes no comparison first.
                OnPropertyChanged(() => CreateInternalGrids);
            }
        }

        public double PercentageGlazing
        {
            get => _percentageGlazing;
            set
            {
                _percentageGlazing = value;
                // PercentageGlazing, SolarLoad and Daylighting are independent values; setting one
                // does not recalculate or notify the others.
                OnPropertyChanged(() => PercentageGlazing);
            }
        }

        public double SolarLoad
        {
            get => _solarLoad;
            set
            {
                _solarLoad = value;
                OnPropertyChanged(() => SolarLoad);
            }
        }
        public double Daylighting
        {
            get => _daylighting;
            set
            {
                _daylighting = value;
                OnPropertyChanged(() => Daylighting);
            }
        }

        public double HeadHeight
        {
            get => _headHeight;
            set
            {
                _headHeight = value;
                // HeadHeight and MaxHeadHeight are separate properties, so raising the maximum
                // leaves the current head height unchanged.
                OnPropertyChanged(() => HeadHeight);
            }
        }
        public double MaxHeadHeight
        {
            get => _maxHeadHeight;
            set
            {
                _maxHeadHeight = value;
                OnPropertyChanged(() => MaxHeadHeight);
            }
        }

        public double CillHeight
        {
            get => _cillHeight;
            set
            {
                // CillHeight is stored as given, even if it exceeds MaxCillHeight or HeadHeight.
                _cillHeight = value;
                OnPropertyChanged(() => CillHeight);
            }
        }
        public double MaxCillHeight
        {
            get => _maxCillHeight;
            set
            {
                _maxCillHeight = value;
                OnPropertyChanged(() => MaxCillHeight);
            }
        }

        public PanelSpecification SelectedGlazedPanelSpecification
        {
            // The glazed, solid and mullion selections may be null until assigned; no default is
            // set here.
            get => _selectedGlazedPanelSpecification;
            set
            {
                _selectedGlazedPanelSpecification = value;
                OnPropertyChanged(() => SelectedGlazedPanelSpecification);
            }
        }

        public PanelSpecification SelectedSolidPanelSpecification
        {
            get => _selectedSolidPanelSpecification;
            set
            {
                _selectedSolidPanelSpecification = value;
                OnPropertyChanged(() => SelectedSolidPanelSpecification);
            }
        }

        public MullionSpecification SelectedMullionSpecification
        {
            get => _selectedMullionSpecification;
            set
            {
                _selectedMullionSpecification = value;
                OnPropertyChanged(() => SelectedMullionSpecification);
            }
        }

        public double CurtainWallWidth
        {
            get => _curtainWallWidth;
            set
            {
                _curtainWallWidth = value;
                OnPropertyChanged(() => CurtainWallWidth);
            }
        }
        /// <summary>
        /// Computed on every read from CurtainWallWidth, so it always reflects the latest width,
        /// but it raises no change notification of its own.
        /// </summary>
        public double CurtainWallWidth_Imp => RevitConvert.ConvertToInternalUnits(CurtainWallWidth, RevitUnitType.Length);

        public double MaxCurtainWallWidth
        {
            get => _maxCurtainWallWidth;
            set
            {
                _maxCurtainWallWidth = value;
                OnPropertyChanged(() => MaxCurtainWallWidth);
            }
        }

        public double CurtainWallHeight
        {
            get => _curtainWallHeight;
            set
            {
                _curtainWallHeight = value;
                OnPropertyChanged(() => CurtainWallHeight);
            }
        }
        /// <summary>
        /// Like CurtainWallWidth_Imp, this converts CurtainWallHeight on each read, with no cached
        /// value and no separate notification.
        /// </summary>
        public double CurtainWallHeight_Imp => RevitConvert.ConvertToInternalUnits(CurtainWallHeight, RevitUnitType.Length);

        public double MaxCurtainWallHeight
        {
            get => _maxCurtainWallHeight;
            set
            {
                _maxCurtainWallHeight = value;
                OnPropertyChanged(() => MaxCurtainWallHeight);
            }
        }

        /// <summary>
        /// The vertical and horizontal grid distances are stored exactly as entered; the setters do
        /// not convert them to internal units.
        /// </summary>
        public double VerticalGridDistance
        {
            get => _verticalGridDistance;
            set
            {
                _verticalGridDistance = value;
                OnPropertyChanged(() => VerticalGridDistance);
            }
        }

        public double HorizontalGridDistance
        {
            get => _horizontalGridDistance;
            set
            {
                _horizontalGridDistance = value;
                OnPropertyChanged(() => HorizontalGridDistance);
            }
        }

        /// <summary>
        /// The cill and ceiling gridline flags are independent of the solid-panel flags below;
        /// setting one does not change another.
        /// </summary>
        public bool WillPlaceCillGridline
        {
            get => _willPlaceCillGridline;
            set
            {
                _willPlaceCillGridline = value;
                OnPropertyChanged(() => WillPlaceCillGridline);
            }
        }

        public bool WillPlaceCeilingGridline
        {
            get => _willPlaceCeilingGridline;
            set
            {
                _willPlaceCeilingGridline = value;
                OnPropertyChanged(() => WillPlaceCeilingGridline);
            }
        }

        /// <summary>
        /// IsSolidPanelBelowCill and IsSolidPanelAboveCeiling are plain flags, with no link to
        /// SelectedSolidPanelSpecification in this class.
        /// </summary>
        public bool IsSolidPanelBelowCill
        {
            get => _isSolidPanelBelowCill;
            set
            {
                _isSolidPanelBelowCill = value;
                OnPropertyChanged(() => IsSolidPanelBelowCill);
            }
        }

        public bool IsSolidPanelAboveCeiling
        {
            get => _isSolidPanelAboveCeiling;
            set
            {
                _isSolidPanelAboveCeiling = value;
                OnPropertyChanged(() => IsSolidPanelAboveCeiling);
            }
        }
        /// <summary>
        /// Unlike the notifying properties, assigning Points or MaintenanceFactor raises no change
        /// event, so a bound view will not see the new value.
        /// </summary>
        public CurtainWallPoints Points { get; set; }
        public double MaintenanceFactor { get; set; }

        public string WallTypeName
        {
            get => _wallTypeName;
            set
            {
                _wallTypeName = value;
                OnPropertyChanged(() => WallTypeName);
            }
        }
        /// <summary>
        /// CreationPriority holds a CreationPriorityEnum value and notifies like the other
        /// settings.
        /// </summary>
        public CreationPriorityEnum CreationPriority
        {
            get => _creationPriority;
            set
            {
                _creationPriority = value;
                OnPropertyChanged(() => CreationPriority);
            }
        }
    }
}
