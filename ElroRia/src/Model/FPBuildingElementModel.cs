/*
 * Describes a physical building element with its function, category, child elements, the
 * analytical spaces and surfaces it relates to, and its thermal properties.
 */
using ElroRia.Utils.Enums;
using ElroRia.Utils.Interfaces;
using ElroRia.Utils.Objects;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElroRia.Model
{
    public class FPBuildingElementModel : FPMeshElementModel, ICategorized
    {
        /// <summary>
        /// Virtual so that subtypes can fix the function; FPCurtainSystemElementModel always reads
        /// as Exterior.
        /// </summary>
        public virtual DXElementFunctionEnum Function { get; set; }
        public string CategoryName { get; set; }
        public bool IsRoomBounding { get; set; }
        public List<FPBuildingElementModel> Children { get; set; }
        public List<FPAnalyticalSpaceModel> AnalyticalSpaces { get; set; }
        public List<FPAnalyticalSurfaceModel> AnalyticalSurfaces { get; set; }

        #region Analytical Obejcts Properties
        public FPAnalyticalProperties Properties { get; set; }
        #endregion
    }
}
