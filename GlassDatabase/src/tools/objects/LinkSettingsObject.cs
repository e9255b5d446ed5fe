/*
 * Holds a demo flag and a page size, with no logic.
 */
namespace GlassDatabase.tools.objects
{
    public class LinkSettingsObject
    {
        #region properties
        public bool IsDemo { get; set; }
        public int ItemsPerPage { get; set; }
        #endregion
    }
}
