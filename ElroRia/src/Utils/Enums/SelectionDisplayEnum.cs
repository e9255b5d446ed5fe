namespace ElroRia.Utils.Enums
{
    /// <summary>
    /// The possible "views" that the DB element properties table can show
    /// </summary>
    public enum SelectionDisplayEnum
    {
        /// <summary>
        /// Nothing is selected in the element tree
        /// </summary>
        None,

        /// <summary>
        /// The "visual properties" for a glass type
        /// </summary>
        Glazing,

        /// <summary>
        /// Heat gain outputs
        /// </summary>
        HeatGain,

        /// <summary>
        /// Daylighting outputs
        /// </summary>
        Daylighting,

        /// <summary>
        /// Shading outputs
        /// </summary>
        Shading,

        /// <summary>
        /// Glass properties
        /// </summary>
        GlassDatabase
    }
}
