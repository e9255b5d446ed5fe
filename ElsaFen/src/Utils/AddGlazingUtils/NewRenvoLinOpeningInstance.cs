/*
 * Base type for a glazing opening on a wall: it keeps the insertion point, host wall element,
 * level and surface model, plus cill height, width, height and the glazing and solar-load targets,
 * whose setters raise a property-change notification through OnPropertyChanged from BindableBase.
 */
using Autodesk.Revit.DB;
using DorneVex.Base;
using DorneVex.Base.DM55;
using DorneVex.ViewModel;
using ElroRia.Model;
using System.Linq.Expressions;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class NewRenvoLinOpeningInstance : BindableBase
    {
        private double _cillHeight;
        private double _width;
        private double _height;
        private double _targetPercentageGlazing;
        /// <summary>
        /// The solar-load target starts at 15, while the glazing-percentage target and the sizes
        /// start at zero.
        /// </summary>
        private double _targetSolarLoad = 15;

        public XYZ InsertionPoint { get; set; }

        public Autodesk.Revit.DB.Element Wall { get; set; }

        /// <summary>
        /// Virtual so the curtain-wall subtype can replace it with a setter that also records the
        /// bottom level id; here it is a plain auto-property with no notification.
        /// </summary>
        public virtual Level Level
        {
            get;
            set;
        }

        public double CillHeight
        {
            get => _cillHeight;
            set
            {
                _cillHeight = value;
                OnPropertyChanged(() => CillHeight);
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                _width = value;
                OnPropertyChanged(() => Width);
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                _height = value;
                OnPropertyChanged(() => Height);
            }
        }

        public double TargetPercentageGlazing
        {
            get => _targetPercentageGlazing;
            set
            {
                _targetPercentageGlazing = value;
                OnPropertyChanged(() => TargetPercentageGlazing);
            }
        }

        public double TargetSolarLoad
        {
            get => _targetSolarLoad;
            set
            {
                _targetSolarLoad = value;
                OnPropertyChanged(() => TargetSolarLoad);
            }
        }

        public FPWallSurfaceModel Surface { get; set; }
    }
}
