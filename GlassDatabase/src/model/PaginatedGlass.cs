using DorneVex.Model;
using System.Collections.Generic;

namespace GlassDatabase.model
{
    /// <summary>
    /// One page of glasses and the number of pages of the query.
    /// </summary>
    public class PaginatedGlass
    {
        public List<GlassModel> data { get; set; }
        public int pageCount { get; set; }
    }

    /// <summary>
    /// The glass database service's answer.
    /// </summary>
    public class LincModel : PaginatedGlass
    {
    }
}
