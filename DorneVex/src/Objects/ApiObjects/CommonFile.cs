using DorneVex.Objects.SnapshotsObjects;

namespace DorneVex.Objects.ApiObjects;

/// <summary>
/// Body of a report request to the report service (JSON names); data holds the add-in's own
/// per-surface results.
/// </summary>
public class CommonFile
{
    public string name { get; set; }
    public string report_type { get; set; }
    public string file_engine { get; set; }
    public string file_name { get; set; }
    public string file_id { get; set; }
    public string analysis_type { get; set; }
    public ProjectDetailsSnapshotsObject project_details { get; set; }
    public BuildingManagerSnapshotsObject building_manager { get; set; }
    public DashboardSnapshotObject dashboard { get; set; }
    public object data { get; set; }
}
