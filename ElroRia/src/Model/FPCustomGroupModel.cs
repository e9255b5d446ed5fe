/*
 * Pairs a surface-tree group with its headers; only the Headers collection itself raises change
 * events.
 */
using DorneVex.Base;
using ElroRia.Utils.Objects;
using System.Collections.ObjectModel;

namespace ElroRia.Model
{
    public class FPCustomGroupModel : BindableBase
    {
        public SurfacesTreeGroupObject Group { get; set; }
        public ObservableCollection<CustomGroupItemObject> Headers { get; set; }
    }
}
