/*
 * Gathers a read-only summary of the loaded project for display: the document title and address,
 * the energy model id, and counts of analytical surfaces, spaces, openings, building elements and
 * levels. Every value is read once in the constructor from the shared Building data and
 * StaticInit, so the view model is a snapshot and does not follow later changes to the model. Each
 * count setter raises a property-changed notification so a bound view refreshes.
 */
using System.Linq.Expressions;
using DorneVex;
using ElroRia.Utils;

namespace ElroRia.ViewModel;

public class ProjectDetailsVM : FPViewModelBase
{
    public int              _energyModelId;
    public int              _numberOfSurfaces;
    private int             _numberOfSpaces;
    private int             _numberOfOpenings;
    public int              _numberOfHostElements;
    private int             _totalNumberOfBuildingElements;
    private int             _numberOfLevels;
    
    public string DocumentTitle { get; }
    public string Address       { get; }

    public int EnergyModelId { get => _energyModelId; set
    {
        _energyModelId = value;
        OnPropertyChanged(() => EnergyModelId);
    }}

    public int NumberOfSurfaces { get => _numberOfSurfaces; set
    {
        _numberOfSurfaces = value;
        OnPropertyChanged(() => NumberOfSurfaces);
    }}

    public int NumberOfSpaces { get => _numberOfSpaces; set
    {
        _numberOfSpaces = value;
        OnPropertyChanged(() => NumberOfSpaces);
    }}

    public int NumberOfOpenings { get => _numberOfOpenings; set
    {
        _numberOfOpenings = value;
        OnPropertyChanged(() => NumberOfOpenings);
    }}

    public int NumberOfHostElements { get => _numberOfHostElements; set
    {
        _numberOfHostElements = value;
        OnPropertyChanged(() => NumberOfHostElements);
    }}

    public int TotalNumberOfBuildingElements { get => _totalNumberOfBuildingElements; set
    {
        _totalNumberOfBuildingElements = value;
        OnPropertyChanged(() => TotalNumberOfBuildingElements);
    }}

    public int NumberOfLevels { get => _numberOfLevels; set
    {
        _numberOfLevels = value;
        OnPropertyChanged(() => NumberOfLevels);
    }}
    
    /// <summary>
    /// constructor
    /// </summary>
    public ProjectDetailsVM()
    {
        // DocumentTitle and Address are get-only and assigned here once, so they raise no change
        // notification.
        DocumentTitle            = Building.Project.DocumentTitle;
        Address                  = Building.Project.Address;
        EnergyModelId            = StaticInit.EnergyModelID;
        NumberOfSurfaces         = Building.AnalyticalSurfaces.Count;
        NumberOfSpaces           = Building.AnalyticalSpaces.Count;
        NumberOfOpenings         = Building.AnalyticalOpenings.Count;
        NumberOfHostElements     = Building.BuildingElements.Count;
        // NumberOfHostElements counts only the entries of the BuildingElements collection itself.
        // This total counts whatever GetAllElements returns from that collection, so the two
        // figures may differ.
        TotalNumberOfBuildingElements = Building.BuildingElements.GetAllElements().Count;
        NumberOfLevels              = Building.Levels.Count;
    }
}
