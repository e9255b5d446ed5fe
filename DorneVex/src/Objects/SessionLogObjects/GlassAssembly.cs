namespace DorneVex.Objects.SessionLogObjects;

/// <summary>
/// One glazing type of the building: its analytical properties, count, area and performance.
/// </summary>
public class GlassAssembly
{
    public string analytical_property_name { get; set; }
    public string symbol { get; set; }
    public string type { get; set; }
    public Performance performance { get; set; }
    public int count { get; set; }
    public double area { get; set; }
}
