/*
 * Checks FPConvert's metric and imperial conversions, the CacheBase file cache and the
 * weighted-average extensions. TestCache writes to a file under a new GUID folder, which the cache
 * test deletes at its end. The third argument of each Assert.Equal is the number of decimal places
 * compared.
 */
using System.IO;
using DorneVex.Base;
using DorneVex.Extensions;
using DorneVex.Utils;
using Xunit;

namespace Tests.DorneVex;

public class UtilsTests
{
    public class Part
    {
        public string Name { get; set; }
        public Dictionary<DateTime, double> Values { get; set; }
    }

    public class CacheModel
    {
        public List<Part> Parts { get; set; }
        public double? Tolerance { get; set; }
    }

    public class TestCache : CacheBase<TestCache, CacheModel>
    {
        public static string FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "cache", "test.bin");

        public override string CacheFileName => FileName;
    }

    [Theory]
    [InlineData(FPConvertEnum.UvalueImp, 20.0, 0.28391315)]                               // R-20 wall → U 0.284 W/m²K
    [InlineData(FPConvertEnum.UValue_SquareMeters_K_to_SquareFeet_F_h, 0.28391315, 20.0)] // and back
    [InlineData(FPConvertEnum.UvalueGlassImp, 0.3, 1.7034789)]                            // glass U 0.30 Btu/h·ft²·°F
    [InlineData(FPConvertEnum.CoefLow, 1.7034789, 0.3)]                                   // and back
    [InlineData(FPConvertEnum.UvalueImp, 0.0, 0.0)]                                       // no division by zero
    public void ConvertsPerformanceBetweenMetricAndImperial(FPConvertEnum kind, double value, double expected)
    {
        Assert.Equal(expected, FPConvert.Convert(kind, value), 6);
    }

    [Fact]
    public void ConvertsLengthsAreasAndHeatGain()
    {
        // 10 ft is 3048 mm and back; 10 m² is 107.639104 ft²; a metric heat gain of 30 gives
        // 9.50995 in imperial units.
        Assert.Equal(3048.0, FPConvert.Feet_To_Millimetres(10), 9);
        Assert.Equal(10.0, FPConvert.Millimetres_To_Feet(3048), 9);
        Assert.Equal(107.639104, FPConvert.SquareMetersToSquareFeet(10), 6);
        Assert.Equal(9.50995, FPConvert.MetricHeatGain_To_ImperialHeatGain(30), 5);
    }

    [Fact]
    public void CacheIsWrittenToItsFileAndReadBackByAnotherManager()
    {
        var day = new DateTime(2024, 6, 21, 12, 0, 0);
        var parts = new List<Part> { new() { Name = "wall", Values = new() { [day] = 0.5 } } };

        Assert.True(TestCache.Instance.SetCacheModel(parts));
        Assert.True(TestCache.Instance.SetCacheModel(new List<int> { 4, 2 }));  // no property of this type
        // GetCache is expected to return the same instance while the file exists.
        Assert.Same(TestCache.Instance.GetCache(), TestCache.Instance.GetCache());

        // A second manager has nothing in memory, so it must read back the file the singleton
        // wrote.
        var reader = new TestCache();
        Assert.True(reader.IsDataCached());
        Assert.Equal(0.5, reader.GetCachedModel<List<Part>>().Single().Values[day]);
        Assert.Equal(new List<int> { 4, 2 }, reader.GetCachedModel<List<int>>());

        File.Delete(TestCache.FileName);  // the settings screen empties the cache folder
        // Once the file is gone the singleton must return null instead of its earlier instance.
        Assert.Null(TestCache.Instance.GetCache());
        // Removes the GUID folder two levels above the cache file.
        Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(TestCache.FileName)), true);
    }

    [Fact]
    public void WeightedFiguresIgnoreEmptyWeightsAndCountEachGroupOnce()
    {
        var surfaces = new[] { (value: 2.0, space: 1, zone: 10.0), (value: 4.0, space: 1, zone: 10.0), (value: 6.0, space: 2, zone: 30.0) };

        // (2·10 + 4·10 + 6·30) / (10 + 10 + 30) = 240 / 50 = 4.8; an empty sequence gives 0
        // instead of dividing by zero.
        Assert.Equal(4.8, surfaces.WeightedAverage(i => i.value, i => i.zone), 9);
        Assert.Equal(0.0, surfaces.Take(0).WeightedAverage(i => i.value, i => i.zone));
        // total = 10 + 30 (first surface of each space): 10/40·2 + 10/40·4 + 30/40·6
        Assert.Equal(6.0, surfaces.WeightedHeatGain(i => i.value, i => i.space, i => i.zone), 9);
    }
}
