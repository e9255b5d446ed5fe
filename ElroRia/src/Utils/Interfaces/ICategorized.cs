/*
 * Contract for objects carrying a readable and writable category id and name.
 */
namespace ElroRia.Utils.Interfaces
{
    public interface ICategorized
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
    }
}
