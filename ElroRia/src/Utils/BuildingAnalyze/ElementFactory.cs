/*
 * Turns one cached DXBuildingElement into the matching building model type. CreateElement picks a
 * builder from CategoryId. Four IDs have dedicated builders that read an info tag, three more are
 * split between glazing and generic elements by their properties or face materials, and every
 * other ID becomes a generic element. Every builder that gets its data ends in PopulateBasicData,
 * which copies the shared fields and sanitises the analytical values.
 */
using System.Collections.Generic;
using System.Linq;
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using Newtonsoft.Json.Linq;

namespace ElroRia.Utils.BuildingAnalyze;

public class ElementFactory
{
    /// <summary>
    /// Set by each CreateElement call and read by the builders, so they always use the levels of
    /// the latest call.
    /// </summary>
    private List<FPLevelModel> _levels;

    public FPBuildingElementModel CreateElement(DXBuildingElement dxElement, List<FPLevelModel> levels)
    {
        _levels = levels;

        switch (dxElement.CategoryId)
        {
            case -2000011: return GetWallElement(dxElement);
            case -2000340: return GetCurtainSystemElement(dxElement);
            case -2000032: return GetFloorElement(dxElement);
            case -2000035: return GetRoofElement(dxElement);
        }

        // For these IDs, analytical data decides first: with it, a VisualLightTransmittance above
        // 0 means glazing. Without it, any face whose material opacity is above 0 makes the
        // element glazing, and the rest become generic elements.
        if (dxElement.CategoryId == -2000170 ||
            dxElement.CategoryId == -2000014 ||
            dxElement.CategoryId == -2000023)
        {
            if (dxElement.Properties.HasAnalyticalProperties())
            {
                return dxElement.Properties.VisualLightTransmittance > 0
                    ? GetGlassElement(dxElement)
                    : GetBuildingElement(dxElement);
            }
            
            if (dxElement.Faces.Any(i => i.Material.MaterialOpacity > 0))
            {
                return GetGlassElement(dxElement);
            }
            return GetBuildingElement(dxElement);
        }

        return GetBuildingElement(dxElement);
    }

    private FPBuildingElementModel GetBuildingElement(DXBuildingElement dxElement)
    {
        var element = new FPBuildingElementModel();
        PopulateBasicData(dxElement, element);

        return element;
    }

    private FPWallElementModel GetWallElement(DXBuildingElement element)
    {
        // ElementInfoTag must be a JObject. If it is anything else or missing, the tag is null and
        // an empty wall model is returned without PopulateBasicData, so Id, faces and properties
        // stay unset.
        var elementJObject = element.ElementInfoTag as JObject;
        var wallInfoTag = elementJObject?.ToObject<Objects.TagElementObjects.InfoTagObjects.WallInfoTagObject>();
        if (wallInfoTag == null)
        {
            return new FPWallElementModel();
        }

        // Level is the first level with the tag's LevelUniqueId and stays null when none matches.
        var wallElement = new FPWallElementModel
        {
            Level = _levels.FirstOrDefault(i => i.Id.UniqueId == wallInfoTag.LevelUniqueId),
            CreationPhase = wallInfoTag.CreationPhase,
            Kind = wallInfoTag.Kind,
            Orientation = wallInfoTag.Orientation
        };

        PopulateBasicData(element, wallElement);

        return wallElement;
    }

    private FPCurtainSystemElementModel GetCurtainSystemElement(DXBuildingElement element)
    {
        // Uses the same tag handling as walls, so a missing tag yields an empty curtain system
        // model.
        var elementJObject = element.ElementInfoTag as JObject;
        var wallInfoTag = elementJObject?.ToObject<Objects.TagElementObjects.InfoTagObjects.CurtainSystemInfoTagObject>();
        if (wallInfoTag == null)
        {
            return new FPCurtainSystemElementModel();
        }

        var curtainSystemElement = new FPCurtainSystemElementModel()
        {
            Level = _levels.FirstOrDefault(i => i.Id.UniqueId == wallInfoTag.LevelUniqueId),
            CreationPhase = wallInfoTag.CreationPhase,
            Orientation = wallInfoTag.Orientation
        };

        PopulateBasicData(element, curtainSystemElement);

        return curtainSystemElement;
    }

    private FPFloorElementModel GetFloorElement(DXBuildingElement element)
    {
        var elementJObject = element.ElementInfoTag as JObject;
        var floorInfoTag = elementJObject?.ToObject<Objects.TagElementObjects.InfoTagObjects.FloorInfoTagObject>();
        if (floorInfoTag == null)
        {
            return new FPFloorElementModel();
        }

        // Unlike the other builders, a floor with no matching level gets a new empty FPLevelModel
        // instead of null.
        var floorElement = new FPFloorElementModel
        {
            CreationPhase = floorInfoTag.CreationPhase,
            Level = _levels.FirstOrDefault(i => i.Id.UniqueId == floorInfoTag.LevelUniqueId) ?? new FPLevelModel()
        };

        PopulateBasicData(element, floorElement);

        return floorElement;
    }

    private FPRoofElementModel GetRoofElement(DXBuildingElement element)
    {
        var elementJObject = element.ElementInfoTag as JObject;
        var roofInfoTag = elementJObject?.ToObject<Objects.TagElementObjects.InfoTagObjects.RoofInfoTagObject>();
        if (roofInfoTag == null)
        {
            return new FPRoofElementModel();
        }

        // A roof keeps a null Level when no level matches.
        var roofElement = new FPRoofElementModel()
        {
            CreationPhase = roofInfoTag.CreationPhase,
            Level = _levels.FirstOrDefault(i => i.Id.UniqueId == roofInfoTag.LevelUniqueId)
        };

        PopulateBasicData(element, roofElement);

        return roofElement;
    }

    private FPGlazingElementModel GetGlassElement(DXBuildingElement element)
    {
        var glassElement = new FPGlazingElementModel();
        PopulateBasicData(element, glassElement);

        return glassElement;
    }

    /// <summary>
    /// Copies the fields shared by all element types onto model.
    /// </summary>
    private void PopulateBasicData(DXBuildingElement dxElement, FPBuildingElementModel model)
    {
        model.Id = dxElement.Id;
        model.CategoryId = dxElement.CategoryId;
        model.IsRoomBounding = dxElement.IsRoomBounding;
        // Function is mapped by name, not by number, so Enum.Parse throws an ArgumentException
        // when the source value's name has no member in DXElementFunctionEnum.
        model.Function = (DXElementFunctionEnum)System.Enum.Parse(typeof(DXElementFunctionEnum), dxElement.Function.ToString());

        // Faces keep the source material, unlike the analytical faces built in BuildingReader.
        model.Faces = dxElement.Faces
            .Select(i => new FaceObject
            {
                Points = i.Vertices,
                Material = i.Material
            })
            .ToList();

        if (dxElement.Properties != null)
        {
            // Values of 1000 or more and nulls become 0 below, since a lifted comparison with null
            // is false: a UValue of 1.2 stays 1.2, 1500 becomes 0 and null becomes 0.
            var uValue = dxElement.Properties.UValue;
            var shgc = dxElement.Properties.SolarHeatGainCoeff;
            var vlt = dxElement.Properties.VisualLightTransmittance;

            // Area is set only here; with no Properties, it keeps its default.
            model.Area = dxElement.Properties.Area ?? 0;
            model.Properties = new FPAnalyticalProperties
            {
                FamilyName = dxElement.Properties.FamilyName,
                AnalyticalPropertiesName = dxElement.Properties.AnalyticalPropertiesName,
                TypeId = dxElement.Properties.TypeId,
                TypeName = dxElement.Properties.TypeName,
                UValue = uValue < 1000 ? (uValue ?? 0) : 0,
                SolarHeatGainCoeff = shgc < 1000 ? (shgc ?? 0) : 0,
                VisualLightTransmittance = vlt < 1000 ? (vlt ?? 0) : 0,
                ThermalResistance = dxElement.Properties.ThermalResistance ?? 0,
                ThermalMass = dxElement.Properties.ThermalMass ?? 0,
                Absorbtance = dxElement.Properties.Absorbtance ?? 0,
                Roughness = dxElement.Properties.Roughness ?? 0
            };
        }
        else
        {
            // Without source properties, the model still gets a default FPAnalyticalProperties, so
            // this method never leaves Properties null.
            model.Properties = new FPAnalyticalProperties();
        }
    }

}
