using DorneVex.Enums;

namespace DorneVex.Model.CacheModels;

/// <summary>
/// The application settings kept in the local cache. IsMetric null means the units follow the
/// host document.
/// </summary>
public class ApplicationSettingsCacheModel
{
    public bool? IsMetric { get; set; }
    public float BoundingBoxesTolerance { get; set; }
    public int MinimumRenderCount { get; set; }
    public int OrientationFixTolerance { get; set; }
    public bool UseOrientationTolerance { get; set; }
    public EndPointEnum EndPoint { get; set; }
    public LoggerSettingsEnum LoggerSettings { get; set; }
    public OrientationFixEnum OrientationFixType { get; set; }
    public WindowSettingsEnum WindowSettings { get; set; }
}
