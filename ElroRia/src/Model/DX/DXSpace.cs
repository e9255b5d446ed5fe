/*
 * One exported analytical space with its size and the ids of its bounding surfaces.
 */
using System.Collections.Generic;

namespace ElroRia.Model.DX
{
    public class DXSpace : DXElement
    {
        public string SpaceName { get; set; }
        public double Area { get; set; }
        public double Height { get; set; }
        public double Volume { get; set; }
        public List<int> SurfacesIds { get; set; } = new List<int>();
    }
}
