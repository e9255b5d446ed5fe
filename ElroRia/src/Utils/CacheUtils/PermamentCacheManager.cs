/*
 * Keeps the per-project settings (code, performance manager, building manager, custom groups and
 * model-checker results) in one file per document title, which survives new energy models.
 */
namespace ElroRia.Utils.CacheUtils
{
    using DorneVex;
    using DorneVex.Base;
    using ElroRia.Model;

    public class PermamentCacheManager : CacheBase<PermamentCacheManager, FPPermamentCacheModel>
    {
        public override string CacheFileName => $"{AppInit.Instance.CachePath}\\{StaticInit.DocumentTitle}.bin";
    }
}
