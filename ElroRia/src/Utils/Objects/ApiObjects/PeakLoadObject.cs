/*
 * One peak: its hour, day, month and value. A default instance has every field at 0.
 */
namespace ElroRia.Utils.Objects.ApiObjects
{
    public class PeakLoadObject
    {
        public int hour { get; set; }
        public int day { get; set; }
        public int month { get; set; }
        public double value { get; set; }
    }
}
