/*
 * One solar load value keyed by month, day and hour.
 */
namespace ElroRia.Utils.Objects.ApiObjects
{
    public class SolarLoadItemObject
    {
        public int month { get; set; }
        public int day { get; set; }
        public int hour { get; set; }
        public double value { get; set; }
    }
}
