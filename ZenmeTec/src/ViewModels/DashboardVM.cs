/*
 * Holds the values shown for one element on the dashboard: U-factor, frame and glazing
 * percentages, Revit id, family symbol and type, and orientation. Each setter goes through
 * SetProperty with its own property name, so bound views get change notifications. The view model
 * only stores values; it computes nothing itself.
 */
using DorneVex.Base;

namespace ZenmeTec.ViewModels
{
    public class DashboardVM : BindableBase
    {
        private double _ufactor;
        private double _percentageFrame;
        private int _revitId;
        /// <summary>
        /// _symbol backs FamilySymbol and _type backs FamilyType.
        /// </summary>
        private string _symbol;
        private string _type;
        /// <summary>
        /// The numeric orientation and its text form are stored separately, and setting one never
        /// updates the other.
        /// </summary>
        private double _orientationValue;
        /// <summary>
        /// Backs the Orientation property, whose name differs from this field's.
        /// </summary>
        private string _orientationString;
        private double _percentageGlazing;

        public double UFactor
        {
            get { return _ufactor; }
            set { SetProperty(ref _ufactor, value, nameof(UFactor)); }
        }

        public double PercentageFrame
        {
            get { return _percentageFrame; }
            set { SetProperty(ref _percentageFrame, value, nameof(PercentageFrame)); }
        }

        public double PercentageGlazing
        {
            get { return _percentageGlazing; }
            set { SetProperty(ref _percentageGlazing, value, nameof(PercentageGlazing)); }
        }
        /// <summary>
        /// The Revit id is stored as an int, not as a Revit element id object.
        /// </summary>
        public int RevitId
        {
            get { return _revitId; }
            set { SetProperty(ref _revitId, value, nameof(RevitId)); }
        }
        public string FamilySymbol
        {
            get { return _symbol; }
            set { SetProperty(ref _symbol, value, nameof(FamilySymbol)); }
        }

        public string FamilyType
        {
            get { return _type; }
            set { SetProperty(ref _type, value, nameof(FamilyType)); }
        }

        public double OrientationValue
        {
            get { return _orientationValue; }
            set { SetProperty(ref _orientationValue, value, nameof(OrientationValue)); }
        }

        /// <summary>
        /// Callers must keep this text consistent with OrientationValue themselves.
        /// </summary>
        public string Orientation
        {
            get { return _orientationString; }
            set { SetProperty(ref _orientationString, value, nameof(Orientation)); }
        }
    }
}
