namespace DorneVex.Objects.SessionLogObjects;

/// <summary>
/// The building's area-weighted U-values per envelope part, to compare with the code.
/// </summary>
public class CodeCompliance
{
    public double floor { get; set; }
    public double wall { get; set; }
    public double roof { get; set; }
    public double glass { get; set; }
}
