namespace DorneVex.Model.Persistence;

/// <summary>
/// Overall U-value of one glazed unit with the areas and weighted optical values behind it.
/// </summary>
public class PanelData
{
    public double UValue { get; set; }
    public double GlazedArea { get; set; }
    public double SolidArea { get; set; }
    public double FrameArea { get; set; }
    public double FramePercentage { get; set; }
    public double TotalArea { get; set; }
    public double SHGC { get; set; }
    public double VLT { get; set; }
}
