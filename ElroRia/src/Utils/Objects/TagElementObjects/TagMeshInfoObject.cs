/*
 * TagElementObject variant that adds an integer MaterialId.
 */
using System.Windows.Media.Media3D;
using DorneVex.Objects;

namespace ElroRia.Utils.Objects.TagElementObjects
{
    public class TagMeshInfoObject : TagElementObject
    {
        public int MaterialId { get; set; }
    }
}
