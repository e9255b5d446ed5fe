/*
 * Holds one segment of a dial: the value range from StartValue to EndValue, its color as text, and
 * warning text with its foreground.
 */
namespace ZenmeTec.View.Controls.ControlModels
{
    public class Guage
    {
        public string Name { get; set; }
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public string ItemColor { get; set; }
        public string ItemWarning { get; set; }
        public string ItemWarningForeground { get; set; }
    }
}
