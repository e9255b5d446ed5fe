/*
 * Subclasses the shared building extractor under the Logger attribute, adding no behavior of its
 * own.
 */
using DorneVex.Utils.Attributes;
using BriteVik.Utils.BuildingAnalyze;

namespace ElsaFen.Utils.BuildingAnalyze
{
    [Logger]
    public class BuildingExtractor : BriteVik.Utils.BuildingAnalyze.BuildingExtractor
    {
        public BuildingExtractor()
        {

        }
    }
}
