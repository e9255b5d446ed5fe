namespace Common_Revit
{
    public class StringUtils
    {
        public static StringUtils Instance { get; } = new StringUtils();

        /// <summary>
        /// Shown where a type has no analytical construction.
        /// </summary>
        public string NOT_AVAILABLE => "N/A";
    }
}
