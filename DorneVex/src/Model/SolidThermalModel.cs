namespace DorneVex.Model;

/// <summary>
/// Thermal values of an opaque element type (wall, floor, roof).
/// </summary>
public class SolidThermalModel
{
    public string FamilyName { get; set; }
    public string TypeName { get; set; }
    public double UValue { get; set; }
    public double RValue { get; set; }
    public double ThermalMass { get; set; }
    public double Absorbtance { get; set; }
    public double Roughness { get; set; }
}
