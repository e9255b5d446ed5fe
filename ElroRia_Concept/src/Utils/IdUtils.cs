/*
 * Static helpers that derive element ids from the shared building. MaxId scans every id group for
 * the largest element number. The generators then build new ids one above a given or computed
 * number, tagged with a document id.
 */
using ElroRia.Utils.Objects;
using System.Linq;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using CyreNia.Utils;

namespace ElroRia_Concept.Utils
{
    public class IdUtils
    {
        
        public static int MaxId()
        {
            var building = StaticBuildingData.Building;

            // Takes the ids of surfaces, spaces, openings, all building elements and levels. Max
            // throws on an empty sequence, so at least one of these must exist before this is
            // called.
            return (building.AnalyticalSurfaces.Select(i => i.Id)
                .Union(building.AnalyticalSpaces.Select(i => i.Id))
                .Union(building.AnalyticalOpenings.Select(i => i.Id))
                .Union(building.BuildingElements.GetAllElements().Select(i => i.Id))
                .Union(building.Levels.Select(i => i.Id)))
                .Max(i => i.ElementId);
        }

        public static int DocumentId()
        {
            // Falls back to -1 when there is no transaction manager or no document is flagged as
            // main.
            return GetTransactionManager.Instance.TransactionManager?.Documents.FirstOrDefault(i => i.IsMainDocument)?.DocumentId ?? -1;
        }

        public static Id GenerateId()
        {
            return new Id()
            {
                DocumentId = GetTransactionManager.Instance.TransactionManager?.Documents.FirstOrDefault(i => i.IsMainDocument)?.DocumentId ?? -1,
                ElementId = MaxId() + 1
            };
        }


        /// <summary>
        /// Keeps the given id's document and only bumps the element number; for example, document
        /// 3, element 7 gives document 3, element 8.
        /// </summary>
        public static Id GenerateNext(Id id)
        {
            return new Id()
            {
                DocumentId = id.DocumentId,
                ElementId = id.ElementId + 1
            };
        }

        public static Id GenerateNext(int elementId)
        {
            return new Id()
            {
                DocumentId = DocumentId(),
                ElementId = elementId + 1
            };
        }
    }
}
