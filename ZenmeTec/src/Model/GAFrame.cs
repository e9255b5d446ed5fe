/*
 * Holds a frame's area, length and border flag, and takes its U-value from the assigned material.
 */
using static System.Net.Mime.MediaTypeNames;

namespace ZenmeTec.Model;
internal class GAFrame
{
    public GAFrame()
    {
        IsBorder = false;
    }
    public int Id { get; set; }
    public double Area { get; set; }
    public double Length { get; set; }
    /// <summary>
    /// Material must be assigned before this is read.
    /// </summary>
    public double U_Value => Material.U_Value;
    public GAMaterial Material { get; set; }
    public bool IsBorder { get; internal set; }
}
