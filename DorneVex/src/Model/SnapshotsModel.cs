using DorneVex.Objects.SnapshotsObjects;

namespace DorneVex.Model;

/// <summary>
/// A report snapshot of the current building before it is sent to the report service.
/// </summary>
public class SnapshotsModel
{
    public string Name { get; set; }
    public string FileId { get; set; }
    public string FileName { get; set; }
    public string ReportType => "plugin";
    public string FileEngine => "revit";
    public BuildingManagerSnapshotsObject BuildingManager { get; set; }
    public ProjectDetailsSnapshotsObject ProjectDetails { get; set; }
    public DashboardSnapshotObject Dashboard { get; set; }
    public object SurfacesData { get; set; }
}
