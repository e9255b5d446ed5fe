/*
 * Wraps one curtain wall group's creation model so it can be edited and evaluated. The constructor
 * loads panel and mullion specifications from the document into the model, sets slab offsets, and
 * for specific-opening priorities starts in cill alignment. Changing SelectedCurtainWallAlignment
 * sets the matching default offset through AlignmentOffset, whose setter clamps the cill or head
 * height, moves the wall and refreshes the allowed maximum. CalculateSolarLoadAndDaylighting
 * writes the target values, and GetGridPoints turns horizontal grid heights (mm above the group
 * base, stored in feet) into points.
 */
using Autodesk.Revit.DB;
using DorneVex.Base;
using DorneVex.Extensions;
using DorneVex.Utils;
using ElroRia.Model;
using static ElroRia.Utils.Extensions;
using NLog;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElsaFen.Utils.AddGlazingUtils;

/// <summary>
/// Bindable so a view can show group name, slab offsets, alignment choice, its offset and maximum,
/// and the specification lists; most setters raise change notifications.
/// </summary>
public class CalculatedCurtainWallData : BindableBase
{
    /// <summary>
    /// These two strings are both the options offered in CurtainWallAlignments and the values
    /// compared to decide whether the wall is cill-aligned.
    /// </summary>
    private const string ALIGN_BY_CILL = "Align Cill Height [mm]";
    private const string ALIGN_BY_HEAD_HEIGHT = "Align Head Height [mm]";

    /// <summary>
    /// Public lower bound for SlabOffsetNegative, also used as the minimum gap kept between the
    /// last regular grid and a limit when grids are spaced.
    /// </summary>
    public const double MIN_SOLID_PANEL_HEIGHT = 300;
    private const double MIN_WINDOW_DIMENSION = 600;
    
    private readonly List<FPWallSurfaceModel> _surfaces;
    private readonly double _cillOffset;
    private readonly double _headOffset;
    private readonly double _maintenanceFactor;
    /// <summary>
    /// Average surface sizes scaled by 1000 so they match the millimetre dimensions of the model;
    /// Average needs at least one surface.
    /// </summary>
    private double SurfaceWidth => _surfaces.Average(i => i.Width) * 1000;
    private double SurfaceHeight => _surfaces.Average(i => i.Height) * 1000;
    
    public NewRenvoLinCurtainWallInstance CreationModel { get; }
    public int GroupNumber { get; }

    private string _groupName;
    public string GroupName
    {
        get => _groupName;
        set
        {
            _groupName = value;
            OnPropertyChanged(() => GroupName);
        }
    }

    /// <summary>
    /// Cached result of comparing SelectedCurtainWallAlignment with ALIGN_BY_CILL, read by the
    /// alignment, validation and maximum calculations.
    /// </summary>
    private bool _cwIsAlignedWithCill;
    private double _slabOffsetPositive;
    public double SlabOffsetPositive
    {
        get => _slabOffsetPositive;
        set
        {
            // Negative input becomes 0, so the band above a slab is never below zero.
            _slabOffsetPositive = value > 0
                ? value
                : 0;
            OnPropertyChanged(() => SlabOffsetPositive);
        }
    }

    private double _slabOffsetNegative;
    public double SlabOffsetNegative
    {
        get => _slabOffsetNegative;
        set
        {
            // Anything under MIN_SOLID_PANEL_HEIGHT becomes 300, so the band below a slab is at
            // least 300.
            _slabOffsetNegative = value > MIN_SOLID_PANEL_HEIGHT
                ? value
                : MIN_SOLID_PANEL_HEIGHT;
            OnPropertyChanged(() => SlabOffsetNegative);
        }
    }
    
    private double _alignmentOffset;
    public double AlignmentOffset
    {
        get => _alignmentOffset;
        set
        {
            _alignmentOffset = value;
            OnPropertyChanged(() => AlignmentOffset);
            
            // The offset is clamped before it reaches the model, so the stored field can hold a
            // larger value than the cill or head height actually applied.
            if (_cwIsAlignedWithCill)
                CreationModel.CillHeight = ValidateHeightOffset(value);
            else CreationModel.HeadHeight = ValidateHeightOffset(value);
            
            // Position runs after the clamp so a head-aligned cill is derived from the validated
            // head height; the maximum is refreshed afterwards for the view.
            AdjustCurtainWallPosition();
            SetMaxAlignmentValue();
        }
    }
    
    /// <summary>
    /// Upper limit for AlignmentOffset shown to the user; it is only set by SetMaxAlignmentValue.
    /// </summary>
    private double _maxAlignmentOffset;
    public double MaxAlignmentOffset
    {
        get => _maxAlignmentOffset;
        private set
        {
            _maxAlignmentOffset = value;
            OnPropertyChanged(() => MaxAlignmentOffset);
        }
    }

    private List<PanelSpecification> _glazedPanelSpecifications;
    public List<PanelSpecification> GlazedPanelSpecifications
    {
        get => _glazedPanelSpecifications;
        set
        {
            _glazedPanelSpecifications = value; 
            OnPropertyChanged(() => GlazedPanelSpecifications);
        }
    }
    
    private List<PanelSpecification> _solidPanelSpecifications;
    public List<PanelSpecification> SolidPanelSpecifications
    {
        get => _solidPanelSpecifications;
        set
        {
            _solidPanelSpecifications = value;
            OnPropertyChanged(() => SolidPanelSpecifications);
        }
    }
    
    private List<MullionSpecification> _mullionSpectifications;
    public List<MullionSpecification> MullionSpecifications
    {
        get => _mullionSpectifications;
        set
        {
            _mullionSpectifications = value;
            OnPropertyChanged(() => MullionSpecifications);
        }
    }
    
    /// <summary>
    /// A new list is built on each read, so two reads are not the same instance.
    /// </summary>
    public List<string> CurtainWallAlignments => new()
    {
        ALIGN_BY_CILL,
        ALIGN_BY_HEAD_HEIGHT
    };

    private string _selectedCurtainWallAlignment;
    public string SelectedCurtainWallAlignment
    {
        get => _selectedCurtainWallAlignment;
        set
        {
            _selectedCurtainWallAlignment = value;
            OnPropertyChanged(() => SelectedCurtainWallAlignment);
            // Selecting an alignment resets AlignmentOffset to that alignment's default, which
            // then repositions the wall.
            SetAlignmentChanged();
        }
    }

    public CurtainWallGroup CurtainWallGroup { get; }
    public double GlazedArea { get; private set; }
    public double InverseFrameFactor { get; private set; }
    
    public CalculatedCurtainWallData(int groupNumber,
        CurtainWallGroup group,
        double maintenanceFactor,
        Document doc,
        Logger log)
    {
        // The wall's creation model and surfaces are shared with the group, so the edits below
        // change the group's model.
        CreationModel = group.CreationModel;
        _surfaces = group.Surfaces;
        _maintenanceFactor = maintenanceFactor;
        
        // Set insertion point.
        var cillCentrePoint = _surfaces.Evaluate(.5, group.CurtainWallCillHeightImp);
        CreationModel.InsertionPoint = new XYZ(cillCentrePoint.X, cillCentrePoint.Y, cillCentrePoint.Z);

        // The host wall is resolved in the document from the first wall attached to the model's
        // surface.
        CreationModel.Wall = doc.GetElement(new ElementId(CreationModel.Surface.Walls.First().Element.Id.ElementId));

        GroupNumber = groupNumber;
        // Example: group 3 with surfaces 101 and 102 is named "Group3[S 101,S 102]".
        var surfaceIds = _surfaces
            .Select(i => $"S {i.Id.ElementId}")
            .ToList();
        GroupName = $"Group{GroupNumber}[{string.Join(",", surfaceIds)}]";
        CurtainWallGroup = group;
        // The type name combines the group number with current time parts so repeated runs yield
        // different names.
        CreationModel.WallTypeName = $"Curtain_Wall_Type_{GroupNumber}_{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}{DateTime.Now.Hour}{DateTime.Now.Second}{DateTime.Now.Millisecond}";
        
        // Specifications are reread from the document; the glazed and mullion choices are then
        // matched by name against the new lists, giving null when no name matches.
        var panelSpecifications = CreationUtils.GetPanelSpecifications(doc, log);
        GlazedPanelSpecifications = panelSpecifications
            .Where(i => i.IsGlazed)
            .ToList();
        CreationModel.SelectedGlazedPanelSpecification = GlazedPanelSpecifications
            .FirstOrDefault(i => i.Name == CreationModel.SelectedGlazedPanelSpecification.Name);
        SolidPanelSpecifications = panelSpecifications.Where(i => !i.IsGlazed).ToList();
        // The solid panel choice is not matched by name; it is the first non-glazed specification,
        // or null if there is none.
        CreationModel.SelectedSolidPanelSpecification = SolidPanelSpecifications.FirstOrDefault();

        MullionSpecifications = CreationUtils.GetMullionSpecifications(doc, log);
        CreationModel.SelectedMullionSpecification = MullionSpecifications
            .FirstOrDefault(i => i.Name == CreationModel.SelectedMullionSpecification.Name);
        
        // Going through the setters applies their limits; the negative offset starts at the 300
        // minimum.
        SlabOffsetPositive = 0;
        SlabOffsetNegative = MIN_SOLID_PANEL_HEIGHT;
        
        // Only specific-opening priorities get an alignment; otherwise the alignment stays
        // unselected, _cwIsAlignedWithCill stays false and MaxAlignmentOffset stays 0.
        if (CreationModel.CreationPriority == CreationPriorityEnum.SpecificOpeningCill ||
            CreationModel.CreationPriority == CreationPriorityEnum.SpecificOpeningHead)
        {
            SelectedCurtainWallAlignment = CurtainWallAlignments.First();
            // When alignment is set just above, these readonly fields are still 0, and cill
            // alignment reads _cillOffset, so the applied offset is 0 either way; 2100 is the head
            // default used on later switches.
            _cillOffset = 0;
            _headOffset = 2100;
            SetMaxAlignmentValue();
        }
    }

    /// <summary>
    /// Cill alignment only records the priority; head alignment also derives the cill height from
    /// the head height.
    /// </summary>
    private void AdjustCurtainWallPosition()
    {
        if (_cwIsAlignedWithCill)
        {
            CreationModel.CreationPriority = CreationPriorityEnum.SpecificOpeningCill;
            return;
        }
        
        CreationModel.CreationPriority = CreationPriorityEnum.SpecificOpeningHead;
        var cwTopLine = CurtainWallGroup.GroupSurfacesPoints.Last().Height - CreationModel.HeadHeight;
        CreationModel.CillHeight = CurtainWallGroup.SurfaceGroupHeight - (cwTopLine + CreationModel.Height);
    }

    /// <summary>
    /// Updates the cached flag first because the AlignmentOffset setter and everything it calls
    /// read it.
    /// </summary>
    private void SetAlignmentChanged()
    {
        _cwIsAlignedWithCill = SelectedCurtainWallAlignment == ALIGN_BY_CILL;
        
        AlignmentOffset = _cwIsAlignedWithCill
            ? _cillOffset
            : _headOffset;
    }

    /// <summary>
    /// Limits only the upper end; negative offsets pass through unchanged.
    /// </summary>
    private double ValidateHeightOffset(double value)
    {
        var maxHeight = CurtainWallGroup.SurfaceGroupHeight - CreationModel.Height;

        if (_cwIsAlignedWithCill)
        {
            var firstSurfaceHeight = CurtainWallGroup.GroupSurfacesPoints.First().Height;

            // Example: group 6000, wall 2400, first surface 3000: maxHeight 3600 exceeds 3000, so
            // 3500 becomes 3000; if maxHeight were 2000, 3500 would become 2000.
            if (maxHeight > firstSurfaceHeight && value > firstSurfaceHeight)
            {
                return firstSurfaceHeight;
            }

            if (value > maxHeight)
            {
                return maxHeight;
            }
        }
        else
        {
            // For head alignment the offset cannot exceed the last surface's height.
            var lastSurfaceHeight = CurtainWallGroup.GroupSurfacesPoints.Last().Height;
            
            if (value > lastSurfaceHeight)
            {
                return lastSurfaceHeight;
            }
        }

        return value;
    }

    /// <summary>
    /// Mirrors the limits in ValidateHeightOffset so the maximum shown matches what a value will be
    /// clamped to.
    /// </summary>
    private void SetMaxAlignmentValue()
    {
        if (_cwIsAlignedWithCill)
        {
            var firstSurfaceHeight = CurtainWallGroup.GroupSurfacesPoints.First().Height;
            var maxHeight = CurtainWallGroup.SurfaceGroupHeight - CreationModel.Height;
            MaxAlignmentOffset = maxHeight > firstSurfaceHeight
                ? firstSurfaceHeight
                : maxHeight;
        }
        else
        {
            var lastSurfaceHeight = CurtainWallGroup.GroupSurfacesPoints.Last().Height;
            MaxAlignmentOffset = lastSurfaceHeight;
        }
    }
    
    /// <summary>
    /// Solar load must be computed first: GetSolarLoad sets InverseFrameFactor and GlazedArea,
    /// which GetDaylighting reads.
    /// </summary>
    public void CalculateSolarLoadAndDaylighting()
    {
        CreationModel.TargetSolarLoad = GetSolarLoad();
        CreationModel.TargetDaylighting = GetDaylighting();
    }

    /// <summary>
    /// Passes glazed area per surface scaled down by 1,000,000 (mm² to m²), with sky angle and
    /// internal surface area averaged by surface area; reflectance 0.6 and fritting 1 are fixed.
    /// </summary>
    private double GetDaylighting()
    {
        return CreationUtils.CalculateDaylightFactor(
            InverseFrameFactor,
            GlazedArea / _surfaces.Count / 1000000,
            CreationModel.SelectedGlazedPanelSpecification.DiffusedTransmittance,
            _surfaces.WeightedAverage(i => i.VerticalSkyAngle, j => j.Area),
            _maintenanceFactor,
            _surfaces.WeightedAverage(i => i.AreaOfInternalSurfaces, j => j.Area),
            averageReflectanceInternalSurfaces: 0.6,
            frittingFactor: 1);
    }

    /// <summary>
    /// Combines the area-weighted yearly solar load, shading, glass transmittance, frame factor and
    /// glazed area, divided by the summed perimeter zones scaled down by 1,000,000.
    /// </summary>
    private double GetSolarLoad()
    {
        var sl = _surfaces.WeightedAverage(
            i => i.SolarLoad.SolarLoadResults.YearlyAverage,
            j => j.Area);

        // Only surfaces with shading data take part in the shading average.
        var ishf = GetInverseShadingFactor(_surfaces.Where(i => i.ShadingPercentage != null));
        var pz = _surfaces.Sum(p => p.PerimeterZone);
        
        var frameArea = GetFrameArea();
        // Example: a 2000 x 3000 wall with 1,200,000 frame area gives 1 - 1,200,000 / 6,000,000 =
        // 0.8.
        InverseFrameFactor = 1 - (frameArea / (CreationModel.Width * CreationModel.Height));
        
        var solidPanelArea = GetSolidPanelArea();
        // Glazed area is the full wall face minus frame and solid panel bands.
        GlazedArea = CreationModel.Width * CreationModel.Height - (frameArea + solidPanelArea);

        var t = CreationModel.SelectedGlazedPanelSpecification.SolarTransmittance;
        return sl * ishf * t * InverseFrameFactor * GlazedArea / (pz * 1000000);
    }

    /// <summary>
    /// Returns 1 minus the area-weighted mean shading coverage as a fraction; with no surfaces it
    /// returns 1, and 40 percent coverage gives 0.6.
    /// </summary>
    private double GetInverseShadingFactor(IEnumerable<FPWallSurfaceModel> surfaces)
    {
        var enumerable = surfaces as FPWallSurfaceModel[] ?? surfaces.ToArray();
        // Each surface's coverage is the mean of its shading percentage values, then weighted by
        // surface area.
        var sweightedAvgCoverage = enumerable.Any()
            ? enumerable.WeightedAverage(
                i => i.ShadingPercentage.Average(s => s.Value),
                j => j.Area)
            : 0;
        
        return 1 - sweightedAvgCoverage / 100;
    }
    
    /// <summary>
    /// One slab lies between each pair of floors; example: width 2000, offsets 300 and 0, three
    /// floors gives 2000 x 300 x 2 = 1,200,000.
    /// </summary>
    private double GetSolidPanelArea()
    {
        var numSlabs = CurtainWallGroup.NumberOfFloors - 1;
        return numSlabs <= 0
            ? 0
            : CreationModel.Width * (SlabOffsetNegative + SlabOffsetPositive) * numSlabs;
    }

    /// <summary>
    /// Frame area is treated as mullion width times total frame line length: outer perimeter plus
    /// one full height per vertical grid and one full width per horizontal grid.
    /// </summary>
    private double GetFrameArea()
    {
        var perimeter = CreationModel.Width * 2 + CreationModel.Height * 2;
        
        // Without internal grids both counts are 2; with them, a 2000 width at 900 spacing
        // truncates to 2.
        var numVerticalGrids = CreationModel.CreateInternalGrids
            ? Math.Truncate(CreationModel.Width / CreationModel.VerticalGridDistance)
            : 2;
        
        var numHorizontalGrids = CreationModel.CreateInternalGrids
            ? Math.Truncate(CreationModel.Height / CreationModel.HorizontalGridDistance)
            : 2;
        
        // Example without internal grids: 2000 x 3000 gives 10000 + 2 x 3000 + 2 x 2000 = 20000.
        perimeter += numVerticalGrids * CreationModel.Height;
        perimeter += numHorizontalGrids * CreationModel.Width;

        return CreationModel.SelectedMullionSpecification.Width * perimeter;
    }

    private double ValidateHeight(double height)
    {
        if (height < MIN_WINDOW_DIMENSION)
            return MIN_WINDOW_DIMENSION;
        
        return height > SurfaceHeight 
            ? SurfaceHeight 
            : height;
    }
    
    private double ValidateWidth(double width)
    {
        if (width < MIN_WINDOW_DIMENSION)
            return MIN_WINDOW_DIMENSION;
        
        return width > SurfaceWidth 
            ? SurfaceWidth 
            : width;
    }
    
    private double ValidateCillHeight(double cillHeight)
    {
        var totalHeight = SurfaceHeight - CreationModel.Height;
        
        if (cillHeight < 0)
            return 0;
        
        return cillHeight > totalHeight 
            ? totalHeight 
            : cillHeight;
    }

    /// <summary>
    /// Points share p's X and Y; the vertical base is taken from a corner of the first surface's
    /// bounds, and each grid height in feet is added to it.
    /// </summary>
    internal List<GridPoint> GetGridPoints(XYZ p)
    {
        var points = new List<GridPoint>();
        var gridHeights = GetGridHeightsForFullHeightCWs();
        
        // We need to find the CW position relative to instance p.
        var firstSurfaceBox = CurtainWallGroup.Surfaces[0].GetBounds();
        var firstSurfaceTopLine = firstSurfaceBox.GetCorners()[2];
        var referencePoint = new XYZ(
            p.X,
            p.Y,
            firstSurfaceTopLine.Y);

        // Each point carries its height's flag, true where a solid panel starts above that grid.
        foreach (var gridHeight in gridHeights)
        {
            var point = new XYZ(
                referencePoint.X,
                referencePoint.Y,
                referencePoint.Z + gridHeight.Key);
            points.Add(new GridPoint(point, gridHeight.Value));
        }
        
        return points;
    }
    
    /// <summary>
    /// Walks surfaces bottom up with positionAboveSurfaceGroup in mm from the group base; keys are
    /// heights in feet, and values are true where a solid panel starts above.
    /// </summary>
    private Dictionary<double, bool> GetGridHeightsForFullHeightCWs()
    {
        var gridHeightsDictionary = new Dictionary<double, bool>();
        // Starts at the wall's cill; grids below or at the cill are later discarded by
        // ValidateGridHeight.
        var positionAboveSurfaceGroup = CreationModel.CillHeight;
        double surfacesTotalHeight = 0;
        
        for (var i = 0; i < CurtainWallGroup.Surfaces.Count; i++)
        {
            // Get millimetres.
            var surfaceHeight = CurtainWallGroup.Surfaces[i].Height * 1000;

            if (i == 0 && CurtainWallGroup.Surfaces.Count == 1) // There is only one surface in the valid group.
            {
                if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance < CreationModel.Height)
                {
                    positionAboveSurfaceGroup = CreationModel.CillHeight + CreationModel.HorizontalGridDistance;
                    // Example: cill 0, spacing 1000, height 3000: 1000 is added, 2300 < 3000 so
                    // 2000 is added, then 3300 is not below 3000 and the loop stops.
                    while (positionAboveSurfaceGroup < CreationModel.Height)
                    {
                        ValidateGridHeight(ref gridHeightsDictionary, positionAboveSurfaceGroup, false);
                        // The next step is taken only if it would still leave more than 300 below
                        // the limit.
                        if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance + MIN_SOLID_PANEL_HEIGHT <
                            CreationModel.Height)
                        {
                            positionAboveSurfaceGroup += CreationModel.HorizontalGridDistance;
                            continue;
                        }

                        break;
                    }
                }
            }
            // First surface gets calculated from Bottom upwards.
            else if (i == 0)
            {
                surfacesTotalHeight += surfaceHeight;
                // If the cill is at or above the surfaces seen so far, break leaves the whole
                // loop, so no further surfaces add grids.
                if (positionAboveSurfaceGroup >= surfacesTotalHeight) break;
                // The solid band below the first slab starts SlabOffsetNegative under the top of
                // the first surface.
                var heightWhereNextSolidPanelStarts = surfaceHeight - _slabOffsetNegative;
                if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance <
                    heightWhereNextSolidPanelStarts)
                {
                    positionAboveSurfaceGroup = CreationModel.CillHeight + CreationModel.HorizontalGridDistance;
                    while (positionAboveSurfaceGroup < heightWhereNextSolidPanelStarts)
                    {
                        ValidateGridHeight(ref gridHeightsDictionary, positionAboveSurfaceGroup, false);
                        if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance + MIN_SOLID_PANEL_HEIGHT <
                            heightWhereNextSolidPanelStarts)
                        {
                            positionAboveSurfaceGroup += CreationModel.HorizontalGridDistance;
                            continue;
                        }

                        // A grid at the solid panel's start is marked true, and the position jumps
                        // to it so the next surface continues from there.
                        ValidateGridHeight(ref gridHeightsDictionary, heightWhereNextSolidPanelStarts, true);
                        positionAboveSurfaceGroup = heightWhereNextSolidPanelStarts;

                        break;
                    }
                }
                else
                {
                    ValidateGridHeight(ref gridHeightsDictionary, heightWhereNextSolidPanelStarts, true);
                    positionAboveSurfaceGroup = heightWhereNextSolidPanelStarts;
                }
            }
            // Last surface gets calculated from Top downwards.
            else if (i == CurtainWallGroup.Surfaces.Count - 1)
            {
                surfacesTotalHeight += surfaceHeight;
                if (positionAboveSurfaceGroup >= surfacesTotalHeight) break;
                // Skips the slab band (below plus above) and puts a grid at its top.
                positionAboveSurfaceGroup += _slabOffsetNegative + _slabOffsetPositive;
                ValidateGridHeight(ref gridHeightsDictionary, positionAboveSurfaceGroup, false);

                // On the last surface the head height, less the band above the slab, sets where
                // regular grids end; no solid panel grid is added here.
                var heightWhereNextSolidPanelStarts = positionAboveSurfaceGroup + 
                                                      (CreationModel.HeadHeight - _slabOffsetPositive);
                
                if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance <
                    heightWhereNextSolidPanelStarts)
                {
                    positionAboveSurfaceGroup += CreationModel.HorizontalGridDistance;
                    while (positionAboveSurfaceGroup < heightWhereNextSolidPanelStarts)
                    {
                        ValidateGridHeight(ref gridHeightsDictionary, positionAboveSurfaceGroup, false);
                        if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance + MIN_SOLID_PANEL_HEIGHT <
                            heightWhereNextSolidPanelStarts)
                        {
                            positionAboveSurfaceGroup += CreationModel.HorizontalGridDistance;
                            continue;
                        }

                        break;
                    }
                }
            }
            // Calculated bottom up with solid panels on top and bottom.
            else
            {
                surfacesTotalHeight += surfaceHeight;
                if (positionAboveSurfaceGroup >= surfacesTotalHeight) break;
                // Middle surfaces start the same way as the last one, above the slab band.
                positionAboveSurfaceGroup += _slabOffsetNegative + _slabOffsetPositive;
                ValidateGridHeight(ref gridHeightsDictionary, positionAboveSurfaceGroup, false);

                // The glazed span is the surface height minus both slab bands; the top of it
                // starts the next solid panel.
                var heightWhereNextSolidPanelStarts = positionAboveSurfaceGroup + 
                                                      (surfaceHeight - (_slabOffsetNegative + _slabOffsetPositive));
                
                if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance <
                    heightWhereNextSolidPanelStarts)
                {
                    positionAboveSurfaceGroup += CreationModel.HorizontalGridDistance;
                    while (positionAboveSurfaceGroup < heightWhereNextSolidPanelStarts)
                    {
                        ValidateGridHeight(ref gridHeightsDictionary, positionAboveSurfaceGroup, false);
                        if (positionAboveSurfaceGroup + CreationModel.HorizontalGridDistance + MIN_SOLID_PANEL_HEIGHT <
                            heightWhereNextSolidPanelStarts)
                        {
                            positionAboveSurfaceGroup += CreationModel.HorizontalGridDistance;
                            continue;
                        }

                        ValidateGridHeight(ref gridHeightsDictionary, heightWhereNextSolidPanelStarts, true);
                        positionAboveSurfaceGroup = heightWhereNextSolidPanelStarts;
                        break;
                    }
                }
                else
                {
                    ValidateGridHeight(ref gridHeightsDictionary, heightWhereNextSolidPanelStarts, true);
                    positionAboveSurfaceGroup = heightWhereNextSolidPanelStarts;
                }
            }
        }

        return gridHeightsDictionary;
    }
    
    /// <summary>
    /// Keeps only heights strictly between the cill and the wall's top, converted to feet.
    /// </summary>
    private void ValidateGridHeight(ref Dictionary<double,bool> gridHeights, double height, bool solidPanelAbove)
    {
        if (height > CreationModel.CillHeight && height < CreationModel.CillHeight + CreationModel.Height)
        {
            var feetHeight = FPConvert.Millimetres_To_Feet(height);
            
            // An existing feet key is skipped, so the first flag stored for a height is kept.
            if (gridHeights.ContainsKey(feetHeight)) return;
            gridHeights.Add(FPConvert.Millimetres_To_Feet(height), solidPanelAbove);
        }
    }
}
