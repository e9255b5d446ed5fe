using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;
using System.Linq;

namespace ValviTro.ViewModel
{
    public partial class AddGlazingVM
    {
        /// <summary>
        /// A copy of the element that shares its lists and references, with one face made of the
        /// mesh's triangles unrolled in index order and the material of its first face. The area is
        /// left as it was.
        /// </summary>
        T CreateMeshElement<T>(T source, MeshGeometry3D mesh) where T : FPMeshElementModel
        {
            var element = source.Clone<T>(1);
            element.Faces = new List<FaceObject>
            {
                new FaceObject
                {
                    Points = mesh.Indices.Select(i => mesh.Positions[i].ToPoint3D()).ToList(),
                    Material = source.Faces?.FirstOrDefault()?.Material ?? new FPMaterialModel()
                }
            };
            return element;
        }
    }
}
