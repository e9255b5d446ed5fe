/*
 * Keeps one shared map from style keys to analysis display style ids. CreateAndAssignAVFGAZones
 * fills the zones entry by reusing the named style in the active document or by building a new
 * one. The two SelectActiveDisplay overloads read that entry, so the create method must run first.
 * The queued overload defers the view change to a transaction, while the direct overload changes
 * the active view at once and so needs an open transaction, as the create method does.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Common_Revit;
using Common_Revit.Transactions;
using System.Collections.Generic;

namespace ZenmeTec.Revit
{
    public class GARevitDisplayStyles
    {
        private static GARevitDisplayStyles _instance;
        /// <summary>
        /// Only the key "AnalysisDisplayStyle_Zones" is ever written here, and each id is valid
        /// only in the document it was found or created in.
        /// </summary>
        public Dictionary<string, ElementId> RevitDisplayStylesDictionary { get; private set; }
        public static GARevitDisplayStyles Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = new GARevitDisplayStyles();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Because the constructor is public, other instances can exist beside Instance, and each
        /// one has its own dictionary.
        /// </summary>
        public GARevitDisplayStyles()
        {
            RevitDisplayStylesDictionary = new Dictionary<string, ElementId>();
        }

        public void CreateAndAssignAVFGAZones(UIApplication app)
        {
            //create color settings
            string displayName = "FP_GA_Zones";
            ElementId disId = AnalysisDisplayStyle.FindByName(app.ActiveUIDocument.Document, displayName);
            // There are three cases: the style exists and the key is missing, so the id is added;
            // the style exists and the key is present, so the id is overwritten; or the style is
            // not found, so it is created.
            if (disId != ElementId.InvalidElementId && !RevitDisplayStylesDictionary.ContainsKey("AnalysisDisplayStyle_Zones"))
            {
                RevitDisplayStylesDictionary.Add("AnalysisDisplayStyle_Zones", disId);
            }
            else if (disId != ElementId.InvalidElementId && RevitDisplayStylesDictionary.ContainsKey("AnalysisDisplayStyle_Zones"))
            {
                RevitDisplayStylesDictionary["AnalysisDisplayStyle_Zones"] = disId;
            }
            else
            {
                AnalysisDisplayColoredSurfaceSettings colorSurfaceSettings = RevitUtils.GetColoredSurfaceSettings(app.ActiveUIDocument.Document.Application.VersionNumber);
                AnalysisDisplayLegendSettings legendSettings = new AnalysisDisplayLegendSettings();
                AnalysisDisplayColorSettings colorSettings = new AnalysisDisplayColorSettings();

                double height = 50;
                // The ramp runs from white at the minimum to this blue at the maximum.
                Autodesk.Revit.DB.Color maxColor = new Autodesk.Revit.DB.Color(0, 178, 216);
                Autodesk.Revit.DB.Color minColor = new Autodesk.Revit.DB.Color(255, 255, 255);
                colorSettings.MinColor = minColor;
                colorSettings.MaxColor = maxColor;

                Autodesk.Revit.DB.Color intermidiateColor = new Autodesk.Revit.DB.Color(0, 177, 215);
                List<AnalysisDisplayColorEntry> colors = new List<AnalysisDisplayColorEntry>();
                // This single intermediate entry sits at value 50.
                AnalysisDisplayColorEntry entry = new AnalysisDisplayColorEntry(intermidiateColor, height);
                colors.Add(entry);

                colorSettings.SetIntermediateColors(colors);

                //fill legendSettings
                legendSettings.ShowLegend = false;
                // Five steps are set even though the legend is hidden.
                legendSettings.NumberOfSteps = 5;

                AnalysisDisplayStyle disStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(
                    app.ActiveUIDocument.Document,
                    displayName,
                    colorSurfaceSettings,
                    colorSettings, legendSettings);

                // The key can still be present from an earlier call, for example one against
                // another document, so the entry is overwritten rather than added twice.
                if (RevitDisplayStylesDictionary.ContainsKey("AnalysisDisplayStyle_Zones"))
                {
                    RevitDisplayStylesDictionary["AnalysisDisplayStyle_Zones"] = disStyle.Id;
                }
                else
                {
                    RevitDisplayStylesDictionary.Add("AnalysisDisplayStyle_Zones", disStyle.Id);
                }
            }
        }

        public void SelectActiveDisplay(string style, RevitTransactionManager manager)
        {
            // A null style is skipped silently. A key not in the dictionary throws only later,
            // when the queued transaction runs.
            if (style != null)
            {
                manager.AddToTransactionQueue(new RevitTransaction("Select analysis display style", (app) =>
               {
                   // The lookup happens when the transaction executes, not when it is queued, so
                   // the id stored at that moment is the one applied.
                   app.ActiveUIDocument.ActiveView.AnalysisDisplayStyleId = RevitDisplayStylesDictionary[style];
               }));
            }
        }

        public void SelectActiveDisplay(UIApplication app)
        {
            // If the create method has not run, nothing happens.
            if (RevitDisplayStylesDictionary.ContainsKey("AnalysisDisplayStyle_Zones"))
            {
                _ = app.ActiveUIDocument.Document.Title;
                app.ActiveUIDocument.ActiveView.AnalysisDisplayStyleId = RevitDisplayStylesDictionary["AnalysisDisplayStyle_Zones"];
            }
        }
    }
}
