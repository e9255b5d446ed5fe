/*
 * Summarises a surface by name, with one list of its hosts and one of its element groups.
 */
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPSurfaceDetailsModel
    {
        public string SurfaceName { get; set; }
        public List<FPSurfaceHostDetailsModel> SurfaceHosts { get; set; }
        public List<FPSurfaceElementDetailsModel> SurfaceElements { get; set; }
    }
}
