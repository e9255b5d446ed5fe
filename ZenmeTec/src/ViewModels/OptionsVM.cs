/*
 * Backs the options dialog by exposing the shared GAOptions.Instance.Options object, unit and
 * calculation-method labels, and three family-type counts fixed at construction. Property setters
 * write straight into that options object. CloseCommand calls GAOptions.Instance.Save before
 * invoking OnClose, so changes are saved when the dialog closes through that command.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Utils.Command;
using DorneVex.Utils;
using ZenmeTec.Model;
using ZenmeTec.Utils;
using ZenmeTec.Utils.AppSettings;
using System;
using System.Windows.Input;

namespace ZenmeTec.ViewModels
{
    public class OptionsVM : BindableBase
    {
        /// <summary>
        /// The input options made by the user.
        /// </summary>
        private GAOptionsModel _options;
        private bool _showCalcMethod;
        private string _isMetricText = "Metric";
        private string _isImperialText = "Imperial";

        /// <summary>
        /// Invoked after saving; if it is null the invoke is skipped.
        /// </summary>
        public Action OnClose;

        public OptionsVM(int categorisedFamilyTypeTotal, int familyTypeTotal, int familyTypeProgress)
        {
            CategorisedFamilyTypeTotal = categorisedFamilyTypeTotal;
            FamilyTypeTotal = familyTypeTotal;
            FamilyTypeProgress = familyTypeProgress;
            Options = GAOptions.Instance.Options;


            // Starts as the current metric setting and changes only through the setter.
            _showCalcMethod = FPConvert.IsMetric;
        }

        /// <summary>
        /// CalcMethod is computed from Options.CalculationBasis and raises no notification of its
        /// own, so callers must call this after the basis changes.
        /// </summary>
        internal void UpdateCalcMethod()
        {
            OnPropertyChanged(nameof(CalcMethod));
        }

        public bool ShowCalcMethod { get => _showCalcMethod; set { _showCalcMethod = value; } }

        /// <summary>
        /// The input options made by the user.
        /// </summary>
        public GAOptionsModel Options
        {
            get => _options;
            private set
            {
                _options = value;
            }
        }

        public bool ShowCameraInfo
        {
            get => Options.ShowCameraInformation;
            set
            {
                // Writes the value to Constants as well as to Options, and raises no change
                // notification.
                Model.Constants.SetCameraInfoDisplay(value);
                Options.ShowCameraInformation = value;
            }
        }

        /// <summary>
        /// A new command is built on each read, and each one runs SaveAndClose.
        /// </summary>
        public ICommand CloseCommand => new DelegateCommand((obj) => { SaveAndClose(); });

        public string DisplayUnits
        {
            get
            {
                // Reads FPConvert.IsMetric at call time, so the label follows the current unit
                // setting.
                if (FPConvert.IsMetric)
                {
                    return _isMetricText;
                }
                return _isImperialText;
            }
        }

        public string CalcMethod
        {
            get
            {
                // This is an exact, case-sensitive match, so any other basis, null included, gives
                // the linear label.
                if (Options.CalculationBasis == "Area Heat Loss")
                    return ", NFRC";
                return ", Linear Heat Loss";
            }
        }

        public bool EnableDebugLogging
        {
            get => Options.DebugLevelLogging;
            set => Options.DebugLevelLogging = value;
        }

        public int CategorisedFamilyTypeTotal { get; private set; }

        public int FamilyTypeTotal { get; private set; }

        public int FamilyTypeProgress { get; private set; }

        private void SaveAndClose()
        {
            // Save runs before OnClose so the options are persisted before the owner reacts to the
            // close.
            GAOptions.Instance.Save();

            OnClose?.Invoke();
        }

    }
}
