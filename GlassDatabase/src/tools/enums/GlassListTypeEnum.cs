namespace GlassDatabase.tools.enums
{
    /// <summary>
    /// The glasses listed: those of the database or the user's own (custom data).
    /// </summary>
    public enum GlassListTypeEnum
    {
        DatabaseGlass,
        CustomGlass
    }
}
