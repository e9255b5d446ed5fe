using DorneVex.Objects.ApiObjects;

namespace DorneVex.Model;

/// <summary>
/// A glass product of the glass database service (JSON names), also stored nested in local
/// caches. Products are told apart by _id.
/// </summary>
public class GlassModel : GlassThermalModel
{
    public string _id { get; set; }
    public int _v { get; set; }
    public bool epd { get; set; }
    public List<string> regions { get; set; }
    public List<Vendor> vendor { get; set; }
    public List<ProductUrl> product_url { get; set; }
    public string contact_info { get; set; }
    public string source { get; set; }
    public bool custom_data { get; set; }
}
