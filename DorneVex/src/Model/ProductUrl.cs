/*
 * One product link, held in GlassModel's product_url list under JSON names.
 */
namespace DorneVex.Model;

public class ProductUrl
{
    public string url { get; set; }
}
