/*
 * One exported building element with its hosted children. ElementInfoTag holds the kind-specific
 * info tag (wall, curtain system, floor, roof) as a JObject, the form in which it comes back from
 * the cache file, so ElementFactory reads it the same way right after an export.
 */
using System.Collections.Generic;
using ElroRia.Utils.Enums;
using Newtonsoft.Json.Linq;

namespace ElroRia.Model.DX
{
    public class DXBuildingElement : DXElement
    {
        private object _elementInfoTag;

        public DXElementFunctionEnum Function { get; set; }
        public bool IsRoomBounding { get; set; }
        public DXProperties Properties { get; set; }
        public List<DXBuildingElement> Children { get; set; } = new List<DXBuildingElement>();

        public object ElementInfoTag
        {
            get => _elementInfoTag;
            set => _elementInfoTag = value is null or JToken ? value : JObject.FromObject(value);
        }
    }
}
