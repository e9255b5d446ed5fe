namespace GlassDatabase.tools.enums
{
    /// <summary>
    /// A chart axis; each name is the glass property it shows.
    /// </summary>
    public enum ChartSelectionEnum
    {
        uv,
        shgc,
        vlt
    }
}
