/*
 * Plain holder of a level id, a WallKindEnum kind, a creation phase and an Orientation, with no
 * logic.
 */
using ElroRia.Utils.Enums;
using DorneVex;
using DorneVex.Model;

namespace ElroRia.Utils.Objects.TagElementObjects.InfoTagObjects
{
	public class WallInfoTagObject
	{
		public string LevelUniqueId { get; set; }
		public WallKindEnum Kind { get; set; }
		public string CreationPhase { get; set; }
		public Orientation Orientation { get; set; }
	}
}
