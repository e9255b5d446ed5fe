namespace DorneVex.Objects.ApiObjects;

/// <summary>
/// Maker of a glass product (JSON names of the glass database service).
/// </summary>
public class Vendor
{
    public string _id { get; set; }
    public string name { get; set; }
}
