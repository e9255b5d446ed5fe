/*
 * Holds a zone for editing with a title built from its name; a null zone throws.
 */
using ZenmeTec.Model;


namespace ZenmeTec.ViewModels
{
    public class ZoneVM
    {
        private ZoneVM() { }

        public ZoneVM(GAZone zone)
        {
            Zone = zone;
            Title = "Edit Zone " + zone.Name;
        }

        public GAZone Zone { get; }

        public string Title { get; }
    }
}
