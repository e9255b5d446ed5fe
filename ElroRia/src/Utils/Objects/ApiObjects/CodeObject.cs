/*
 * Groups a climate zone, a modal string, an endpoint string and a list of CodeThermalModel
 * entries.
 */
using DorneVex.Model;
using System.Collections.Generic;

namespace ElroRia.Utils.Objects.ApiObjects
{
    public class CodeObject
    {
        public string climate_zone { get; set; }
        public string modal_string { get; set; }
        public string platform_endpoint { get; set; }
        public List<CodeThermalModel> codes { get; set; }
    }
}
