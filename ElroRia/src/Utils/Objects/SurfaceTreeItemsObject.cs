/*
 * Extends a surface tree entry with a category id and name, which implement ICategorized.
 */
using DorneVex.Objects;
using ElroRia.Utils.Interfaces;

namespace ElroRia.Utils.Objects
{
    public class SurfaceTreeItemsObject : SurfaceTreeObject, ICategorized
    {
        public int CategoryId { get; set; }

        public string CategoryName { get; set; }
    }
}
