/*
 * Extends the base building calculator so that reading the building, restoring cached data when
 * allowed and asynchronous extraction run in that order, and makes a refresh run a full
 * calculation once extraction reports back.
 */
using DorneVex.Base;
using DorneVex.Enums;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using NLog;

#pragma warning disable CS8618
namespace ValviTro.Utils.BuildingAnalyze;

public class BuildingCalculator : ElroRia.Utils.BuildingAnalyze.BuildingCalculator
{
    public BuildingCalculator(Logger log) : base(log)
    {
    }

    protected override void InitBuildingAnalyzer()
    {
        BuildingAnalyzer = new BuildingAnalyzer();
        SubscribeBuildingAnalyzer(BuildingAnalyzer);
    }

    public override void ExportAndExtractBuilding(Action<bool>? callback = null)
    {
        BuildingReader.GetBuilding();
        // Cached data is applied only when the permanent cache holds data and _dataRefreshing is
        // false; otherwise extraction runs without it.
        if (CacheBase<PermamentCacheManager, FPPermamentCacheModel>.Instance.IsDataCached() && !_dataRefreshing)
        {
            PopulateCachedData();
        }
        // BuildingExtracted subscribers are notified before the caller's callback, and both
        // receive the same extraction result.
        BuildingExtractor.ExtractBuildingAsync((extracted) =>
        {
            BuildingExtracted?.Invoke(extracted);
            callback?.Invoke(extracted);
        });
    }

    public override void RefreshBuilding(RefreshTypeEnum refreshType = RefreshTypeEnum.Full)
    {
        // CalculateBuilding runs from the extraction callback, while the session operation below
        // is recorded once extraction has been started, not necessarily after it finishes.
        ExportAndExtractBuilding((_) => CalculateBuilding());
        FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.RefreshButtonClicked);
    }



}
