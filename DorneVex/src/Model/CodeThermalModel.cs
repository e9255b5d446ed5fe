namespace DorneVex.Model;

/// <summary>
/// An energy code of the regional codes service (JSON names): the highest U-values it allows per
/// envelope part (null when the code sets none) and the glazing percentage.
/// </summary>
public class CodeThermalModel
{
    public string type { get; set; }
    public string name { get; set; }
    public string year { get; set; }
    public string usage { get; set; }
    public double? roof { get; set; }
    public double? floor { get; set; }
    public double? wall { get; set; }
    public double? glass { get; set; }
    public int percent_glazing { get; set; }
}
