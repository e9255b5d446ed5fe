/*
 * Pairs a building element with a coverage value and derives from FPCloneableModel.
 */
using DorneVex.Model;
using ElroRia.Model;

namespace ElroRia.Utils.Objects
{
    public class HostObject : FPCloneableModel
    {
        public FPBuildingElementModel Element { get; set; }

        public double Coverage { get; set; }
    }
}
