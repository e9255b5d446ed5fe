/*
 * Describes a mullion type by name, type name, Revit element Id and width; the width feeds
 * frame-width sums in the curtain wall sizing.
 */
using Autodesk.Revit.DB;
using System;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class MullionSpecification : ICloneable
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public ElementId RevitId { get; set; }

        public double Width { get; set; }

        public object Clone()
        {
            // Shallow copy: the new instance shares the same ElementId reference.
            return new MullionSpecification
            {
                Name = this.Name,
                TypeName = this.TypeName,
                RevitId = this.RevitId,
                Width = this.Width
            };
        }
    }
}
