/*
 * Glazing counts and area, kept in the session log's glazing part.
 */
namespace DorneVex.Objects.SessionLogObjects;

public class Glazing
{
    public int windows { get; set; }
    public int curtains { get; set; }
    public int panes { get; set; }
    public double area { get; set; }
}
