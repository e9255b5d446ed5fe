/*
 * Centralises where the glazing analysis data lives on disk and what its LiteDB collections are
 * called. Each store path is built by appending a backslash-separated subpath to the current
 * user's local application data folder. The static _paths list gathers the eight database file
 * paths for callers that read them through Paths. The nested Collections class holds the
 * collection names used inside those stores.
 */
using Autodesk.Revit.DB;

using Microsoft.VisualBasic;

using System;
using System.Collections.Generic;

namespace ZenmeTec.Persistance
{
    internal class PersistenceSettings
    {
        /// <summary>
        /// Folder only, with no file name; it is not in _paths, which lists database files alone.
        /// </summary>
        public static string RENVOLIN_GLAZING_CACHE_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec";
        public static string RENVOLIN_GLAZING_ANALYSIS_EXCLUSION_STORE_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\GAMatExclusionsStore.db";
        public static string RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\GAMaterialStore.db";
        public static string RENVOLIN_GLAZING_ANALYSIS_U_VALUE_OVERRIDES = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\GAUVOverridesStore.db";
        public static string RENVOLIN_GLAZING_ANALYSIS_FAMILY_MATERIAL_STORE_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\GAFamilyMaterialStore.db";
        /// <summary>
        /// Unlike the other stores, this database sits under an ElroRia folder rather than
        /// ZenmeTec.
        /// </summary>
        public static string RENVOLIN_GLAZING_ANALYSIS_OVERALL_U_VALUES = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ElroRia\OverallUValues.db";
        public static string RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\SHGCandVLTValues.db";
        public static string RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\AreaOverrideValues.db";
        public static string RENVOLIN_GLAZING_ANALYSIS_FACING_DIRECTION_OVERRIDE_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZenmeTec\FacingOrientationValues.db";

        /// <summary>
        /// Static initializers run in textual order, so this list must stay below the path fields;
        /// moved above them, it would capture nulls. The fields are public and not readonly, yet
        /// reassigning one later does not update this list.
        /// </summary>
        private static List<string> _paths = new List<string>()
        {
            RENVOLIN_GLAZING_ANALYSIS_EXCLUSION_STORE_PATH,
            RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH,
            RENVOLIN_GLAZING_ANALYSIS_FAMILY_MATERIAL_STORE_PATH,
            RENVOLIN_GLAZING_ANALYSIS_OVERALL_U_VALUES,
            RENVOLIN_GLAZING_ANALYSIS_U_VALUE_OVERRIDES,
            RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH,
            RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH,
            RENVOLIN_GLAZING_ANALYSIS_FACING_DIRECTION_OVERRIDE_PATH
        };
        /// <summary>
        /// Instance property exposing the one shared static list, so a change a caller makes to it
        /// is seen through every PersistenceSettings instance.
        /// </summary>
        public List<string> Paths { get { return _paths; } }

        /// <summary>
        /// Names of the collections inside the LiteDB databases; renaming one means data already
        /// stored under the old name is no longer found by the new name.
        /// </summary>
        public static class Collections
        {
            public const string EXCLUDED_MATERIALS_COLLECTION = "ExcludedMaterialsCollection";
            public const string MATERIALS_COLLECTION = "MaterialsCollection";
            public const string FAMILY_MATERIALS_COLLECTION = "FamilyMaterialsCollection";
            public const string OVERALL_UVALUES_COLLECTION = "OverallUValuesCollection";
            public const string UVALUES_OVERRIDE_COLLECTION = "UValueOverrideCollection";
            public const string SHGC_VLT_VALUES_COLLECTION = "SHGCandVLTValuesCollection";
            public const string AREA_OVERRIDE_VALUES_COLLECTION = "AreaOverrideValuesCollection";
            public const string FACING_DIRECTION_OVERRIDE_COLLECTION = "FacingOrientationOverrideCollection";
        }
    }
}
