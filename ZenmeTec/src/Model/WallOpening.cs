/*
 * Links a family instance's element id to its planar faces, both initially null.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ZenmeTec.Model
{
    class WallOpening
    {
        public ElementId FamilyInstanceId { get; set; }

        public List<PlanarFace> PlanarFaces { get; set; }

        public WallOpening() { }
    }
}
