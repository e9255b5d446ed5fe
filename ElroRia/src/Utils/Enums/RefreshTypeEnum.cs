/*
 * Kinds of refresh, from None (0) to HardRefresh (3); None is the default.
 */
namespace ElroRia.Utils.Enums
{
    public enum RefreshTypeEnum
    {
        None,
        Auto,
        SoftRefresh,
        HardRefresh,
        // Names the add-ins use for the same refreshes: the automatic choice, which detects the
        // kind of refresh the document changes need, and the two kinds themselves.
        Automatic = Auto,
        Default = Auto,
        Current = Auto,
        FullEnergyModel = Auto,
        Soft = SoftRefresh,
        Hard = HardRefresh,
        LightWeightEnergyModel = HardRefresh,
        Full = HardRefresh
    }
}
