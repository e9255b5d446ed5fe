/*
 * Filter sent to the glass database service to fetch one page of results.
 */
using GlassDatabase.tools.enums;

namespace GlassDatabase.model
{
    /// <summary>
    /// The glass database query: one page of the glasses that pass the filters.
    /// </summary>
    public class GetDataModel
    {
        /// <summary>
        /// Page number, counted from 1; LincVM starts at 1 and steps it up until pageCount.
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// Glasses per page; LincVM asks for 100.
        /// </summary>
        public int Items { get; set; }
        public string Region { get; set; }
        public string SearchTxt { get; set; }
        public int MinUV { get; set; }
        public int MaxUV { get; set; }
        public int MinSHGC { get; set; }
        public int MaxSHGC { get; set; }
        public int MinVLT { get; set; }
        public int MaxVLT { get; set; }
        public bool EPD { get; set; }
        public bool IsEpdFiltered { get; set; }
        public bool IsVendorFiltered { get; set; }
        public string Vendor { get; set; }
        public GlassListTypeEnum ListType { get; set; }
    }
}
