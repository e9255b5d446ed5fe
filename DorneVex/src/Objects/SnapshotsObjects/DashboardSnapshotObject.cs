namespace DorneVex.Objects.SnapshotsObjects;

/// <summary>
/// Building-wide results of a report snapshot (JSON names of the report service).
/// </summary>
public class DashboardSnapshotObject
{
    public double percentage_glazing { get; set; }
    public double heat_gain { get; set; }
    public double daylighting { get; set; }
    public double percentage_shading { get; set; }
    public double u_value { get; set; }
}
