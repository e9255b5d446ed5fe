using DorneVex.Base;
using DorneVex.Model.CacheModels;

namespace DorneVex.Utils.CacheUtils;

/// <summary>
/// The application settings, one file in the add-in's cache folder.
/// </summary>
public class ApplicationSettingsCacheManager : CacheBase<ApplicationSettingsCacheManager, ApplicationSettingsCacheModel>
{
    public override string CacheFileName => $"{AppInit.Instance.CachePath}\\ApplicationSettings.json";
}
