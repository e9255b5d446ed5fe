/*
 * Criteria for filtering the surfaces tree; None is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
	public enum SurfacesTreeFilterEnum
	{
		None,
		PercentageGlazing,
		Area,
		Orientation,
		Level
	}
}
