namespace DorneVex.Model;

/// <summary>
/// Solar heat gain coefficient at an angle of incidence in degrees (0 = normal incidence).
/// </summary>
public class Shgc
{
    public int angle { get; set; }
    public double value { get; set; }
}
