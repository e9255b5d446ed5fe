/*
 * Caches, per panel face id, each edge index's curve loops and a solid extruded from them by
 * EXTRUSION_OFFSET along a given normal.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ZenmeTec.Model
{
    public class PanelEdgeGeometry
    {
        private const double EXTRUSION_OFFSET = 0.5;
        public PanelEdgeGeometry(int id)
        {
            Id = id;
            Solids = new Dictionary<int, Solid>();
            CurveLoops = new Dictionary<int,List<CurveLoop>>();
        }

        public int Id { get; private set; }
        public Dictionary<int, Solid> Solids { get; }
        public Dictionary<int, List<CurveLoop>> CurveLoops { get; }

        /// <summary>
        /// Both dictionaries use Add, so repeating an index throws ArgumentException; callers must
        /// check first.
        /// </summary>
        internal void AddCurves(int index, List<CurveLoop> curves, XYZ normal)
        {
            this.CurveLoops.Add(index, curves);
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(curves, normal, EXTRUSION_OFFSET);
            Solids.Add(index, solid);
        }
    }
}
