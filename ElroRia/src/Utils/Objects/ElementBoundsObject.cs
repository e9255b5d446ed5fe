/*
 * Keeps an element together with its axis-aligned bounds and a second box widened by a tolerance
 * that is fixed at construction.
 */
using ElroRia.Model;
using SharpDX;

namespace ElroRia.Utils.Objects
{
    public class ElementBoundsObject
    {
        private readonly float _tolerance;

        public FPMeshElementModel Element
        {
            get
            {
                return _element;
            }
            set
            {
                // Assigning an element recomputes both boxes. The tolerance is subtracted from
                // each component of the minimum and added to each component of the maximum. For
                // example, with 0.1, min (0,0,0) and max (1,2,3) become (-0.1,-0.1,-0.1) and
                // (1.1,2.1,3.1).
                _element = value;
                OriginalBounds = value.GetBounds(0f);
                Bounds = new BoundingBox(OriginalBounds.Minimum - _tolerance, OriginalBounds.Maximum + _tolerance);
            }
        }

        public Vector3 Normal { get; set; }

        public OrientedBoundingBox OrientedBounds { get; private set; }

        public BoundingBox Bounds { get; private set; }
        public BoundingBox OriginalBounds { get; private set; }

        private FPMeshElementModel _element;

        public ElementBoundsObject(float tolerance = 0f)
        {
            _tolerance = tolerance;
        }
    }
}
