/*
 * One exported level: its id, name, elevation and whether it is the ground plane.
 */
using ElroRia.Utils.Objects;

namespace ElroRia.Model.DX
{
    public class DXLevel
    {
        public Id Id { get; set; }
        public string LevelName { get; set; }
        public double Offset { get; set; }
        public bool IsGroundFloorLevel { get; set; }
    }
}
