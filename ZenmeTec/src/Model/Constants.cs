using HelixToolkit.Wpf.SharpDX;

namespace ZenmeTec.Model
{
    public class Constants
    {
        public static string ModelName { get; internal set; }

        // if this flag is changed to TRUE 
        // then additional logging will be provided
        public static bool DebugLoggingEnabled { get; private set; }        
        public static bool ShowCameraInfo { get; private set; }

        public static void SetCameraInfoDisplay(bool showInfo)
        {
            ShowCameraInfo = showInfo;
        }

        /// <summary>
        /// Display this text information about the tool to the user.
        /// This could be to explain the material categories or to 
        /// show information about the development
        /// </summary>
        public enum InfoPanel
        {
            UsageNotes,            
            CurtainWallInfo,
            ZoneInfo,
            Context
        }

        public static class Revit
        {
            public const double INVALID_ELEMENT_ID = -1.0;
        }

        public static class RevitDisplayStyle
        {
            public const string ZONES = "AnalysisDisplayStyle_Zones";
        }

        public static class Help
        {
            public const string OVERVIEW = "1. Materials: Assign categories and U- or R-Factors to geometry based on its material. \n2. Exposed Faces: Update Centre-of-panel and Edge-of-panel U-Factors. \n3. Populate all window and curtain wall panel family types that are useful.\n4. Export to an online report for an overview of the glazed assemblies in the project or export to CSV file format for a full breakdown of the assemblies.\n5. Exporting to Online report or CSV file will save analytical properties to be read by ElroRia for Revit.";

            public const string MATERIALS = "Materials: \nAssign categories and U- or R-Factors to geometry based on its material. \nUse the 'Excluded' category to ignore geometry modelled with that material if necessary. \nClick 'Refresh Zones' to update the exposed performance zones for the overall unit. ";

            public const string EXPOSED_FACES = "Exposed Faces: \nUpdate Centre-of-panel and Edge-of-panel U-Factors";
        }

        public static class Convertion
        {
            public const double SQR_FT_TO_SQR_METRES = 0.092903040;
        }

        public static class Conversion
        {
            public const double SQR_FT_TO_SQR_METRES = 0.092903040;
        }

        public static class Analysis
        {
            public const double PSI_VALUE = 0.1;
            public const double PSI_VALUE_MIN = 0.01;
            public const double PSI_VALUE_MAX = 0.29;
            public const double IMPERIAL_CONV_CONST = 5.678263;

            public const double DEFAULT_MULLION_R_VALUE = 1.0;
            public const double CENTRE_OF_PANEL_OFFSET = 63.5;

            /// <summary>
            /// W/m² K
            /// </summary>
            public const double EOP_DEFAULT_VALUE = 5.678263;

            public const double DEFAULT_SHGC_VALUE = 0.7;
            public const double DEFAULT_VLT_VALUE = 0.8;

        }

        public static class Errors
        {
            public const string NO_REVIT_ELEMENT = @"No material from Revit";
        }

        public enum ExportType
        {
            Csv = 0,
            Html = 1
        }

        public static class Units
        {
            public const string WATTS_PER_METRE_SQR_KELVIN = "W/m² K";
            public const string BTU_PER_HOUR_SQR_FOOT = "BTU/hr ft²";
        }

        public static class Strings
        {
            public const string NONE = "None";
            public const string FRAME = "Frame";
        }

        public static class VersionPhase
        {
            public const string ALPHA = " Alpha";
            public const string BETA = " Beta";
            public const string RELEASE_CANDIDATE = " RC";
            public const string RELEASE = " R";
        }

        /// <summary>
        /// Check the type of view context
        /// </summary>
        public enum ViewContext
        {
            Windows = 0,
            CurtainWalls,
            CurtainWallPanels,
            CurtainWallSubPanels
        }

        /// <summary>
        /// Polygon's can either be inside or outside a container polygon
        /// Outside (O): The polygon does not overlap with the container polygon
        /// InnerOffest (I): The offset polygon extents are within the extnts
        /// of the container polygon. The extents is the rectangle that completed
        /// overs the complete polygon. The actual bounding area is smaller than
        /// the extents
        /// </summary>
        public enum PolygonType
        {
            Outer = 0,
            InnerOffset = 1,
            OVERALL = 2
        }

        public enum RevitSelection
        {
            Selection = 0,
            Deselection = 1,
        }

        public enum MaterialCategory
        {
            None,
            GlazedUnit,
            SolidUnit,
            Frame,
            Transom,
            Mullion,
            Divider,
            Excluded
        }

        /// <summary>
        /// The panel edge for the zone class
        /// </summary>
        public enum PanelEdges
        {
            /// <summary>
            /// the center of panel
            /// </summary>
            Centre,

            /// <summary>
            /// side 1 could refer to the left or the top
            /// </summary>
            Side1,

            /// <summary>
            /// side 2 could refer to the right or the right
            /// </summary>
            Side2,

            /// <summary>
            /// dual pane glazed - special case
            /// </summary>
            Side3,

            /// <summary>
            /// dual pane glazed - special case
            /// </summary>
            Side4
        }
    }
}
