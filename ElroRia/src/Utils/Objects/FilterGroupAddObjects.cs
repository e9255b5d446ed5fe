/*
 * Defines a named custom group that holds an observable list of surface entries, and the surface
 * entry type itself. An Id or SurfaceId of -1 makes GroupAddListTemplateSelector choose its
 * last-item template.
 */
using System.Collections.ObjectModel;

namespace ElroRia.Utils.Objects
{
    public class CustomGroupItemObject
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ObservableCollection<SurfaceItemGroupObject> Surfaces { get; set; }
    }

    public class SurfaceItemGroupObject
    {
        public string SurfaceName { get; set; }

        public int SurfaceId { get; set; }

        public string Orientation { get; set; }

        public string FriendlyName { get; set; }
    }
}
