/*
 * Terrain kinds with fixed numbers; 2, 8, 9 and 10 have no name, so casting them yields unnamed
 * values.
 */
namespace ElroRia.Utils.Enums
{
	public enum TerrainTypeEnum
	{
		OPEN = 0,
		DEPRESSION = 1,
		SEA_LAKE = 3,
		CITY = 4,
		S_INCLINE = 5,
		W_E_INCLINE = 6,
		VALLEY = 7,
		S_VALLEY_SIDE = 11,
		W_E_VALLEY_SIDE = 12,
		SUMMIT = 13
	}
}
