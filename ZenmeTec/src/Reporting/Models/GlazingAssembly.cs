/*
 * Summary of one glazing assembly for the report: category and name stay settable, while area, its
 * share of the total and the average U-factor, R-value, SHGC and VLT are get-only and fixed at
 * construction.
 */
namespace ZenmeTec.Reporting.Models
{
    public class GlazingAssembly
    {
        public string category { get; set; }
        public string name { get; set; }
        public double total_area { get; }
        public double percentage_total_area { get; }
        public double ave_u_factor { get; }
        public double ave_r_value { get; }
        public double ave_shgc { get; }
        public double ave_vlt { get; }

        /// <summary>
        /// Arguments are stored as given, with no unit conversion or range checks, so
        /// percentageTotalArea keeps whatever scale the caller uses.
        /// </summary>
        public GlazingAssembly(string assemblyCategory, string assemblyName,
            double totalArea, double percentageTotalArea,
            double aveUFactor, double aveRValue,
            double aveSHGC, double aveVLT)
        {
            category = assemblyCategory;
            name = assemblyName;
            total_area = totalArea;
            percentage_total_area = percentageTotalArea;
            ave_u_factor = aveUFactor;
            ave_r_value = aveRValue;
            ave_shgc = aveSHGC;
            ave_vlt = aveVLT;
        }
    }
}
