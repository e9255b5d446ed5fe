namespace DorneVex.Objects;

/// <summary>
/// A bar or point of a chart; Object is what it stands for (one item or a group of items).
/// </summary>
public class ChartItemObject
{
    public string Name { get; set; }
    public double Value { get; set; }
    public DateTime Date { get; set; }
    public object Object { get; set; }
}
