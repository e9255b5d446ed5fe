/*
 * Builds and looks up lists of display colours for categories, levels, spaces and analytical
 * surfaces, with one shared instance reachable through a lazily created static property. Each
 * Generate method replaces its whole list, and the matching GetColorFrom method searches that list
 * by unique id or category, returning Transparent when nothing matches. The lists stay null until
 * their Generate method has run, so lookups must come after generation. Surface colours come from
 * the static building data and the chosen display mode, while fixed palette colours are read from
 * the assembly's brush resources.
 */
#region +++++++++++++ [NAMESPACES] +++++++++++++

using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

#endregion

namespace ElroRia.Utils
{
    public class ColorsGenerator
    {
        /// <summary>
        /// Resource lookup used to read named brushes; each lookup result must be a
        /// SolidColorBrush, or the cast yields null and reading its Color throws.
        /// </summary>
        private GetLocalAssemblyResources _resourcesConverter;

        #region [FIELDS]

        /// <summary>
        /// Backing field for Instance; created on first access and then reused, so every caller of
        /// Instance shares the same lists.
        /// </summary>
        private static ColorsGenerator _instance;

        #endregion

        #region [PROPERTIES]

        /// <summary>
        /// Null until GenerateCategoryColors runs; holds one entry per category, except walls,
        /// which get three entries told apart by Function.
        /// </summary>
        public List<SelectionColorObject> CategoryColors { get; private set; }
        /// <summary>
        /// Null until GenerateSpaceColors runs; one entry per space id passed in.
        /// </summary>
        public List<SelectionColorObject> SpacesColors { get; private set; }
        /// <summary>
        /// Null until GenerateAnalyticalSurfacesColors runs; rebuilt whole each time the display
        /// mode changes.
        /// </summary>
        public List<SelectionColorObject> SurfacesColors { get; private set; }
        /// <summary>
        /// Unlike the other lists, this one has a public setter, so callers may also assign it
        /// directly.
        /// </summary>
        public List<SelectionColorObject> LevelsColors { get; set; }
        public static ColorsGenerator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ColorsGenerator();
                }
                return _instance;
            }
        }

        #endregion

        #region [CONSTRUCTOR]

        /// <summary>
        /// The constructor is public, so instances other than Instance can exist, each with its own
        /// lists.
        /// </summary>
        public ColorsGenerator()
        {
            _resourcesConverter = new GetLocalAssemblyResources();
        }

        #endregion

        #region [METHODS]

        /// <summary>
        /// Generates color objects for given levels
        /// </summary>
        /// <param name="levelsId"></param>
        public void GenerateLevelColors(List<string> levelsId)
        {
            // A fresh Random per call means colours differ between calls for the same level ids.
            Random rand = new Random();
            LevelsColors = new List<SelectionColorObject>();

            // A duplicate id adds a second entry, but GetColorFromLevel returns only the first
            // match; an empty list leaves LevelsColors empty, not null.
            foreach (string i in levelsId)
            {
                // Next returns a non-negative int, and the byte cast keeps only its low 8 bits, so
                // each channel lands in 0–255; FromRgb makes the colour fully opaque. For example,
                // 300 becomes 44.
                Color color = Color.FromRgb((byte)rand.Next(), (byte)rand.Next(), (byte)rand.Next());

                LevelsColors.Add(new SelectionColorObject()
                {
                    ElementUniqueId = i,
                    Category = BuiltInCategoryEnum.OST_Levels,
                    Function = DXElementFunctionEnum.None,
                    Color = color
                });
            }
        }

        public void GenerateSpaceColors(List<string> spacesId)
        {
            Random rand = new Random();
            SpacesColors = new List<SelectionColorObject>();  

            foreach (string i in spacesId)
            {
                // Same random opaque colour scheme as for levels; duplicate ids keep only their
                // first entry in practice, since lookups use FirstOrDefault.
                Color color = Color.FromRgb((byte)rand.Next(), (byte)rand.Next(), (byte)rand.Next());

                SpacesColors.Add(new SelectionColorObject()
                {
                    ElementUniqueId = i,
                    Category = BuiltInCategoryEnum.OST_AnalyticSpaces,
                    Function = DXElementFunctionEnum.None,
                    Color = color
                });

            }
        }

        /// <summary>
        /// Generuje kolory dla każdego elementu analitycznego
        /// </summary>
        public void GenerateAnalyticalSurfacesColors(SelectionDisplayEnum selectionDisplay)
        {
           // Reads every analytical surface of the static building and asks GetColorFromSurface
           // for its colour under the given mode, so this must run again after the mode changes
           // for the view to follow.
           SurfacesColors = ElroRia.Utils.BuildingAnalyze.StaticBuildingData.Building.AnalyticalSurfaces.Select(i =>

            new SelectionColorObject
            {
                ElementUniqueId = i.Id.UniqueId,
                Category = BuiltInCategoryEnum.OST_AnalyticSurfaces,
                Function = DXElementFunctionEnum.None,
                Color = GetColorFromSurface(i,selectionDisplay)
            }
           ).ToList();
        }

        /// <summary>
        /// Initializes color for given category
        /// </summary>
        public void GenerateCategoryColors()
        {
            var enums = Enum.GetValues(typeof(BuiltInCategoryEnum));
            Random rand = new Random();
            CategoryColors = new List<SelectionColorObject>();

            // Both brushes are read once per call; their colours go to strings and back through
            // ColorConverter, giving the same colour.
            var brush1 = _resourcesConverter["orangeColor"] as SolidColorBrush;
            var brush2 = _resourcesConverter["creamRed"] as SolidColorBrush;

            string orangeColor = brush1.Color.ToString();
            string creamRed = brush2.Color.ToString();

            // Every enum value gets at least one entry, so a lookup by any defined category finds
            // a colour; categories not listed below get a random opaque colour that changes on
            // each call.
            foreach (BuiltInCategoryEnum i in enums)
            {
                switch (i)
                {
                    // Walls alone get three entries keyed by Function (Exterior orange, Interior
                    // violet, Other black), which GetColorFromElement tells apart for one category
                    // id.
                    case BuiltInCategoryEnum.OST_Walls:

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_Walls,
                            Function = DXElementFunctionEnum.Exterior,
                            Color = (Color)ColorConverter.ConvertFromString(orangeColor)
                        });

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_Walls,
                            Function = DXElementFunctionEnum.Interior,
                            Color = Colors.Violet
                        });

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_Walls,
                            Function = DXElementFunctionEnum.Other,
                            Color = Colors.Black
                        });

                        break;
                    case BuiltInCategoryEnum.OST_Roofs:

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_Roofs,
                            Function = DXElementFunctionEnum.None,
                            Color = (Color)ColorConverter.ConvertFromString(creamRed)
                        });

                        break;
                    case BuiltInCategoryEnum.OST_Floors:

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_Floors,
                            Function = DXElementFunctionEnum.None,
                            Color = Colors.LimeGreen
                        });

                        break;
                    case BuiltInCategoryEnum.OST_Windows:

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_Windows,
                            Function = DXElementFunctionEnum.None,
                            Color = Colors.DodgerBlue
                        });

                        break;
                    case BuiltInCategoryEnum.OST_CurtainWallPanels:
                        
                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_CurtainWallPanels,
                            Function = DXElementFunctionEnum.None,
                            Color = Colors.SkyBlue
                        });

                        break;
                    case BuiltInCategoryEnum.OST_AnalyticSurfaces:

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = BuiltInCategoryEnum.OST_AnalyticSurfaces,
                            Function = DXElementFunctionEnum.None,
                            Color = (Color)ColorConverter.ConvertFromString(creamRed)
                        });
                        break;
                    default:

                        CategoryColors.Add(new SelectionColorObject
                        {
                            ElementUniqueId = null,
                            Category = i,
                            Function = DXElementFunctionEnum.None,
                            Color = Color.FromRgb((byte)rand.Next(), (byte)rand.Next(), (byte)rand.Next())
                        });

                        break;
                }
            }
        }

        /// <summary>
        /// Gets category color for each elements
        /// </summary>
        public Color GetColorFromElement(int categoryId, int function)
        {
            // For category id -2000011 the entry must also match the given function; for every
            // other id the first entry of that category is used and function is ignored.
            // CategoryColors must already be generated, or this throws.
            var colorObject = categoryId == -2000011 ? this.CategoryColors.FirstOrDefault(i => (int)i.Category == -2000011 && (int)i.Function == function) : this.CategoryColors.FirstOrDefault(i => (int)i.Category == categoryId);

            // No entry for the id (or id and function) gives Transparent, so the element is drawn
            // invisible rather than failing.
            if (colorObject == null)
            {
                return Colors.Transparent;
            }

            return colorObject.Color;
        }

        /// <summary>
        /// Gets color for given space
        /// </summary>
        /// <param name="space"></param>
        /// <returns></returns>
        public Color GetColorFromSpace(FPAnalyticalSpaceModel space)
        {
            // Matches on the space's unique id; an unknown space gives Transparent, while a null
            // SpacesColors or space throws.
            return SpacesColors.FirstOrDefault(i => i.ElementUniqueId == space.Id.UniqueId)?.Color ?? System.Windows.Media.Colors.Transparent;
        }

        /// <summary>
        /// Zwraca kolor dla odpowedniego elementu na podstawie typu elementu i wybranego trybu pokazywania wyników wizualnie
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="selectionDisplay"></param>
        /// <returns></returns>
        public Color GetColorFromSurface(FPAnalyticalSurfaceModel surface, SelectionDisplayEnum selectionDisplay)
        {
            // All six dashboard brushes are read on every call, including once per surface when
            // called from GenerateAnalyticalSurfacesColors.
            var brush1 = _resourcesConverter["DashboardBlueColor"] as SolidColorBrush;
            var brush2 = _resourcesConverter["DashboardGreenColor"] as SolidColorBrush;
            var brush3 = _resourcesConverter["DashboardRedColor"] as SolidColorBrush;
            var brush4 = _resourcesConverter["DashboardLightYellow"] as SolidColorBrush;
            var brush5 = _resourcesConverter["DashboardDarkYellow"] as SolidColorBrush;
            var brush6 = _resourcesConverter["DashboardGray"] as SolidColorBrush;

            string dashboardBlueColor = brush1.Color.ToString();
            string dashboardGreenColor = brush2.Color.ToString();
            string dashboardRedColor = brush3.Color.ToString();
            string dashboardLightYellow = brush4.Color.ToString();
            string dashboardDarkYellow = brush5.Color.ToString();
            string dashboardGray = brush6.Color.ToString();

            // Roofs and floors are always blue whatever the display mode; only wall surfaces
            // depend on selectionDisplay.
            if (surface is FPRoofSurfaceModel)
            {
                return (Color)ColorConverter.ConvertFromString(dashboardBlueColor);
            }
            else if (surface is FPFloorSurfaceModel)
            {
                return (Color)ColorConverter.ConvertFromString(dashboardBlueColor);
            }
            else if (surface is FPWallSurfaceModel wall)
            {
                switch (selectionDisplay)
                {
                    // None and Glazing show every wall in the same blue, so walls differ only in
                    // the HeatGain and Daylighting modes.
                    case SelectionDisplayEnum.None:
                    case SelectionDisplayEnum.Glazing:
                        return (Color)ColorConverter.ConvertFromString(dashboardBlueColor);
                    case SelectionDisplayEnum.HeatGain:
                        // A wall without heat gain data is shown blue, the same as a low value.
                        if (wall.HeatGain == null)
                        {
                            return (Color)ColorConverter.ConvertFromString(dashboardBlueColor);
                        }
                        else
                        {
                            // Bands: at most 15 is blue, above 15 and below 25 green, 25 or more
                            // red. For example, 20 gives green and exactly 25 gives red.
                            if (wall.HeatGain.YearlyAverage <= 15)
                            {
                                return (Color)ColorConverter.ConvertFromString(dashboardBlueColor);
                            }
                            else if (wall.HeatGain.YearlyAverage > 15 && wall.HeatGain.YearlyAverage < 25)
                            {
                                return (Color)ColorConverter.ConvertFromString(dashboardGreenColor);
                            }
                            else
                            {
                                return (Color)ColorConverter.ConvertFromString(dashboardRedColor);
                            }
                        }
                    case SelectionDisplayEnum.Daylighting:
                        // Bands: at most 2 gray, above 2 and below 8 dark yellow, 8 or more light
                        // yellow. For example, 2 gives gray and 8 gives light yellow.
                        if (wall.Daylighting <= 2)
                        {
                            return (Color)ColorConverter.ConvertFromString(dashboardGray);
                        }
                        else if (wall.Daylighting > 2 && wall.Daylighting < 8)
                        {
                            return (Color)ColorConverter.ConvertFromString(dashboardDarkYellow);
                        }
                        else
                        {
                            return (Color)ColorConverter.ConvertFromString(dashboardLightYellow);
                        }
                    case SelectionDisplayEnum.Shading:

                        // Shading mode shows every wall gray, without reading any wall value.
                        return (Color)ColorConverter.ConvertFromString(dashboardGray);
                    default:
                        // A mode not handled above breaks out of the switch and falls through to
                        // the red fallback.
                        break;
                }
            }

            // Reached by wall surfaces under an unhandled mode and by any surface that is not a
            // roof, floor or wall.
            return (Color)ColorConverter.ConvertFromString(dashboardRedColor);
        }

        public Color GetColorFromLevel(string levelUniqeId)
        {
            // Matches on the level's unique id; an unknown id gives Transparent, and LevelsColors
            // must be set first or this throws.
            return LevelsColors.FirstOrDefault(i => i.ElementUniqueId == levelUniqeId)?.Color ?? System.Windows.Media.Colors.Transparent;
        }

     
        #endregion
    }
}
