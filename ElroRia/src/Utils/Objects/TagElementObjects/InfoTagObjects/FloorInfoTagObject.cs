/*
 * Plain holder of a level id and a creation phase.
 */
namespace ElroRia.Utils.Objects.TagElementObjects.InfoTagObjects
{
    public class FloorInfoTagObject
    {
        public string LevelUniqueId { get; set; }
        public string CreationPhase { get; set; }
    }
}
