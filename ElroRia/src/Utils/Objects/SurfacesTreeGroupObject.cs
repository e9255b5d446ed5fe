/*
 * Identifies a surfaces tree group by id, name and enum value. Although it derives from
 * BindableBase, its auto-properties raise no change notifications.
 */
using DorneVex.Base;
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects
{
    public class SurfacesTreeGroupObject : BindableBase
    {
        //PROPERTIES=========================
        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public SurfacesTreeGroupEnum Group { get; set; }
    }
}
