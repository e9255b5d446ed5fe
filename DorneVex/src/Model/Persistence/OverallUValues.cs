using LiteDB;

namespace DorneVex.Model.Persistence;

/// <summary>
/// The overall U-values computed for the glazed units of one model, keyed by element id; a LiteDB
/// document whose id is the model's name.
/// </summary>
public class OverallUValues
{
    [BsonId]
    public string ModelId { get; set; }
    public Dictionary<int, PanelData> UValues { get; set; }
}
