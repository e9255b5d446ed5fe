namespace DorneVex.Model;

/// <summary>
/// Analytical properties given to one family symbol; entries are matched on SymbolId.
/// </summary>
public class FPPropertyModel
{
    public int SymbolId { get; set; }
    public int ElementId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public double UValue { get; set; }
    public double Transmittance { get; set; }
    public double SolarHeatGainCoeff { get; set; }
}
