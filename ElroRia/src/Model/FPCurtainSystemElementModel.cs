/*
 * A wall-based element whose function always reads as Exterior, whatever value was assigned.
 */
using ElroRia.Utils.Enums;
using System.Net.NetworkInformation;

namespace ElroRia.Model
{
    public class FPCurtainSystemElementModel : FPWallBaseModel
    {
        public override DXElementFunctionEnum Function
        {
            get
            {
                return DXElementFunctionEnum.Exterior;
            }
        }
    }
}
