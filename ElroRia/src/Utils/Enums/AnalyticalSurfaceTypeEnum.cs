/*
 * Types of analytical surface. The first members mirror the names of Revit's gbXML surface types,
 * because the Revit export parses those names into this enum. Wall and GroundFloor are the names
 * the building extractors read for exterior walls and slabs on grade.
 */
namespace ElroRia.Utils.Enums
{
    public enum AnalyticalSurfaceTypeEnum
    {
        InteriorWall,
        ExteriorWall,
        Roof,
        InteriorFloor,
        Shade,
        UndergroundWall,
        UndergroundSlab,
        Ceiling,
        Air,
        UndergroundCeiling,
        RaisedFloor,
        SlabOnGrade,
        FreestandingColumn,
        EmbeddedColumn,
        Floor,
        SolidAirWall,
        Wall = ExteriorWall,
        GroundFloor = SlabOnGrade
    }
}
