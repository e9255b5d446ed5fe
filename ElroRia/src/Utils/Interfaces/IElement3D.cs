/*
 * Contract for objects that add their own geometry to a ViewportDXUC 3D viewport.
 */
using DorneVex.UserControls._3DViewport;

namespace ElroRia.Utils.Interfaces
{
    public interface IElement3D
    {
        void AddToViewer3D(ViewportDXUC viewport);
    }
}
