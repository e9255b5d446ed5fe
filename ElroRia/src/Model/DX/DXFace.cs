/*
 * One exported face: its vertices, the triangle indices into them and the source material.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using DorneVex.Model;

namespace ElroRia.Model.DX
{
    public class DXFace
    {
        public List<Point3D> Vertices { get; set; } = new List<Point3D>();
        public List<int> Indices { get; set; } = new List<int>();
        public FPMaterialModel Material { get; set; }
    }
}
