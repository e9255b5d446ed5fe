/*
 * Pairs a surfaces tree filter enum value with the name shown for it.
 */
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects
{
    public class SurfacesTreeFilterObject
    {
        public string FilterName { get; set; }

        public SurfacesTreeFilterEnum Filter { get; set; }
    }
}
