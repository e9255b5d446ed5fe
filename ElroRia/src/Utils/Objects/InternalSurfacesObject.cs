/*
 * Holds a named numeric value with a description for an internal surface entry.
 */
namespace ElroRia.Utils.Objects
{
    public class InternalSurfacesObject
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public double Value { get; set; }
    }
}
