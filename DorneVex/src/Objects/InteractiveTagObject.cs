namespace DorneVex.Objects;

/// <summary>
/// Tag of a 3D element; IsInteractive tells whether the element answers to the mouse.
/// </summary>
public class InteractiveTagObject
{
    public bool IsInteractive { get; set; }
}
