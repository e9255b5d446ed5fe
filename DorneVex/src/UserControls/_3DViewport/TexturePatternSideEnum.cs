namespace DorneVex.UserControls._3DViewport;

/// <summary>
/// Which extent of a mesh's bounds (smallest, middle or largest) one texture tile spans.
/// </summary>
public enum TexturePatternSideEnum
{
    Small,
    Medium,
    Large
}
