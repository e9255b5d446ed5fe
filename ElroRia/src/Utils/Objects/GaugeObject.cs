/*
 * Describes one named gauge band running from a start value to an end value, with its color,
 * warning text and warning foreground stored as strings.
 */
namespace ElroRia.Utils.Objects
{
    public class GaugeObject
    {
        public string Name { get; set; }

        public double StartValue { get; set; }

        public double EndValue { get; set; }

        public string ItemColor { get; set; }

        public string ItemWarning { get; set; }

        public string ItemWarningForeground { get; set; }
    }
}
