/*
 * Builds the glass-database panel from the building's project, loading the data for each sub-view
 * model once and tracking which one is active.
 */
using DorneVex.Base;
using ElroRia.Utils.BuildingAnalyze;
using GlassDatabase.viewModel;

namespace CyreNia.ViewModel;

public class GlassDatabaseVM : ElroRia.ViewModel.GlassDatabaseVM
{
    protected override void InitGlassDatabase()
    {
        Linc = new LincVM(Building.Project);
        SurfaceFix = new SurfaceFixVM(Building.Project);
        // Setting the flag here stops ViewModelActivated from calling GetData again for the same
        // instance.
        _lincLoaded = true;
        Linc.GetData();
        // Surface fix is enabled only when surfaces with glazing are selected.
        IsSurfaceFixEnabled = AreSurfacesWithGlazingSelected();
    }

    public override void ViewModelActivated(ViewModelBase selectedVM)
    {
        if (selectedVM is LincVM linc)
        {
            if (!_lincLoaded)
            {
                _lincLoaded = true;
                linc.GetData();
            }
            IsSurfaceFixActive = false;
        }

        // Surface-fix values are initialised on its first activation only. Activating either view
        // sets IsSurfaceFixActive to match.
        if (selectedVM is SurfaceFixVM surfaceFix)
        {
            if (!_surfaceFixLoaded)
            {
                _surfaceFixLoaded = true;
                surfaceFix.InitValues(); 
            }
            IsSurfaceFixActive = true;
        }
    }
}
