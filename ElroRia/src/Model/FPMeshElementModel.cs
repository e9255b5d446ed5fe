/*
 * Base for mesh elements, supplying the orientation, area, faces and warnings shared by spaces,
 * surfaces, openings and building elements.
 */
using DorneVex.Model;
using ElroRia.Utils.Interfaces;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElroRia.Model
{
    public class FPMeshElementModel : FPElementModel, IElementHealth
    {
        public Orientation Orientation { get; set; }
        public double Area { get; set; }
        public IEnumerable<FaceObject> Faces { get; set; }
        public List<WarningItemObjectBase> Warnings { get; set; }
        /// <summary>
        /// Marked Obsolete, so any code that reads or writes it is flagged at build time.
        /// </summary>
        [Obsolete]
        public Color? SelectionColor { get; set; }
    }
}
