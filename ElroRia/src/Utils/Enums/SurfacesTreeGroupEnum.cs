/*
 * Ways of grouping the surfaces tree; Facade is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
	public enum SurfacesTreeGroupEnum
	{
		Facade, 
		Orientation,
		Level,
		Space,
		PercentageGlazing,
		HeatgainGroup,
		Daylighting,
		Custom
	}
}
