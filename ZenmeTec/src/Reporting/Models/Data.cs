/*
 * Report payload that groups glazing assemblies by orientation; both constructors start with empty
 * lists so callers can add items without null checks.
 */
using System.Collections.Generic;

namespace ZenmeTec.Reporting.Models
{
    internal class Data
    {
        public List<AssembliesByOrientation> assemblies_by_orientation { get; set; }
        public Data() 
        {
            assemblies_by_orientation = new List<AssembliesByOrientation>();
        }
    }

    public class AssembliesByOrientation
    {
        public string orientation { get; set; }

        /// <summary>
        /// Summed area for this orientation, set by the caller rather than computed from
        /// assemblies.
        /// </summary>
        public double total_areas_of_assemblies { get; set; }
        public List<GlazingAssembly> assemblies { get; set; }
        public AssembliesByOrientation() 
        {
            assemblies = new List<GlazingAssembly>();
        }
    }
}
