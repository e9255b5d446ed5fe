namespace DorneVex.Model;

/// <summary>
/// Thermal and optical values of a glass as the glass database service sends them; the property
/// names are the JSON names.
/// </summary>
public class GlassThermalModel
{
    public string name { get; set; }
    public string description { get; set; }
    public string opening_type { get; set; }
    public double uv { get; set; }
    public List<Shgc> shgc { get; set; }
    public double vlt { get; set; }
}
