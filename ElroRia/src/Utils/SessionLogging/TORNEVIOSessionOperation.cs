/*
 * Session operations of the analysis add-ins, logged by name through
 * FpSessionLoggingUtils.AddSessionOperation.
 */
namespace ElroRia.Utils.SessionLogging
{
    public enum TORNEVIOSessionOperation
    {
        BuildingRefresh,
        SolarLoadAnalysis
    }
}
