/*
 * Edits the active Revit document's energy analysis settings through a dialog view model. The
 * constructor reads analysis mode, perimeter division, creation phase, ground level and surface
 * resolution into bindable properties. AcceptSettingsChanges writes them back. The resolution is
 * the only value sent through the transaction queue, and only when it has been changed. Each
 * selection setter also refreshes the warning flag that goes with it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using DorneVex;
using DorneVex.Base;
using DorneVex.Utils.Command;
using Common_Revit;
using Common_Revit.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CyreNia.ViewModel;

public class EnergyModelSettingsVM : ViewModelBase
{
    #region Properties

    private readonly EnergyDataSettings _energyDataSettings;
    private readonly RevitTransactionManager _transaction;
    /// <summary>
    /// Set by the CurrentResolution setter on any real change and read only in
    /// AcceptSettingsChanges.
    /// </summary>
    private bool _surfaceResolutionChanged;
    private List<AnalysisMode> _analysisModes;
    private AnalysisMode _selectedAnalysisMode;
    private bool _analysisModeWarningEnabled;
    private string _selectedDividePerimeter;
    private bool _dividePerimeterWarningEnabled;
    private Phase _selectedCreationPhase;
    private Level _selectedLevel;
    private double _currentResolution;

    public List<AnalysisMode> AnalysisModes
    {
        get => _analysisModes;
        set { _analysisModes = value; OnPropertyChanged(() => AnalysisModes); }
    }
    public AnalysisMode SelectedAnalysisMode
    {
        get => _selectedAnalysisMode;

        set
        {
            _selectedAnalysisMode = value;
            OnPropertyChanged(() => SelectedAnalysisMode);
            
            // The warning shows for every mode except ConceptualMassesAndBuildingElements.
            AnalysisModeWarningEnabled = SelectedAnalysisMode != AnalysisMode.ConceptualMassesAndBuildingElements;
        }
    }
    public bool AnalysisModeWarningEnabled
    {
        get => _analysisModeWarningEnabled;
        set { _analysisModeWarningEnabled = value; OnPropertyChanged(() => AnalysisModeWarningEnabled); }
    }
    /// <summary>
    /// Bound as strings; only the exact text "True" maps to true when the settings are written
    /// back.
    /// </summary>
    public List<string> DividePerimeter { get; }
    public string SelectedDividePerimeter
    {
        get => _selectedDividePerimeter;

        set
        {
            _selectedDividePerimeter = value;
            OnPropertyChanged(() => SelectedDividePerimeter);

            DividePerimeterWarningEnabled = SelectedDividePerimeter == "True";
        }
    }
    public bool DividePerimeterWarningEnabled
    {
        get => _dividePerimeterWarningEnabled;
        set { _dividePerimeterWarningEnabled = value; OnPropertyChanged(() => DividePerimeterWarningEnabled); }
    }
    public List<Phase> CreationPhases { get; }
    public Phase SelectedCreationPhase
    {
        get => _selectedCreationPhase;
        set { _selectedCreationPhase = value; OnPropertyChanged(() => SelectedCreationPhase); }
    }
    public List<Level> Levels { get; }
    public Level SelectedLevel
    {
        get => _selectedLevel;
        set { _selectedLevel = value; OnPropertyChanged(() => SelectedLevel); }
    }
    /// <summary>
    /// Bounds and default for the resolution in the unit that RevitConvert gives for Length.
    /// </summary>
    public double MinimumResolution => 76.2;
    public double MaximumResolution => 3048;
    public double DefaultResolution => 304.8;
    public double CurrentResolution
    {
        get => _currentResolution;
        set
        {
            // Assigning the stored value again does not mark the resolution as changed. The
            // constructor's assignment counts as a change whenever the converted value differs
            // from zero.
            if (_currentResolution == value)
                return;

            _surfaceResolutionChanged = true;
            _currentResolution = value;
            OnPropertyChanged(() => CurrentResolution);
        }
    }
    /// <summary>
    /// Each read builds a new command instance around AcceptSettingsChanges.
    /// </summary>
    public ICommand OkCommand => new DelegateCommand(AcceptSettingsChanges);
    public ICommand SetDefaultResolutionCommand => new DelegateCommand(() => CurrentResolution = DefaultResolution);

    #endregion

    #region Constructor

    public EnergyModelSettingsVM(RevitTransactionManager transaction)
    {
        _transaction = transaction;
        var doc = StaticRevitData.Application.ActiveUIDocument.Document;
        _energyDataSettings = EnergyDataSettings.GetFromDocument(doc);

        // Every AnalysisMode value is offered, in the order Enum.GetValues returns them.
        AnalysisModes = Enum.GetValues(typeof(AnalysisMode)).Cast<AnalysisMode>().ToList();
        SelectedAnalysisMode = _energyDataSettings.AnalysisType;
        // The setter above has already set this flag; the line repeats the same condition.
        AnalysisModeWarningEnabled = SelectedAnalysisMode != AnalysisMode.ConceptualMassesAndBuildingElements;

        DividePerimeter = new List<string> { "True", "False" };
        SelectedDividePerimeter = _energyDataSettings.DividePerimeter ? "True" : "False";
        DividePerimeterWarningEnabled = SelectedDividePerimeter == "True";

        CreationPhases = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(Phase))).Cast<Phase>().ToList();
        // Ids are compared by integer value. If no phase matches, the selection stays null and OK
        // leaves ProjectPhase as it is.
        SelectedCreationPhase = CreationPhases.FirstOrDefault(i => i.Id.IntegerValue == _energyDataSettings.ProjectPhase.IntegerValue);
        // Levels are sorted by elevation, lowest first, for the picker.
        Levels = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(Level))).Cast<Level>().OrderBy(e => e.Elevation).ToList();
        SelectedLevel = Levels.FirstOrDefault(i => i.Id.IntegerValue == _energyDataSettings.GroundPlane.IntegerValue);

        //Resolution
        var p = _energyDataSettings.get_Parameter(BuiltInParameter.ENERGY_SETTINGS_ANALYTICAL_SURFACE_RESOLUTION);

        // If the parameter is missing, CurrentResolution stays 0 and the changed flag stays false.
        if (p is not null)
        {
            CurrentResolution = RevitConvert.ConvertFromInternalUnits(p.AsDouble(), DorneVex_22.Enums.RevitUnitType.Length);
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Mode and perimeter division are always written. Phase and level are written only when a
    /// selection exists.
    /// </summary>
    private void AcceptSettingsChanges()
    {
        _energyDataSettings.AnalysisType = SelectedAnalysisMode;
        _energyDataSettings.DividePerimeter = SelectedDividePerimeter == "True";

        if (SelectedCreationPhase is not null)
        {
            _energyDataSettings.ProjectPhase = SelectedCreationPhase.Id;
        }

        if (SelectedLevel is not null)
        {
            _energyDataSettings.GroundPlane = SelectedLevel.Id;
        }

        if (_surfaceResolutionChanged)
        {
            // The resolution write is queued for later execution instead of being done here.
            SetSurfaceResolutionValue();
        }
    }

    private void SetSurfaceResolutionValue()
    {
        // The lambda reads CurrentResolution when the queued transaction runs, not when it is
        // queued.
        _transaction.AddToTransactionQueue(new RevitTransaction("Set Analytical Surface Resolution parameter", (uiapp) =>
        {
            var p = _energyDataSettings.get_Parameter(BuiltInParameter.ENERGY_SETTINGS_ANALYTICAL_SURFACE_RESOLUTION);

            var res = RevitConvert.ConvertToInternalUnits(CurrentResolution, DorneVex_22.Enums.RevitUnitType.Length);

            //set parameter only if it is actually assigned
            if (p is not null && p.HasValue)
            {
                // A failure to set the parameter is logged, and the transaction lambda returns
                // normally.
                try
                {
                    p.Set(res);
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }));
    }
    #endregion
}
