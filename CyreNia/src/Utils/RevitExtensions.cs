using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common_Revit;
using Common_Revit.Model;
using DorneVex_22.Enums;
using ElroRia.Utils.Objects;

namespace CyreNia.Utils
{
    public static class RevitExtensions
    {
        /// <summary>A value in Revit's internal units converted to the unit.</summary>
        public static double ConvertFromInternalUnits(this double value, RevitUnitType unit)
        {
            return RevitConvert.ConvertFromInternalUnits(value, unit);
        }

        /// <summary>The id that the export gives the document (host or link) the element belongs to.</summary>
        public static int GetDocumentId(this Element element, List<FPDocument> documents)
        {
            return documents.First(i => i.Document.Equals(element.Document)).DocumentId;
        }

        /// <summary>The unique id of another element (e.g. the level) of the same document as the element.</summary>
        public static string GetUniqueId(this Element element, int elementId, List<FPDocument> documents)
        {
            return new Id { ElementId = elementId, DocumentId = element.GetDocumentId(documents) }.UniqueId;
        }

        /// <summary>Walls, floors, roofs, doors, windows and curtain panels make the building's envelope.</summary>
        public static bool IsEnvelope(this Element element)
        {
            var id = element.Category.Id.IntegerValue;
            return id is (int)BuiltInCategory.OST_Walls or (int)BuiltInCategory.OST_Floors or (int)BuiltInCategory.OST_Roofs
                or (int)BuiltInCategory.OST_Doors or (int)BuiltInCategory.OST_Windows or (int)BuiltInCategory.OST_CurtainWallPanels;
        }
    }
}
