/*
 * Building-wide figures held in the session log record's dashboard part, JSON names.
 */
namespace DorneVex.Objects.SessionLogObjects;

public class Dashboard
{
    public double glazing { get; set; }
    public double uval { get; set; }
    public double solarload { get; set; }
    public double daylighting { get; set; }
}
