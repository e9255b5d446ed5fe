/*
 * Builds a window opening inside a wall surface mesh so that its area approaches a requested
 * percentage of the surface area. Find resets the search state, derives a reference opening by
 * pulling the surface vertices toward its bounding-box centre, then GetFirstOpening estimates a
 * height from area divided by width and cuts that reference opening. CheckForGlazing refines a
 * candidate by repeatedly growing or shrinking it through IncreaseOpening and DecreaseOpening,
 * each time re-cutting the reference opening. The fields _increasing, _resizeFactor and count
 * carry that refinement state between calls, so Find must run first to reset them.
 */
using ValviTro.Utils.Enums;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ElroRia.Utils;
using DorneVex.Extensions;
using SharpDX;

namespace ValviTro.Utils
{
    public class GlazingCreator
    {
        /// <summary>
        /// Reference opening at 95% of the surface; every later candidate is cut from this mesh, so
        /// it bounds how far an opening can grow.
        /// </summary>
        MeshGeometry3D _initialOpening;
        MeshGeometry3D _surfaceWithoutOpening;
        double _cillHeight;

        /// <summary>
        /// Direction of the last refinement step; a change of direction shrinks the step size.
        /// </summary>
        bool _increasing;

        public GlazingCreator() { }


        public MeshGeometry3D Find(MeshGeometry3D surfaceWithoutOpening, double percentageGlazing, double cillHeight, GlazingCreationEnum creationPriority)
        {
            _increasing = false;
            _resizeFactor = 1;
            // The stored cill height is this argument divided by 0.3048, and that scaled value is
            // what each GetCillHeight call receives.
            _cillHeight = cillHeight / 0.3048;
            count = 0;
            _surfaceWithoutOpening = surfaceWithoutOpening;


            // Scales the opening so its area is 95% of the surface; see CreateInitialOpening for
            // how 95 becomes a vertex offset.
            _initialOpening = CreateInitialOpening(95);
    
            return GetFirstOpening( percentageGlazing,  creationPriority);
        }



        /// <summary>
        /// Recursive search that takes a candidate closer to the target percentage. Each call
        /// either returns or recurses once, ending when the percentage is within 0.05 of the target
        /// or on the 20th call since the last Find. The step starts at _resizeFactor and is divided
        /// by ten whenever the direction flips: after Find the first increase uses 0.1, and a later
        /// switch to decreasing uses 0.01.
        /// </summary>
        private MeshGeometry3D CheckForGlazing(MeshGeometry3D opening, double percentageGlazing) 
        {
            // Caps recursion depth; the opening reached at the 20th call is returned even if it
            // misses the target.
            count++;
            if (count == 20)
                return opening;

            // Both areas are cast to float, so the ratio is computed in single precision before
            // scaling to percent.
            float percentageOpening = (float)opening.GetArea() / (float)_surfaceWithoutOpening.GetArea() * 100;
            double cillHeightOpening = opening.GetCillHeight(_cillHeight);


            if (percentageOpening.AlmostEqual((float)percentageGlazing, 0.05f))
                return opening;

            if (percentageOpening < percentageGlazing)
            {

                if (!_increasing)
                {
                    _increasing = true;
                    _resizeFactor /= 10;
                }

                IncreaseOpening(opening, _resizeFactor, out double cill, out double height);

                // The new candidate is cut from the reference opening, not from the current one,
                // so only the computed cill and height carry over.
                return CheckForGlazing(_initialOpening.CutMehGeometry(cill, height), percentageGlazing);
            }
            

            if (_increasing)
            {
                _increasing= false;
                _resizeFactor /= 10;
            }
            DecreaseOpening(opening, _resizeFactor, out double cill1, out double height1);

            return CheckForGlazing(_initialOpening.CutMehGeometry(cill1, height1), percentageGlazing);

        }


        /// <summary>
        /// Computes the cill and height for a larger opening, growing upward first and sending any
        /// growth that would pass the reference top downward instead. Returns false only when the
        /// opening already spans the reference from top to bottom.
        /// </summary>
        private bool IncreaseOpening(MeshGeometry3D openingGeometry, double increase, out double cill, out double height) 
        {
            // The top already touches the reference top, so any growth has to go downward.
            if (openingGeometry.Highest().AlmostEqual(_initialOpening.Highest(), 0.0001f))
            {
                if (openingGeometry.Lowest().AlmostEqual(_initialOpening.Lowest(), 0.0001f))
                {
                    cill = openingGeometry.GetCillHeight(_cillHeight) - _initialOpening.Lowest();
                    height = _initialOpening.GetHeight();
                    return false;
                }
                else 
                {
                    // Growing down past the reference bottom is clamped to the full reference
                    // height.
                    if (openingGeometry.Lowest() - increase < _initialOpening.Lowest())
                    {
                        cill = openingGeometry.GetCillHeight(_cillHeight) - _initialOpening.Lowest();
                        height = _initialOpening.GetHeight();
                        return true;
                    }
                    else { 
                        cill = openingGeometry.GetCillHeight(_cillHeight) - increase;
                        height = openingGeometry.GetHeight() + increase;
                        return true;
                    }
                }

            }
            else
            {
                // Part of the step fits below the reference top; the remainder, difference, is
                // applied downward.
                if (openingGeometry.Highest() + increase > _initialOpening.Highest())
                {
                    float heightDifference = _initialOpening.Highest() - openingGeometry.Highest();
                    double difference = increase - heightDifference;

                    if (openingGeometry.Lowest() - _initialOpening.Lowest() < difference)
                    {
                        cill = openingGeometry.GetCillHeight(_cillHeight) - _initialOpening.Lowest();
                        height = _initialOpening.GetHeight();
                        return true;
                    }
                    else
                    {
                        cill = openingGeometry.GetCillHeight(_cillHeight) - difference;
                        height = _initialOpening.GetHeight() - cill;
                        return true;
                    }
                }
                else
                {
                    // Room remains above, so the opening keeps the surface cill and simply gains
                    // the full step in height.
                    cill = _surfaceWithoutOpening.GetCillHeight(_cillHeight);
                    height = openingGeometry.GetHeight() + increase;
                    return true;
                }
            }
        }

        /// <summary>
        /// Computes the cill and height for a smaller opening, never going below zero height.
        /// Returns false when the full step would remove all of the height.
        /// </summary>
        private bool DecreaseOpening(MeshGeometry3D openingGeometry, double decrease, out double cill, out double height) 
        {
            if (openingGeometry.GetHeight() - decrease <= 0)
            {
                cill = _surfaceWithoutOpening.GetCillHeight(_cillHeight);
                height = 0;

                return false;
            }

            // When the step would lift the bottom past the cill, only the part beyond the gap
            // between the cill and the bottom (difference) is taken off the height.
            if (openingGeometry.Lowest() + decrease > openingGeometry.GetCillHeight(_cillHeight))
            {
                double heightDifference = _cillHeight - openingGeometry.Lowest();
                double difference = decrease - heightDifference;
                if (openingGeometry.GetHeight() - difference <= 0)
                {
                    cill = openingGeometry.GetCillHeight(_cillHeight);
                    height = 0;
                    return true;
                }
                else { 
                    cill = openingGeometry.GetCillHeight(_cillHeight);
                    height = openingGeometry.GetHeight() - difference;
                    return true;
                }

            }
            else if (openingGeometry.Lowest() + decrease > openingGeometry.GetCillHeight(_cillHeight))
            {
                cill = openingGeometry.GetCillHeight(_cillHeight);
                height = openingGeometry.GetHeight() + decrease;
                return true;
            }
            else
            {
                cill = _surfaceWithoutOpening.GetCillHeight(_cillHeight);
                height = openingGeometry.GetHeight() - decrease;

                return true;
            }


        }


        /// <summary>
        /// Estimates the first candidate in one step: with surface area 12, a 40% target and
        /// reference width 4, height = 12 × 40 / 100 / 4 = 1.2. If that height plus the cill
        /// exceeds the reference height, the priority decides which value gives way. Priority
        /// values other than the two handled fall through to the plain cut.
        /// </summary>
        private MeshGeometry3D GetFirstOpening(double percentageGlazing, GlazingCreationEnum creationPriority) 
        {
            // A 95% target is exactly the reference opening, so no cut is needed.
            if (percentageGlazing == 95)
                return _initialOpening;


            double height = _surfaceWithoutOpening.GetArea() * percentageGlazing / 100 / _initialOpening.GetWidth();
            double cillHeightSurface = _surfaceWithoutOpening.GetCillHeight(_cillHeight);

            double maxOpeningHeight = _initialOpening.GetHeight();

            if (height + _cillHeight > maxOpeningHeight)
            {
                if (creationPriority == GlazingCreationEnum.Height)
                {
                    // Height priority keeps the height and lowers the cill by however far the
                    // opening would stick out above the reference top; the NaN height is passed to
                    // CutMehGeometry unchanged.
                    double cillFinalValue = height + cillHeightSurface - _initialOpening.Positions.Max(i => i.Y);
                       
                    return _initialOpening.CutMehGeometry(cillHeightSurface - cillFinalValue, double.NaN);
                }
                else if (creationPriority == GlazingCreationEnum.CillHeight)
                {
                    double height2 = _initialOpening.Positions.Max(i => i.Y) - cillHeightSurface;
                    // Cill priority keeps the cill and uses whatever height remains up to the
                    // reference top; null is returned if the cill is at or above that top.
                    if (height2 <= 0)
                        return null;
                    return _initialOpening.CutMehGeometry(cillHeightSurface, height2);
                }

            }

            return _initialOpening.CutMehGeometry(cillHeightSurface, height);
        }


        /// <summary>
        /// Moves every vertex along its line to the bounding-box centre by 1 − √(p/100) of its
        /// distance, which scales distances from the centre by √(p/100) and the area of a flat
        /// surface by p/100. For p = 95 the factor is about 0.025. Positions and indices are copied
        /// into new collections, so the source surface mesh is not modified.
        /// </summary>
        private MeshGeometry3D CreateInitialOpening(double percentageGlazing) 
        {
            MeshGeometry3D initialSurface = new MeshGeometry3D();
            initialSurface.Positions = new Vector3Collection(_surfaceWithoutOpening.Positions.ToList());
            initialSurface.Indices = new IntCollection(_surfaceWithoutOpening.Indices.ToList());


           
            var bbox = initialSurface.Bound;
            List<SharpDX.Vector3 > vertices = new List<SharpDX.Vector3>();
            foreach (var v in initialSurface.Positions)
            {
                float factor = 1 - (float)Math.Sqrt(percentageGlazing/100);
                float distance = SharpDX.Vector3.Distance(v, bbox.Center) * factor;
                var direction = v.DirectionTo(bbox.Center);
                direction.Normalize();
                var newVertex =new SharpDX.Vector3(v.X - direction.X * distance, v.Y - direction.Y * distance, v.Z - direction.Z * distance);
                vertices.Add(newVertex);
               
            }


            var newSurface = new MeshGeometry3D();
            newSurface.Positions = new Vector3Collection(vertices);
            newSurface.Indices = initialSurface.Indices;

            return newSurface;
        }



        /// <summary>
        /// Current step size for CheckForGlazing; Find resets it to 1.
        /// </summary>
        private double _resizeFactor;
        /// <summary>
        /// Number of CheckForGlazing calls since the last Find.
        /// </summary>
        int count;
    }
}
