/*
 * Caches a space's friendly name, keyed by an int SpaceId.
 */
namespace ElroRia.Model
{
    public class FPSpaceCacheModel
    {
        public int SpaceId { get; set; }
        public string SpaceFriendlyName { get; set; }
    }
}
