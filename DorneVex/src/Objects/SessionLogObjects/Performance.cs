/*
 * The uval, shg and vlt values of one GlassAssembly entry.
 */
namespace DorneVex.Objects.SessionLogObjects;

public class Performance
{
    public double uval { get; set; }
    public double shg { get; set; }
    public double vlt { get; set; }
}
