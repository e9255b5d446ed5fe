/*
 * Base of the exported elements that have geometry: an id, the category number and the faces.
 */
using System.Collections.Generic;
using ElroRia.Utils.Objects;

namespace ElroRia.Model.DX
{
    public class DXElement
    {
        public Id Id { get; set; }
        public int CategoryId { get; set; }
        public List<DXFace> Faces { get; set; } = new List<DXFace>();
    }
}
