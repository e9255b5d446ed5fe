/*
 * Creates a glass-database synchronizer at construction and runs it straight away, removing all
 * glasses first.
 */
using ElroRia.ViewModel;
using GlassDatabase.tools;

namespace CyreNia.ViewModel;

public class GlassDbSynchronizerVM : FPViewModelBase
{
    #region Properties

    public GlassDbSynchronizer GlassDbSynchronizer { get; }

    #endregion

    #region Constructor

    public GlassDbSynchronizerVM(bool forceSync = false)
    {
        GlassDbSynchronizer = new GlassDbSynchronizer(Logger);

        //Remove all glasses so only right bundle is used
        GlassDbSynchronizer.RemoveAllGlasses("ElroRiaPremium.bundle");

        // When forceSync is true, the flag is passed on to the construction XML sync.
        GlassDbSynchronizer.SyncConstructionXml(forceSync);
    }

    #endregion
}
