/*
 * Defines LiteDB documents for caching materials per model: MaterialsCache is keyed by model id
 * and embeds a list of TempMaterial records, each a flat copy of selected GAMaterial fields.
 */
using DorneVex.Model;
using System.Collections.Generic;
using ZenmeTec.Model;
using LiteDB;
using static ZenmeTec.Model.Constants;

namespace ZenmeTec.Persistance
{
    internal class MaterialsCache
    {
        [BsonId]
        public string ModelID { get; set; }
        public List<TempMaterial> Materials { get; set; }

        public MaterialsCache() { }
    }

    public class TempMaterial
    {
        /// <summary>
        /// Parameterless constructor lets LiteDB create instances when reading documents back.
        /// </summary>
        public TempMaterial() { }

        /// <summary>
        /// Copies the metric U and R values into U_Value and R_Value, so records built here hold
        /// metric figures; the glazing properties come from AnalyticalProperty.
        /// </summary>
        public TempMaterial(GAMaterial gAMaterial)
        {
            Name = gAMaterial.Name;
            Id = gAMaterial.Id;
            ModelName = gAMaterial.ModelName;
            Category = gAMaterial.Category;
            U_Value = gAMaterial.U_Value_Metric;
            R_Value = gAMaterial.R_Value_Metric;
            GlazingProperties = gAMaterial.AnalyticalProperty;
        }

        [BsonId]
        public string Name { get; set; }
        public int Id { get; set; }
        public string ModelName { get; set; }
        public MaterialCategory Category { get; set; }
        public double U_Value { get; set; }
        public double R_Value { get; set; }
        public GlassModel GlazingProperties { get; set; }
    }
}
