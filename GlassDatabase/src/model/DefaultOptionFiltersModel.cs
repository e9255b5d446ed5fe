namespace GlassDatabase.model
{
    /// <summary>
    /// The whole range of the glasses' values, the filters' defaults.
    /// </summary>
    public class DefaultOptionFiltersModel
    {
        public int MinUV { get; set; }
        public int MaxUV { get; set; }
        public int MinSHGC { get; set; }
        public int MaxSHGC { get; set; }
        public int MinVLT { get; set; }
        public int MaxVLT { get; set; }
    }
}
