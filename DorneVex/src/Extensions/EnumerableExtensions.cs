namespace DorneVex.Extensions;

public static class EnumerableExtensions
{
    /// <summary>
    /// Σ(value·weight) / Σweight; 0 when the sequence is empty or the weights add up to 0.
    /// </summary>
    public static double WeightedAverage<T>(this IEnumerable<T> source, Func<T, double> value, Func<T, double> weight)
    {
        double sum = 0, totalWeight = 0;
        foreach (var item in source)
        {
            var w = weight(item);
            sum += value(item) * w;
            totalWeight += w;
        }

        return totalWeight == 0 ? 0 : sum / totalWeight;
    }

    /// <summary>
    /// Weighted average in which the items of one group share the weight of the group's first
    /// item: Σ(weight / total · value) with total = Σ weight of the first item of each group;
    /// 0 when the total is 0.
    /// </summary>
    public static double WeightedHeatGain<T, TKey>(this IEnumerable<T> source, Func<T, double> value, Func<T, TKey> group, Func<T, double> weight)
    {
        var items = source.ToList();
        var total = items.DistinctByItem(group).Sum(weight);
        return total == 0 ? 0 : items.Sum(i => weight(i) / total * value(i));
    }

    /// <summary>
    /// The first item of each key, in the order of the sequence.
    /// </summary>
    public static IEnumerable<T> DistinctByItem<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
    {
        var seen = new HashSet<TKey>();
        foreach (var item in source)
        {
            if (seen.Add(key(item)))
                yield return item;
        }
    }

    /// <summary>
    /// The next declared value of the enum, the first after the last.
    /// </summary>
    public static T EnumNext<T>(this T value) where T : struct, Enum
    {
        var values = (T[])Enum.GetValues(typeof(T));
        var index = Array.IndexOf(values, value);
        return values[(index + 1) % values.Length];
    }
}
