/*
 * Static helpers on Revit API types: one builds a glass record from a family instance's type
 * parameters, and the other maps Revit's UI language to a culture name, with en-US for any
 * language not listed.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using DorneVex.Model;
using System.Collections.Generic;

namespace Common_Revit
{
    public static class Extensions
    {
        /// <summary>
        /// A glass record of the analytical values of the instance's type, e.g. to mark it on the glass chart.
        /// </summary>
        public static GlassModel FamilyInstanceToGlass(FamilyInstance familyInstance)
        {
            // All values are read from the instance's type, so every instance of one type yields
            // the same record, keyed by the type's unique id.
            var type = familyInstance.Symbol;
            // Parameter reads go through the shared RevitParameterUtils instance.
            var parameters = RevitParameterUtils.Instance;
            // The name falls back to the type name when the analytical construction parameter is
            // missing or has no value string; the solar heat gain is stored as a single entry at
            // angle 0, and the regions list starts empty.
            return new GlassModel
            {
                _id = type.UniqueId,
                name = type.get_Parameter(parameters._analyticalConstructionParameter)?.AsValueString() ?? type.Name,
                description = type.Name,
                source = "revit",
                uv = parameters.GetAnalyticData_HeatTransferCoefficient(type),
                shgc = new List<Shgc> { new Shgc { angle = 0, value = parameters.GetAnalyticData_SolarHeatGainCoefficient(type) } },
                vlt = parameters.GetAnalyticData_VisualLightTransmittance(type),
                regions = new List<string>()
            };
        }

        /// <summary>
        /// The culture name of Revit's language, e.g. en-US.
        /// </summary>
        public static string ToLanguageCode(this LanguageType language) => language switch
        {
            LanguageType.German => "de-DE",
            LanguageType.Spanish => "es-ES",
            LanguageType.French => "fr-FR",
            LanguageType.Italian => "it-IT",
            LanguageType.Dutch => "nl-NL",
            LanguageType.Chinese_Simplified => "zh-CN",
            LanguageType.Chinese_Traditional => "zh-TW",
            LanguageType.Japanese => "ja-JP",
            LanguageType.Korean => "ko-KR",
            LanguageType.Russian => "ru-RU",
            LanguageType.Czech => "cs-CZ",
            LanguageType.Polish => "pl-PL",
            LanguageType.Hungarian => "hu-HU",
            LanguageType.Brazilian_Portuguese => "pt-BR",
            LanguageType.English_GB => "en-GB",
            _ => "en-US"
        };
    }
}
