/*
 * Builds a thermal summary for one curtain wall from its panels and frame sticks. The main
 * constructor reads the wall's computed area in square metres and gathers the frame sticks. It
 * then totals glazed, panel and frame areas with their percentages of the wall area, and finally
 * computes an overall U-value. That order matters because each step reads values set by the one
 * before. GetOverallUValue picks the method from the app options: both methods add panel area
 * times U to frame area times 1/R and divide by wall area, but they filter and group the inputs
 * differently.
 */
using Autodesk.Revit.DB;
using Common_Revit;
using DorneVex.Model;
using DorneVex.Utils;
using ZenmeTec.Revit;
using ZenmeTec.Utils;
using AppSettings = ZenmeTec.Utils.AppSettings;
using ZenmeTec.ViewModels;
using NLog;
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace ZenmeTec.Model
{
    internal partial class GACurtainWallUnit : INotifyPropertyChanged
    {
        private Document _document;
        private Logger _log;

        private GACurtainWallUnit()
        { 
        }
        public GACurtainWallUnit(Wall wall, List<GAWindow> panels, Document document, Logger log)
        {
            _document = document;
            _log = log;
            WallId = wall.Id.IntegerValue;
            Area = GetWallArea(wall);
            Panels = panels;
            Frame = GetFrameSticks(wall);
            PopulatePanelAndFrameAreas();
            GetOverallUValue();
        }
        public void GetOverallUValue()
        {
            // The Default basis selects area weighting; any other option selects the linear heat
            // loss variant. Only the latter raises change notifications for the U-value
            // properties.
            if (AppSettings.FPOptionsBase<AppSettings.GAOptions>.Instance.Options.CalculationBasis == GAOptionsModel.Default)
            {
                CalculateOverallUValue_WeightedArea();
                return;
            }

            CalculateOverallUValue_LinearHeatLoss();
        }
        /// <summary>
        /// Sets only WallId; Panels, Frame and the areas stay unset, so members that read them need
        /// those assigned first.
        /// </summary>
        public GACurtainWallUnit(Wall wall)
        {
            WallId = wall.Id.IntegerValue;
        }

        public int WallId { get; private set; }
        public double Area { get; set; }
        public double Area_Imperial => RevitConvert.ConvertToInternalUnits(Area, DorneVex_22.Enums.RevitUnitType.SquareMeters);
        public double PercentageVisionGlazing { get; set; }
        public double PercentageFrame { get; set; }
        public double OverallUValue { get; set; }
        /// <summary>
        /// Divides by 5.678263; OverallRValue_Imperial multiplies the reciprocal by the same
        /// factor, making it exactly 1 / OverallUValue_Imperial.
        /// </summary>
        public double OverallUValue_Imperial => OverallUValue/Constants.Analysis.IMPERIAL_CONV_CONST;
        public List<GAWindow> Panels { get; set; }
        public List<GAFrame> Frame { get; set; }
        public double PanelArea { get; set; }
        public double GlazedArea { get; set; }

        /// <summary>
        /// Converts from square metres to square feet, whereas Area_Imperial converts to Revit
        /// internal units.
        /// </summary>
        public double GlazedArea_Imperial => RevitConvert.Convert(GlazedArea, DorneVex_22.Enums.RevitUnitType.SquareMeters, DorneVex_22.Enums.RevitUnitType.SquareFeet); 
        public double FrameArea { get; set; }
        public List<GAMaterial> Materials
        {
            get
            {
                // Keeps the first material per name, so distinct material objects sharing a name
                // collapse into one entry.
                return Frame.GroupBy(m => m.Material.Name) // Group by name instead of Id
                                                           .Select(group => group.First().Material)
                                                           .ToList(); 
            }
        }

        /// <summary>
        /// With OverallUValue at 0 this is positive infinity under double division.
        /// </summary>
        public double OverallRValue_Imperial => (1/OverallUValue)*Constants.Analysis.IMPERIAL_CONV_CONST;

        /// <summary>
        /// True whenever at least one frame stick exists, since every stick contributes a material
        /// name.
        /// </summary>
        public bool CWGridHasFrame => Materials.Count > 0;

        /// <summary>
        /// Example: wall 10 m², one panel of 8 m² at U 1.5 gives 12, one frame stick of 2 m² with R
        /// 0.5 gives 2 × 2 = 4, so the overall value is (12 + 4) / 10 = 1.6. Panels with NaN area
        /// or U and frames with zero R or NaN area are skipped, but their area stays in the
        /// wall-area denominator.
        /// </summary>
        private void CalculateOverallUValue_WeightedArea()
        {
            double grossAverageUValue = 0;
            double netAreaWeightedUValue = 0;

            foreach (GAWindow p in Panels)
            {
                if (!double.IsNaN(p.TotalExposedArea) && !double.IsNaN(p.OverallUValue))
                {
                    grossAverageUValue += p.TotalExposedArea * p.OverallUValue;
                }
            }
            foreach (var fr in Frame)
            {
                if (fr.Material.R_Value != 0 && !double.IsNaN(fr.Area))
                {
                    netAreaWeightedUValue += fr.Area * (1 / fr.Material.R_Value);
                }
            }
            OverallUValue = (grossAverageUValue + netAreaWeightedUValue) / Area;
        }

        /// <summary>
        /// Unlike the weighted path, panels are filtered only on a NaN U-value, and frame areas are
        /// summed per material before applying 1/R.
        /// </summary>
        private void CalculateOverallUValue_LinearHeatLoss()
        {
            double grossAverageUValue = 0;
            double netAreaWeightedUValue = 0;

            _log.Debug("Panels:");
            foreach (GAWindow p in Panels.Where(p=>!double.IsNaN(p.OverallUValue)))
            {
                grossAverageUValue += p.TotalExposedArea * p.OverallUValue;

                _log.Debug($"\t\tarea: {p.TotalExposedArea}, overall u-value: {p.OverallUValue}");
            }

            var totalFrameArea = Frame.Sum(a => a.Area);

            // group the frames that have the same material
            // and add the area of each group
            foreach (var m in Frame.GroupBy(m => m.Material))
            {
                // A zero R-value would divide by zero, so those frames add no heat loss but still
                // count in the wall area.
                if (m.Key.R_Value == 0)
                {
                    continue;
                }
                var groupArea = m.Sum(a => a.Area);
                netAreaWeightedUValue += groupArea * (1 / m.Key.R_Value);
            }

            OverallUValue = (grossAverageUValue + netAreaWeightedUValue) / Area;

            OnPropertyChanged(nameof(OverallUValue));
            OnPropertyChanged(nameof(OverallUValue_Imperial));

            _log.Debug($"CalculateOverallUValue_LinearHeatLoss(). overall curtain wall u-value: {OverallUValue}");
        }

        private void PopulatePanelAndFrameAreas()
        {
            // Each percentage is relative to the wall's computed area; for example, 1.5 m² of
            // frame on a 10 m² wall gives 15. A zero Area makes the percentages infinite or NaN.
            GlazedArea = Panels.Sum (p => p.GetVisionGlazingArea());
            PanelArea = Panels.Select(p => p.OpeningDims.Area).Sum();
            FrameArea = Frame.Sum(f => f.Area);
            PercentageFrame = (FrameArea / Area) *100;
            PercentageVisionGlazing = (GlazedArea / Area)*100;
        }

        /// <summary>
        /// Returns 0 when the HOST_AREA_COMPUTED parameter is absent; otherwise converts the
        /// internal-unit value to square metres.
        /// </summary>
        private double GetWallArea(Wall wall)
        {
            var param = wall.get_Parameter(
                BuiltInParameter.HOST_AREA_COMPUTED
            );
            var area = 0.0;

            if (param is not null)
            {
                area = RevitConvert.ConvertFromInternalUnits(param.AsDouble(), DorneVex_22.Enums.RevitUnitType.SquareMeters);
            }

            return area;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
