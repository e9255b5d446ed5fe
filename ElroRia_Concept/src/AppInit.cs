/*
 * Supplies this app's default thermal models for walls, ground floors and roofs by overriding the
 * base initializer's properties, and turns off the quick building fix. Each default is a fixed set
 * of construction values, and the floor and roof share the same thermal figures.
 */
using DorneVex.Model;

namespace ElroRia_Concept
{
    public class AppInit : ElroRia.AppInit
    {

        public override SolidThermalModel DefaultWall
        {
            get
            {
                // A new instance is built on every read, so a caller that changes the returned
                // model does not alter later defaults.
                return new SolidThermalModel()
                {
                    FamilyName = "Basic Wall",
                    TypeName = "Generic - 200mm",
                    UValue = 0.3067,
                    RValue = 3.2609,
                    ThermalMass = 2.862,
                    Absorbtance = 0.1,
                    Roughness = 1
                };

            }
        }

        public override SolidThermalModel DefaultGroundFloor
        {
            get
            {
                // RValue is the reciprocal of UValue here (1 / 0.5225 ≈ 1.9139), so change both
                // together.
                return new SolidThermalModel()
                {
                    FamilyName = "Floor",
                    TypeName = "Generic Floor - 400mm",
                    UValue = 0.5225,
                    RValue = 1.9139,
                    ThermalMass = 249.66,
                    Absorbtance = 0.1,
                    Roughness = 1
                };

            }
        }


        public override SolidThermalModel DefaultRoof
        {
            get
            {
                // These thermal figures match the ground floor's, so only the family and type
                // names tell the two apart.
                return new SolidThermalModel()
                {
                    FamilyName = "Basic Roof",
                    TypeName = "Generic Roof - 400mm",
                    UValue = 0.5225,
                    RValue = 1.9139,
                    ThermalMass = 249.66,
                    Absorbtance = 0.1,
                    Roughness = 1
                };

            }
        }

        /// <summary>
        /// Overrides the base setting so this app reports the quick building fix as unavailable.
        /// </summary>
        public override bool IsQuickBuildingFixAvailable => false;

        public AppInit() : base()
        {
        }
    }
}
