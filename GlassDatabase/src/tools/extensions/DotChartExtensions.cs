/*
 * Compares two dot chart points by the _id of their GlassModel payloads.
 */
using DorneVex.Model;
using GlassDatabase.tools.objects;

namespace GlassDatabase.tools.extensions
{
    public static class DotChartExtensions
    {
        /// <summary>
        /// Returns false when either object or its Item is null; otherwise both Items must be
        /// GlassModel.
        /// </summary>
        public static bool DotChartCompare(this DotChartObject obj1, DotChartObject obj2)
        {
            if (obj1 == null || obj1.Item == null || obj2 == null || obj2.Item == null)
            {
                return false;
            }
            return ((obj1.Item as GlassModel)._id == (obj2.Item as GlassModel)._id);
        }
    }
}
