/*
 * One exported building element with its hosted children. ElementInfoTag holds the kind-specific
 * info tag (wall, curtain system, floor, roof), which comes back from the cache as a JObject.
 */
using System.Collections.Generic;
using ElroRia.Utils.Enums;

namespace ElroRia.Model.DX
{
    public class DXBuildingElement : DXElement
    {
        public DXElementFunctionEnum Function { get; set; }
        public bool IsRoomBounding { get; set; }
        public DXProperties Properties { get; set; }
        public List<DXBuildingElement> Children { get; set; } = new List<DXBuildingElement>();
        public object ElementInfoTag { get; set; }
    }
}
