/*
 * Stores what the application keeps between documents (the recently opened files) in a single
 * ApplicationSaves.bin file under the cache folder.
 */
namespace ElroRia.Utils.CacheUtils
{
    using DorneVex;
    using DorneVex.Base;
    using ElroRia.Model;

    public class ApplicationSavesCacheManager : CacheBase<ApplicationSavesCacheManager, FPApplicationSavesCacheModel>
    {
        public override string CacheFileName => $@"{AppInit.Instance.CachePath}\ApplicationSaves.bin";
    }
}
