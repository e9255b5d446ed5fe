/*
 * Holds the settings for windows placed on a wall surface, adding to the base opening type a
 * separation distance, glass and family choices, a target priority, a daylighting target and two
 * switches for using initial glazing specifications and spreading windows. Each of the added bound
 * setters raises a property-change notification after storing. Clone gives a separate settings
 * object for editing while sharing the Revit and glass objects.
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
    public class NewRenvoLinWindowInstance : NewRenvoLinOpeningInstance, ICloneable
    {
        private double _separationDistance;
        private PriorityEnum _targetPriority;
        private double _targetDaylighting;
        private bool _useInitialGlazingSpecs;
        private bool _windowsAreSpread;

        public double SeparationDistance
        {
            get => _separationDistance;
            set
            {
                // NaN or infinite input is stored as 0, so a separation computed as 0.0/0 or 1.0/0
                // reaches listeners as 0; negative values pass through unchanged.
                _separationDistance = double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
                OnPropertyChanged(() => SeparationDistance);
            }
        }

        public GlassModel GlassSpecification
        {
            get;
            set;
        }

        public FamilySymbol FamilySymbol { get; set; }

        public PriorityEnum TargetPriority
        {
            get => _targetPriority;
            set
            {
                _targetPriority = value;
                OnPropertyChanged(() => TargetPriority);
            }
        }

        public double TargetDaylighting
        {
            get => _targetDaylighting;
            set
            {
                _targetDaylighting = value;
                OnPropertyChanged(() => TargetDaylighting);
            }
        }

        public bool UseInitialGlazingSpecs
        {
            get => _useInitialGlazingSpecs;
            set
            {
                _useInitialGlazingSpecs = value;
                OnPropertyChanged(() => UseInitialGlazingSpecs);
            }
        }

        public bool WindowsAreSpread
        {
            get => _windowsAreSpread;
            set
            {
                _windowsAreSpread = value;
                OnPropertyChanged(() => WindowsAreSpread);
            }
        }

        /// <summary>
        /// Only the top-level object is new: FamilySymbol, Wall, Level and InsertionPoint are Revit
        /// objects shared with the original, and GlassSpecification and Surface are assigned as
        /// they are.
        /// </summary>
        public object Clone()
        {
            return new NewRenvoLinWindowInstance
            {
                InsertionPoint = InsertionPoint,
                Wall = Wall,
                Level = Level,
                CillHeight = CillHeight,
                Width = Width,
                Height = Height,
                Surface = Surface,
                SeparationDistance = SeparationDistance,
                GlassSpecification = GlassSpecification,
                FamilySymbol = FamilySymbol,
                TargetPriority = TargetPriority,
                TargetPercentageGlazing = TargetPercentageGlazing,
                TargetSolarLoad = TargetSolarLoad,
                TargetDaylighting = TargetDaylighting,
                UseInitialGlazingSpecs = UseInitialGlazingSpecs,
                WindowsAreSpread = WindowsAreSpread,
            };
        }
    }

    /// <summary>
    /// NONE is the zero value, so a new window instance starts with no target priority.
    /// </summary>
    public enum PriorityEnum
    {
        NONE,
        TARGET_HEAT_GAIN,
        MAX_HEAT_GAIN,
        PERCENTAGE_GLAZING
    }
}
