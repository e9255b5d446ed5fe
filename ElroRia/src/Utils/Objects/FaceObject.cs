/*
 * Describes one face as a list of 3D points plus its material.
 */
using DorneVex.Model;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElroRia.Utils.Objects
{
    public class FaceObject
    {
        public List<Point3D> Points { get; set; }

        public FPMaterialModel Material { get; set; }
    }
}
