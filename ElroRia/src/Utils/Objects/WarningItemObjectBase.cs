/*
 * Holds the base data for a warning entry: an id, level and subcategory enum values, and header
 * and description text. None of these raise change notifications.
 */
using DorneVex.Utils;
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects
{
    public class WarningItemObjectBase
    {
        public int WarningId { get; set; }

        public WarningLevelEnum WarningLevel { get; set; }

        public WarningSubCategoryEnum WarningSubCategory { get; set; }

        public string WarningHeader { get; set; }

        public string WarningDescription { get; set; }
    }
}
