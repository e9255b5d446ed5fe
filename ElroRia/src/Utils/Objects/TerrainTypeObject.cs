/*
 * Pairs a terrain type enum value with a display name and a description.
 */
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects
{
    public class TerrainTypeObject
    {
        public string Name { get; set; }

        public TerrainTypeEnum TerrainType { get; set; }

        public string Description { get; set; }
    }
}
