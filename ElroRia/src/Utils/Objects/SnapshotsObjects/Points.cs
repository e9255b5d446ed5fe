/*
 * Four corner points: a bottom and a top edge, each with an origin and an end.
 */
namespace ElroRia.Utils.Objects.SnapshotsObjects;

public class Points
{
    public Point bottomOrigin { get; set; }
    public Point bottomEnd { get; set; }
    public Point topOrigin { get; set; }
    public Point topEnd { get; set; }
}
