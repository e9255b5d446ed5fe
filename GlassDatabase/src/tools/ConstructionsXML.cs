/*
 * Keeps the window types of a gbXML constructions file in step with chosen glasses. Every change
 * reads the whole file into memory, keeps the wanted entries and rewrites the file from scratch.
 * Window types are matched by id, and entries that are not window types are carried over. The file
 * path is fixed per instance, taken either from the running Revit or given directly.
 */
using Common_Revit;
using Common_Revit.Model.ConstructionsModel;
using DorneVex.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using static Common_Revit.Model.ConstructionsModel.ConstructionsXml;

namespace GlassDatabase.tools
{
    /// <summary>
    /// Edits Revit's gbXML constructions file, which Revit reads when it starts: window types are
    /// added or replaced by id, or removed.
    /// </summary>
    public class ConstructionsXML
    {
        /// <summary>
        /// Built once and shared, because creating an XmlSerializer for a type is costly.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ConstructionsXml.gbXML));

        private readonly Logger _log;
        private readonly string _fileName;

        /// <summary>
        /// The constructions file of the running Revit's version and language.
        /// </summary>
        public ConstructionsXML(Logger log)
        {
            _log = log;
            var application = StaticRevitData.Application.Application;
            // The path is the common application data folder, then Autodesk, then "RVT " plus the
            // version number, then the language code, then Constructions.xml.
            _fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk",
                $"RVT {application.VersionNumber}", application.Language.ToLanguageCode(), "Constructions.xml");
        }

        public ConstructionsXML(string fileName)
        {
            _log = LogManager.GetCurrentClassLogger();
            _fileName = fileName;
        }

        public string GetFilePath() => _fileName;

        public void UpdateCXml(List<WindowType> windowTypes)
        {
            var ids = windowTypes.Select(i => i.id).ToList();
            // Existing window types whose id is among the new ones are dropped, and the new ones
            // are appended after the kept items. Example: the file has ids a and b and the call
            // brings b and c, so the result is a, the new b, then c.
            Write(Read().Where(i => !(i is gbXMLWindowType w && ids.Contains(w.id))).Concat(windowTypes.Select(ToXml)));
            _log?.Debug($"{windowTypes.Count} window types written to {_fileName}");
        }

        public void RemoveItems(List<string> ids)
        {
            Write(Read().Where(i => !(i is gbXMLWindowType w && ids.Contains(w.id))));
        }

        private IEnumerable<object> Read()
        {
            // A missing file reads as empty, so the first update creates it.
            if (!File.Exists(_fileName)) return new object[0];
            using (var stream = File.OpenRead(_fileName))
            {
                // Deserialize loads the whole file before returning, which Write relies on because
                // File.Create truncates the file.
                return ((ConstructionsXml.gbXML)Serializer.Deserialize(stream)).Items ?? new object[0];
            }
        }

        private void Write(IEnumerable<object> items)
        {
            // GetFullPath yields a directory part even for a bare file name, and the folder is
            // created in case it does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_fileName)));
            using (var stream = File.Create(_fileName))
            {
                Serializer.Serialize(stream, new ConstructionsXml.gbXML { Items = items.ToArray() });
            }
        }

        /// <summary>
        /// Copies a WindowType into its serialized form; solarIncidentAngleSpecified is set to true
        /// because XmlSerializer writes the angle attribute only when its Specified flag is set.
        /// </summary>
        private static gbXMLWindowType ToXml(WindowType windowType) => new gbXMLWindowType
        {
            id = windowType.id,
            openingType = windowType.openingType,
            Name = windowType.Name,
            Description = windowType.Description,
            Uvalue = new gbXMLWindowTypeUvalue { unit = windowType.Uvalue.unit, Value = windowType.Uvalue.value },
            SolarHeatGainCoeff = windowType.SolarHeatGainCoeff.Select(i => new gbXMLWindowTypeSolarHeatGainCoeff
            {
                unit = i.unit,
                Value = i.value,
                solarIncidentAngle = i.solarIncidentAngle,
                solarIncidentAngleSpecified = true
            }).ToArray(),
            Transmittance = new gbXMLWindowTypeTransmittance
            {
                unit = windowType.Transmittance.unit,
                type = windowType.Transmittance.type,
                Value = windowType.Transmittance.value
            }
        };
    }

    /// <summary>
    /// Turns glasses into window types keyed by each glass's _id, so writing the same glass again
    /// replaces its earlier entry; each SHGC value of a glass becomes one entry at its angle.
    /// </summary>
    public static class ConstructionsXmlExtensions
    {
        /// <summary>
        /// The glasses as gbXML window types (U-value in W/(m²K), fractions for SHGC and visible transmittance).
        /// </summary>
        public static List<WindowType> GlassToWindowTypes(this List<GlassModel> glasses) => glasses.Select(i => new WindowType
        {
            id = i._id,
            openingType = i.opening_type,
            Name = i.name,
            Description = i.description,
            Uvalue = new Uvalue { unit = "WPerSquareMeterK", value = i.uv },
            Transmittance = new Transmittance { unit = "Fraction", type = "Visible", value = i.vlt },
            SolarHeatGainCoeff = i.shgc.Select(s => new SolarHeatgainCoeff { unit = "Fraction", value = s.value, solarIncidentAngle = s.angle }).ToList()
        }).ToList();
    }
}
