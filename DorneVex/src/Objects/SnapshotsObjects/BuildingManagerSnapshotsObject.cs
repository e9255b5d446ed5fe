namespace DorneVex.Objects.SnapshotsObjects;

/// <summary>
/// Building use and site of a report snapshot (JSON names of the report service): hours and months
/// of use as [from, to], the seven week days in use.
/// </summary>
public class BuildingManagerSnapshotsObject
{
    public int[] time { get; set; }
    public List<bool> days { get; set; }
    public int[] months { get; set; }
    public double lat { get; set; }
    public double lng { get; set; }
    public double location_settings { get; set; }
    public int terrain_type { get; set; }
    public double maintenance_factor { get; set; }
    public string building_use { get; set; }
}
