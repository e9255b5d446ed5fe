/*
 * Base for elements drawn as lines: a Helix LineBuilder, a thickness, a non-nullable selection
 * colour, and the same Warnings list shape that mesh elements use.
 */
using ElroRia.Utils.Interfaces;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;

namespace ElroRia.Model
{
    public class FPLineElementModel : FPElementModel, IElementHealth
    {
        public LineBuilder Line { get; set; }
        public double LineThickness { get; set; }
        public Color SelectionColor { get; set; }
        public List<WarningItemObjectBase> Warnings { get; set; }
    }
}
