/*
 * Plain holder of a level id, a creation phase and an Orientation, with no logic.
 */
using ElroRia.Utils.Enums;
using DorneVex;
using DorneVex.Model;

namespace ElroRia.Utils.Objects.TagElementObjects.InfoTagObjects
{
    public class CurtainSystemInfoTagObject
    {
        public string LevelUniqueId { get; set; }
        public string CreationPhase { get; set; }
        public Orientation Orientation { get; set; }
    }
}
