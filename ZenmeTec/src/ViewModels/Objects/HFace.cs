/*
 * Adds material id, name, colour, opacity and a highlight flag to a face's vertex and index lists.
 */
using System.Windows.Media;

namespace ZenmeTec.ViewModels.Objects
{
    internal class HFace : HGeometry
    {
        public int MaterialId { get; set; }

        public string MaterialName { get; set; }

        public Color MaterialColour { get; set; }

        public int MaterialOpacity { get; set; }


        public bool Highlighted { get; set; }
    }
}
