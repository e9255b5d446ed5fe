namespace DorneVex.Objects.SnapshotsObjects;

/// <summary>
/// Project information of a report snapshot (JSON names of the report service).
/// </summary>
public class ProjectDetailsSnapshotsObject
{
    public double true_north { get; set; }
    public bool is_metric { get; set; }
    public double latitude { get; set; }
    public double longitude { get; set; }
    public double time_zone { get; set; }
    public string project_name { get; set; }
    public string project_address { get; set; }
    public string project_number { get; set; }
    public string project_status { get; set; }
    public string project_issue_date { get; set; }
    public string client_name { get; set; }
    public string building_name { get; set; }
}
