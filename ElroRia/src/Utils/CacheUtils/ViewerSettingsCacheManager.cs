/*
 * Stores viewer settings in a single ViewerSettings.bin file under the cache folder, the same file
 * for every document.
 */
namespace ElroRia.Utils.CacheUtils
{
    using DorneVex;
    using DorneVex.Base;
    using ElroRia.Model;

    public class ViewerSettingsCacheManager : CacheBase<ViewerSettingsCacheManager, FPViewerSettingsCacheModel>
    {
        public override string CacheFileName => $@"{AppInit.Instance.CachePath}\ViewerSettings.bin";
    }
}
