using System.Collections.Generic;

namespace GlassDatabase.model
{
    /// <summary>
    /// The region names of the glass service (of a location when one is asked for).
    /// </summary>
    public class GetRegionModel
    {
        public List<string> regions { get; set; }
    }
}
