using DorneVex.Enums;

namespace DorneVex.Model;

/// <summary>
/// Compass orientation of a surface: the bearing in degrees clockwise from north and its sector of
/// the 16-point compass (each 22.5° wide, centred on its direction). Roofs and floors face the
/// Zenith; Undecided is used until a surface's facing is known.
/// </summary>
public class Orientation
{
    static readonly string[] ShortNames = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };
    static readonly string[] Names =
    {
        "North", "North North East", "North East", "East North East", "East", "East South East", "South East", "South South East",
        "South", "South South West", "South West", "West South West", "West", "West North West", "North West", "North North West"
    };

    public Orientation() { }

    /// <summary>
    /// The orientation of a bearing; any angle is first brought into [0, 360).
    /// </summary>
    public Orientation(double angleToNorth)
    {
        AngleToNorth = (angleToNorth % 360 + 360) % 360;
        Number = (OrientationEnum)((int)Math.Floor(AngleToNorth / 22.5 + 0.5) % 16);
    }

    public OrientationEnum Number { get; set; }

    public double AngleToNorth { get; set; }

    bool IsCompass => Number >= OrientationEnum.N && Number <= OrientationEnum.NNW;

    public string Name => IsCompass ? Names[(int)Number] : Number.ToString();

    public string ShortString => IsCompass ? ShortNames[(int)Number] : Number.ToString();

    /// <summary>
    /// Turns a compass orientation clockwise by the given degrees; Zenith and Undecided stay as they are.
    /// </summary>
    public static Orientation operator +(Orientation orientation, double degrees) =>
        orientation.IsCompass ? new Orientation(orientation.AngleToNorth + degrees) : new Orientation { Number = orientation.Number, AngleToNorth = orientation.AngleToNorth };

    public static Orientation operator -(Orientation orientation, double degrees) => orientation + -degrees;
}
