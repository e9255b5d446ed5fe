/*
 * Supplies desktop defaults to the base ElroRia.AppInit: a cache folder name, generic thermal
 * values for wall, ground floor and roof, and switches that turn off quick fix and refresh.
 */
using DorneVex.Model;

namespace ValviTro
{
	public class AppInit : ElroRia.AppInit
	{
		public override string CacheFolderName => "ElroRia_Desktop";
		/// <summary>
		/// Each read builds a new instance, so a caller that changes the returned model leaves
		/// later defaults untouched; RValue is about 1/UValue (0.3067 × 3.2609 ≈ 1).
		/// </summary>
		public override SolidThermalModel DefaultWall => new SolidThermalModel
		{
			FamilyName = "Basic Wall",
			TypeName = "Generic - 200mm",
			UValue = 0.3067,
			RValue = 3.2609,
			ThermalMass = 2.862,
			Absorbtance = 0.1,
			Roughness = 1
		};

		public override SolidThermalModel DefaultGroundFloor => new SolidThermalModel
		{
			FamilyName = "Floor",
			TypeName = "Generic Floor - 400mm",
			UValue = 0.5225,
			RValue = 1.9139,
			ThermalMass = 249.66,
			Absorbtance = 0.1,
			Roughness = 1
		};

		public override SolidThermalModel DefaultRoof => new SolidThermalModel
		{
			FamilyName = "Basic Roof",
			TypeName = "Generic Roof - 400mm",
			UValue = 0.5225,
			RValue = 1.9139,
			ThermalMass = 249.66,
			Absorbtance = 0.1,
			Roughness = 1
		};

		public override bool IsQuickBuildingFixAvailable => false;

		public override bool IsRefreshAvailable => false;
	}
}
