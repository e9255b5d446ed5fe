namespace DorneVex.Objects.SessionLogObjects;

/// <summary>
/// The energy code of the session's building: its name and U-value limits.
/// </summary>
public class Code
{
    public string name { get; set; }
    public double floor { get; set; }
    public double wall { get; set; }
    public double roof { get; set; }
    public double glass { get; set; }
}
