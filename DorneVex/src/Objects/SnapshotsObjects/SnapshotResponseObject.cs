namespace DorneVex.Objects.SnapshotsObjects;

/// <summary>
/// The report service's answer to a snapshot: the id of the created report, its name and date.
/// </summary>
public class SnapshotResponseObject
{
    public string _id { get; set; }
    public string name { get; set; }
    public string date { get; set; }
}
