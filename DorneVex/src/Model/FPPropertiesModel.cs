namespace DorneVex.Model;

/// <summary>
/// The analytical properties written for one model into the local FPProperties.json file.
/// </summary>
public class FPPropertiesModel
{
    public string ModelName { get; set; }
    public List<FPPropertyModel> Items { get; set; }
}
