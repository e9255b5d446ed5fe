/*
 * Enumerates persisted collection kinds, from excluded materials to facing orientation overrides.
 */
namespace ZenmeTec.Persistance
{
    public enum CollectionType
    {
        ExcludedMaterials,
        FrameMaterials,
        FamilyMaterials,
        OverallUValues,
        UValuesOverride,
        SHGCandVLTValues,
        AreaOverrideValues,
        FacingOrientationOverrideValues
    }
}
