/*
 * Holds the shade percentage for one numbered facade, along with its orientation label.
 */
namespace ElroRia.Utils.Objects
{
    public class ShadingFacadeItemObject
    {
        public int FacadeNumber { get; set; }
        public string OrientationString { get; set; }
        public double PercentageShade { get; set; }
    }
}
