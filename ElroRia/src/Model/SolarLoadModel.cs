/*
 * The solar load the web service returns for a group of wall surfaces that face the same way:
 * monthly averages and peaks, with the yearly figures derived by AnalyticalResults. Stored in the
 * caches as plain data.
 */
using ElroRia.Utils.Objects;

namespace ElroRia.Model
{
    public class SolarLoadModel
    {
        public AnalyticalResults SolarLoadResults { get; set; }
    }
}
