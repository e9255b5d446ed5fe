/*
 * A level drawn as a line element, with a name, an offset and a ground-floor flag.
 */
using ElroRia.Utils.Enums;
using System.Windows.Media.Media3D;

namespace ElroRia.Model
{
    public class FPLevelModel : FPLineElementModel
    {
        public string LevelName { get; set; }
        public double Offset { get; set; }
        public bool IsGroundFloorLevel { get; set; }
    }
}
