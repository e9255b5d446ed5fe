using System.Windows.Media;

namespace DorneVex.Model;

/// <summary>
/// Display material of a face: faces are grouped by MaterialId, MaterialOpacity is a transparency
/// percentage (0 = opaque) and MaterialTexture the path of a texture image.
/// </summary>
public class FPMaterialModel
{
    public int MaterialId { get; set; }
    public string MaterialName { get; set; }
    public Color MaterialColor { get; set; }
    public int MaterialOpacity { get; set; }
    public string MaterialTexture { get; set; }
}
