/*
 * Groups warnings under one category, subcategory and header text; the properties are plain, so
 * changing them raises no notification.
 */
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPElementTestModel
    {
        public WarningCategoryEnum WarningCategory { get; set; }
        public WarningSubCategoryEnum SubCategory { get; set; }
        public string HeaderText { get; set; }
        public List<WarningItemObject> Warnings { get; set; }
    }
}
