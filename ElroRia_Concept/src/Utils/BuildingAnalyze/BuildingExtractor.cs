/*
 * Extractor that gives newly extracted virtual elements consecutive ids, starting one above the
 * highest element id already held by the shared building.
 */
using DorneVex.Utils;
using DorneVex.Utils.Attributes;
using ElroRia.Model;
using ElroRia.Utils;
using ValviTro.Utils.BuildingAnalyze;
using System.Collections.Generic;

namespace ElroRia_Concept.Utils.BuildingAnalyze
{
    [LoggerAttribute]
    public class BuildingExtractor : ValviTro.Utils.BuildingAnalyze.BuildingExtractor
    {
        protected override void GenerateIds(List<FPBuildingElementModel> virtualElements)
        {
            var maxId = IdUtils.MaxId();
            foreach (var ve in virtualElements)
            {
                var id = IdUtils.GenerateNext(maxId);
                ve.Id = id;
                // Carrying the last number forward keeps the run consecutive: with a current
                // maximum of 40, three elements get 41, 42 and 43.
                maxId = id.ElementId;
            }
        }

    }
}
