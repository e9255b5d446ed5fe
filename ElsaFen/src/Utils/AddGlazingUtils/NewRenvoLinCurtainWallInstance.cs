/*
 * Holds the settings for one curtain wall placed on a wall surface: size and height limits, head
 * height, grid spacing and whether internal grids are made, the chosen glazed, solid and mullion
 * specifications, level ids, corner and centroid points and a daylighting target. These sit on top
 * of the size, cill and targets kept by the base opening type. Most setters store the value and
 * then raise a property-change notification naming the property. Setting a non-null Level also
 * fills BottomLevelId, and Clone gives a copy whose specifications can be edited without touching
 * the original's.
 */
using Autodesk.Revit.DB;
using DorneVex.Model;
using ElsaFen.Properties;
using SharpDX;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class NewRenvoLinCurtainWallInstance : NewRenvoLinOpeningInstance, ICloneable
    {
        /// <summary>
        /// These limits start at the values given here and keep them until a setter or Clone
        /// replaces them; none of the setters checks that a Width, Height, HeadHeight or CillHeight
        /// stays within them.
        /// </summary>
        private double _maxCurtainWallWidth = 100000;
        public double _maxCurtainWallHeight = 100000;
        private double _maxHeadHeight = 4000;
        private double _maxCillHeight = 3500;
        private string _wallTypeName;
        private double _targetDaylighting;
        private Level _level;
        private double _verticalGridDistance;
        private double _horizontalGridDistance;
        private double _headHeight;
        private bool _createInternalGrids;
        private PanelSpecification _selectedGlazedPanelSpecification;
        private PanelSpecification _selectedSolidPanelSpecification;
        private MullionSpecification _selectedMullionSpecification;

        public string WallTypeName
        {
            get => _wallTypeName;
            set
            {
                _wallTypeName = value;
                // Like the other bound setters here, this calls OnPropertyChanged on every
                // assignment without first comparing with the stored value.
                OnPropertyChanged(() => WallTypeName);
            }
        }

        /// <summary>
        /// StoreyHeight and the point and level-id properties below are plain auto-properties, so
        /// changing them sends no notification.
        /// </summary>
        public double StoreyHeight { get; set; }

        public Vector3 Corner { get; set; }

        public Vector3 Centroid { get; set; }

        public int BottomLevelId { get; set; }

        public int TopLevelId { get; set; }

        public int BaseLevelId { get; set; }

        public double InsertionFactor { get; set; }

        public double TargetDaylighting
        {
            get => _targetDaylighting;
            set
            {
                _targetDaylighting = value;
                OnPropertyChanged(() => TargetDaylighting);
            }
        }

        /// <summary>
        /// Overrides the base property with its own field; a non-null value copies its element id
        /// into BottomLevelId, while null leaves BottomLevelId as it was, and no change
        /// notification is raised.
        /// </summary>
        public override Level Level
        {
            get => _level;
            set
            {
                _level = value;
                if (_level != null) BottomLevelId = _level.Id.IntegerValue;
            }
        }

        /// <summary>
        /// Left unset, this holds PercentageOpening, the enum's first and zero value.
        /// </summary>
        public CreationPriorityEnum CreationPriority { get; set; }

        public double MaxCurtainWallWidth
        {
            get => _maxCurtainWallWidth;
            set
            {
                _maxCurtainWallWidth = value;
                OnPropertyChanged(() => MaxCurtainWallWidth);
            }
        }

        public double MaxCurtainWallHeight
        {
            get => _maxCurtainWallHeight;
            set
            {
                _maxCurtainWallHeight = value;
                OnPropertyChanged(() => MaxCurtainWallHeight);
            }
        }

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

        public double HeadHeight
        {
            get => _headHeight;
            set
            {
                _headHeight = value;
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

        public double MaxCillHeight
        {
            get => _maxCillHeight;
            set
            {
                _maxCillHeight = value;
                OnPropertyChanged(() => MaxCillHeight);
            }
        }

        public bool CreateInternalGrids
        {
            get => _createInternalGrids;
            set
            {
                _createInternalGrids = value;
                OnPropertyChanged(() => CreateInternalGrids);
            }
        }

        public PanelSpecification SelectedGlazedPanelSpecification
        {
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

        /// <summary>
        /// Value settings are copied, and the three specifications are cloned so the copy owns its
        /// own, with a null one staying null through ?.; Level, Wall and InsertionPoint are Revit
        /// objects shared with the original. Initializers run in the order written, so the Level
        /// setter first sets BottomLevelId from the level's id and the later BottomLevelId line
        /// then replaces it with the original's value.
        /// </summary>
        public object Clone()
        {
            return new NewRenvoLinCurtainWallInstance
            {
                Width = Width,
                MaxCurtainWallWidth = MaxCurtainWallWidth,
                Height = Height,
                MaxCurtainWallHeight = MaxCurtainWallHeight,
                CillHeight = CillHeight,
                MaxCillHeight = MaxCillHeight,
                HeadHeight = HeadHeight,
                MaxHeadHeight = MaxHeadHeight,
                CreateInternalGrids = CreateInternalGrids,
                VerticalGridDistance = VerticalGridDistance,
                HorizontalGridDistance = HorizontalGridDistance,
                StoreyHeight = StoreyHeight,
                Level = Level,
                InsertionFactor = InsertionFactor,
                InsertionPoint = InsertionPoint,
                Corner = Corner,
                Centroid = Centroid,
                BottomLevelId = BottomLevelId,
                TopLevelId = TopLevelId,
                BaseLevelId = BaseLevelId,
                WallTypeName = WallTypeName,
                CreationPriority = CreationPriority,
                TargetPercentageGlazing = TargetPercentageGlazing,
                TargetSolarLoad = TargetSolarLoad,
                TargetDaylighting = TargetDaylighting,
                SelectedGlazedPanelSpecification = (PanelSpecification)SelectedGlazedPanelSpecification?.Clone(),
                SelectedSolidPanelSpecification = (PanelSpecification)SelectedSolidPanelSpecification?.Clone(),
                SelectedMullionSpecification = (MullionSpecification)SelectedMullionSpecification?.Clone(),
                Wall = Wall,
                Surface = Surface
            };
        }
    }

    /// <summary>
    /// Members take the values zero to four in this order, so reordering them changes what a stored
    /// number means.
    /// </summary>
    public enum CreationPriorityEnum
    {
        PercentageOpening,
        SolarLoad,
        MaxSolarLoad,
        SpecificOpeningCill,
        SpecificOpeningHead
    }
}
