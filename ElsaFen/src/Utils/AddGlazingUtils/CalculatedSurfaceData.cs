/*
 * Sizes a row of identical windows for a group of wall surfaces and keeps the glazing percentage,
 * solar load and daylight targets on a shared creation model in step with that size. The
 * constructor raises negative targets to zero. It then either keeps the user's window size, and
 * Calculate derives a window count, or uses a default height and cill, and Calculate derives
 * width, height and cill from a target glazed area kept in _glazedArea. Later edits come through
 * the public setters and the add/remove commands. Each one clamps against the usable size of the
 * first surface, then recomputes separation and the analysis results. Lengths are millimetres
 * internally, and setters convert from feet when the display is not metric.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorneVex.Base;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils.Enums;

namespace ElsaFen.Utils.AddGlazingUtils;

public class CalculatedSurfaceData : ViewModelBase
{
    /// <summary>
    /// Target glazed area in square millimetres, set by the Calculate paths and read when a window
    /// dimension changes to work out how many windows it corresponds to.
    /// </summary>
    private double _glazedArea;
    public List<FPWallSurfaceModel> Surfaces { get; }
    /// <summary>
    /// Only the first surface sets the usable size; e.g. a 6 m wide surface gives 6000 - 500 = 5500
    /// mm.
    /// </summary>
    public double UsableSurfaceWidth => Surfaces.First().Width * 1000 - TOLERANCE;//in mm
    public double UsableSurfaceHeight => Surfaces.First().Height * 1000 - TOLERANCE;//in mm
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
    private NewRenvoLinWindowInstance _creationModel;

    public NewRenvoLinWindowInstance CreationModel
    {
        get => _creationModel;
        set
        {
            _creationModel = value;
            OnPropertyChanged(() => CreationModel);
        }
    }

    private int _numberOfWindows;

    public int NumberOfWindows
    {
        get => _numberOfWindows;
        set
        {
            _numberOfWindows = value;
            OnPropertyChanged(() => NumberOfWindows);
        }
    }

    private bool _canAddWindow;

    public bool CanAddWindow
    {
        get => _canAddWindow;
        set
        {
            _canAddWindow = value;
            OnPropertyChanged(() => CanAddWindow);
        }
    }

    private bool _canRemoveWindow;

    public bool CanRemoveWindow
    {
        get => _canRemoveWindow;
        set
        {
            _canRemoveWindow = value;
            OnPropertyChanged(() => CanRemoveWindow);
        }
    }
    /// <summary>
    /// Each read creates a new DelegateCommand wrapping the private add or remove handler.
    /// </summary>
    public ICommand AddWindowCommand => new DelegateCommand(AddNewWindow);
    public ICommand RemoveWindowCommand => new DelegateCommand(RemoveOneWindow);
    private readonly double _maintenanceFactor;
    private readonly bool _useInitialWindowSizing;
    private readonly bool _initialized;
    /// <summary>
    /// Subtracted once from each surface dimension in mm to give the usable width and height.
    /// </summary>
    private const double TOLERANCE = 500;
    private const double MIN_WINDOW_DIMENSION = 400;
    /// <summary>
    /// Default window height and cill height in mm, used when the initial window size is not taken
    /// from the creation model.
    /// </summary>
    private const double HEIGHT = 1200;
    private const double CILL_HEIGHT = 900;
    private const double WIN_SEPARATION_DIST = 600;
    private const double INVERSE_FRAME_FACTOR = 0.9;//10% frame percent

    /// <summary>
    /// A null SiteLocation throws when the maintenance factor is read, and Surfaces must hold at
    /// least one item because First() throws on an empty list.
    /// </summary>
    public CalculatedSurfaceData(int groupNumber, NewRenvoLinWindowInstance creationModel, List<FPWallSurfaceModel> surfaces,
        FPBuildingManagerModel buildingManager)
    {
        _maintenanceFactor = buildingManager.SiteLocation!.MaintenanceFactor;
        Surfaces = surfaces;
        CreationModel = creationModel;
        GroupNumber = groupNumber;
        // The group name uses the first surface's facade, orientation and element id, and appends
        // the last surface's id when the group has more than one surface.
        GroupName =
            $"{ElroRia.Properties.Resources.Facade} {Surfaces.First().FacadeNumber} ({Surfaces.First().Orientation.ShortString} ), S{Surfaces.First().Id.ElementId}";
        if (Surfaces.Count > 1)
        {
            GroupName += " - S" + Surfaces.Last().Id.ElementId;
        }

        // Starting from one window matters because CalculateForTargetGlazedArea divides the target
        // area by NumberOfWindows.
        NumberOfWindows = 1;

        // Negative targets are raised to zero before any calculation reads them.
        if (CreationModel.TargetSolarLoad < 0)
        {
            CreationModel.TargetSolarLoad = 0;
        }

        if (CreationModel.TargetPercentageGlazing < 0)
        {
            CreationModel.TargetPercentageGlazing = 0;
        }

        if (CreationModel.TargetDaylighting < 0)
        {
            CreationModel.TargetDaylighting = 0;
        }

        // The user's size is kept only when UseInitialGlazingSpecs is set and both height and
        // width are positive. Otherwise height and cill fall back to the 1200 mm and 900 mm
        // defaults, and width is left to the calculation.
        _useInitialWindowSizing =
            ValidateWindowOpening(creationModel.UseInitialGlazingSpecs, creationModel.Height, creationModel.Width);
        if (_useInitialWindowSizing)
        {
            CreationModel.Height = creationModel.Height;
            CreationModel.Width = creationModel.Width;
            CreationModel.CillHeight = creationModel.CillHeight;
        }
        else
        {
            CreationModel.Height = HEIGHT;
            CreationModel.CillHeight = CILL_HEIGHT;
        }

        CreationModel.WindowsAreSpread = creationModel.WindowsAreSpread;
        Calculate();
        // Adding is offered only if one more window of the calculated width fits with the current
        // separation.
        CanAddWindow = DoProposedWindowsFit(CreationModel.Width, _numberOfWindows + 1, CreationModel.SeparationDistance);
        CanRemoveWindow = true;
        // Until this flag is set, the cill, height and width setters return without changing
        // anything.
        _initialized = true;
    }

    public void SetCillHeight(double proposedCillHeight)
    {
        // Values from the UI arrive in feet when the display is not metric and are converted so
        // comparisons use millimetres.
        proposedCillHeight = !FPConvert.IsMetric ? FPConvert.Feet_To_Millimetres(proposedCillHeight) : proposedCillHeight;

        if (!_initialized || CreationModel.CillHeight == proposedCillHeight)
        {
            return;
        }

        // The cill is lowered so the window top stays within the usable height, then floored at
        // zero; e.g. usable height 3000, window height 1200 and a proposed cill of 2000 give 3200
        // > 3000, so the cill becomes 1800.
        if (proposedCillHeight + CreationModel.Height > UsableSurfaceHeight)
        {
            proposedCillHeight =
                UsableSurfaceHeight - CreationModel.Height;
        }

        CreationModel.CillHeight = proposedCillHeight < 0 ? 0 : proposedCillHeight;
    }

    public void SetWindowSeparation(double proposedSpacing)
    {
        proposedSpacing = !FPConvert.IsMetric
            ? FPConvert.Feet_To_Millimetres(proposedSpacing)
            : proposedSpacing;

        if (CreationModel.SeparationDistance == proposedSpacing)
        {
            return;
        }


        if (NumberOfWindows - 1 == 0)
        {
            CreationModel.SeparationDistance = 0;
        }

        // The proposed spacing is kept if every window fits with it. Otherwise the leftover width
        // is shared between the gaps; e.g. usable width 5000 with three 1200 mm windows gives
        // (5000 - 3600) / 2 = 700.
        if (DoProposedWindowsFit(CreationModel.Width, NumberOfWindows, proposedSpacing))
        {
            CreationModel.SeparationDistance = proposedSpacing < 0 ? 0 : proposedSpacing;
        }
        else
        {
            var newSpacing = (UsableSurfaceWidth - (NumberOfWindows * CreationModel.Width)) / (NumberOfWindows - 1);
            CreationModel.SeparationDistance = newSpacing < 0 ? 0 : newSpacing;
        }
    }

    /// <summary>
    /// Spreads the windows with equal gaps at both ends as well as between them, dividing the
    /// leftover width by NumberOfWindows + 1; e.g. 5000 mm with three 1200 mm windows gives 1400 /
    /// 4 = 350. The result goes back to feet on imperial displays because SetWindowSeparation
    /// expects display units.
    /// </summary>
    public void SetWindowsSpread()
    {
        var newSpacing = (UsableSurfaceWidth - (NumberOfWindows * CreationModel.Width)) / (NumberOfWindows + 1);
        SetWindowSeparation(FPConvert.IsMetric ? newSpacing : FPConvert.Millimetres_To_Feet(newSpacing));
    }

    /// <summary>
    /// Shrinks the user's window to fit the usable wall and the target glazed area. Width and
    /// height are capped at the usable size, then width is cut to glazedArea / height. If width
    /// changed, height is recomputed as glazedArea / width, still capped. Whenever height changes,
    /// the cill is lowered so cill plus height stays within the usable height.
    /// </summary>
    private void ValidateInitialWindowSize(double glazedArea)
    {
        var widthFixed = false;
        var heightFixed = false;
        if (CreationModel.Width > UsableSurfaceWidth)
        {
            CreationModel.Width = UsableSurfaceWidth;
            widthFixed = true;
        }

        if (CreationModel.Height > UsableSurfaceHeight)
        {
            CreationModel.Height = UsableSurfaceHeight;
            heightFixed = true;
        }

        CreationModel.CillHeight = CreationModel.CillHeight + CreationModel.Height > UsableSurfaceHeight
            ? UsableSurfaceHeight - CreationModel.Height
            : CreationModel.CillHeight;
        // Example: a 1,000,000 mm² target with a 1200 mm high window allows 833.3 mm of width, and
        // the height is then recomputed as 1,000,000 / 833.3 = 1200.
        var possibleWidth = glazedArea / CreationModel.Height;
        if (CreationModel.Width > possibleWidth)
        {
            CreationModel.Width = possibleWidth;
            if (!widthFixed)
            {
                widthFixed = true;
            }
        }


        if (widthFixed && CreationModel.Width > 0)
        {
            double possibleHeight = glazedArea / CreationModel.Width;
            CreationModel.Height = possibleHeight > UsableSurfaceHeight ? UsableSurfaceHeight : possibleHeight;
            if (!heightFixed)
            {
                heightFixed = true;
            }
        }

        if (heightFixed)
        {
            CreationModel.CillHeight = CreationModel.CillHeight + CreationModel.Height > UsableSurfaceHeight
                ? UsableSurfaceHeight - CreationModel.Height
                : CreationModel.CillHeight;
        }
    }

    /// <summary>
    /// Steps the count down one at a time until the row fits at the current width and separation;
    /// it reaches 0 when not even one window fits.
    /// </summary>
    private int ValidateNumberOfWindows(int proposedNumWindows)
    {
        var doesFit = DoProposedWindowsFit(CreationModel.Width, proposedNumWindows, CreationModel.SeparationDistance);
        while (!doesFit && proposedNumWindows > 0)
        {
            doesFit = DoProposedWindowsFit(CreationModel.Width, --proposedNumWindows, CreationModel.SeparationDistance);
        }

        return proposedNumWindows;
    }

    public void SetWindowHeight(double proposedWindowHeight)
    {
        proposedWindowHeight = !FPConvert.IsMetric
            ? FPConvert.Feet_To_Millimetres(proposedWindowHeight)
            : proposedWindowHeight;

        if (!_initialized || CreationModel.Height == proposedWindowHeight)
        {
            return;
        }

        // Height is capped at the space above the cill, then raised to at least 400 mm. The
        // minimum is applied last, so it wins when the space above the cill is smaller.
        if (proposedWindowHeight > UsableSurfaceHeight - CreationModel.CillHeight)
        {
            proposedWindowHeight =
                UsableSurfaceHeight - CreationModel.CillHeight;
        }

        if (proposedWindowHeight < MIN_WINDOW_DIMENSION)
        {
            proposedWindowHeight = MIN_WINDOW_DIMENSION;
        }

        // Runs before the new height is stored, so the dependency calculation pairs the proposed
        // height with the current width.
        SetWindowDimensionDependencies(proposedWindowHeight, WindowDimension.Height);
        CreationModel.Height = proposedWindowHeight;
        if (CreationModel.WindowsAreSpread)
        {
            SetWindowsSpread();
        }

        // Recomputes glazing percentage, solar load and daylighting from the final count and size.
        UpdateAnalysisResults();
    }

    public void SetWindowWidth(double proposedWindowWidth)
    {
        proposedWindowWidth = !FPConvert.IsMetric
            ? FPConvert.Feet_To_Millimetres(proposedWindowWidth)
            : proposedWindowWidth;

        if (!_initialized || CreationModel.Width == proposedWindowWidth)
        {
            return;
        }

        // Width is capped so the windows alone fill at most the usable width, ignoring separation.
        // The 400 mm minimum sits in the else branch, so it is not applied when the cap was.
        if (proposedWindowWidth * NumberOfWindows > UsableSurfaceWidth)
        {
            proposedWindowWidth = UsableSurfaceWidth / NumberOfWindows;
        }
        else if (proposedWindowWidth < MIN_WINDOW_DIMENSION)
        {
            proposedWindowWidth = MIN_WINDOW_DIMENSION;
        }

        // Runs before the new width is stored, so the area pairs the proposed width with the
        // current height.
        SetWindowDimensionDependencies(proposedWindowWidth, WindowDimension.Width);
        CreationModel.Width = proposedWindowWidth;
        if (CreationModel.WindowsAreSpread)
        {
            SetWindowsSpread();
        }

        UpdateAnalysisResults();
    }

    /// <summary>
    /// Works out what the target glazed area implies for the window count once one dimension
    /// changes. numbOfWindows is how far the target is from the current total, counted in windows.
    /// E.g. a target of 4,320,000 mm², width 1200 and a new height of 600 give 720,000 per window,
    /// and with two windows (4,320,000 - 1,440,000) / 720,000 = 4. The count changes only when that
    /// difference is beyond ±1 and there is already more than one window.
    /// </summary>
    private void SetWindowDimensionDependencies(double proposedValue, WindowDimension changeDimension)
    {
        double changedArea = changeDimension == WindowDimension.Height
            ? proposedValue * CreationModel.Width
            : proposedValue * CreationModel.Height;
        var numbOfWindows = ((_glazedArea - (changedArea * NumberOfWindows)) / changedArea);
        if (numbOfWindows > 1 || numbOfWindows < -1)
        {
            if (NumberOfWindows > 1)
            {
                var width = changeDimension == WindowDimension.Height ? CreationModel.Width : proposedValue;
                NumberOfWindows = GetNumberOfWindows(width, numbOfWindows);
            }
        }

        // These targets are relative to the usable wall area. Both setters then run
        // UpdateAnalysisResults, which sets percentage and solar load again from the first
        // surface's Area.
        CreationModel.TargetPercentageGlazing = ((changedArea * NumberOfWindows) /
                                                 (UsableSurfaceWidth * UsableSurfaceHeight)) *
                                                100;
        CreationModel.TargetSolarLoad = GetSolarLoad(changedArea * NumberOfWindows);
    }

    /// <summary>
    /// Adds the truncated factor to the count, e.g. 2 + 4.7 gives 6. If that is at least 1, it
    /// loops until the row fits. A positive separation is shrunk first, to share the leftover width
    /// or to 0 if none is left, and only at zero separation is the count reduced. A result below 1
    /// is returned unchecked.
    /// </summary>
    private int GetNumberOfWindows(double windowWidth, double newWindowFactor)
    {
        var proposedNumOfWin = NumberOfWindows + (int)newWindowFactor;
        if (proposedNumOfWin >= 1)
        {
            while (!DoProposedWindowsFit(windowWidth, proposedNumOfWin, CreationModel.SeparationDistance))
            {
                if (CreationModel.SeparationDistance > 0)
                {
                    var newSeparation = UsableSurfaceWidth - (proposedNumOfWin * windowWidth);
                    CreationModel.SeparationDistance = newSeparation > 0 ? newSeparation / (proposedNumOfWin - 1) :
                        //if newSeparation is negative and there's a limit of the number of windows then decrease
                        0;
                }
                else
                {
                    proposedNumOfWin--;
                }
            }
        }

        return proposedNumOfWin;
    }

    private void SetNumberOfWindows(int numberOfWindows)
    {
        if (NumberOfWindows < 1)
        {
            NumberOfWindows = 1;
        }

        var changedArea = (_glazedArea / numberOfWindows) / CreationModel.Height;
        while (!DoProposedWindowsFit(changedArea, numberOfWindows, CreationModel.SeparationDistance))
        {
            if (CreationModel.SeparationDistance > 0)
            {
                var newSeparation = UsableSurfaceWidth - (numberOfWindows * changedArea);
                CreationModel.SeparationDistance = newSeparation > 0 ? newSeparation / (numberOfWindows - 1) :
                    //if newSeparation is negative and there's a limit of the number of windows then decrease
                    0;
            }
            else
            {
                numberOfWindows--;
                changedArea = (_glazedArea / numberOfWindows) / CreationModel.Height;
            }
        }


        CreationModel.Width = changedArea;
        NumberOfWindows = numberOfWindows;
        UpdateAnalysisResults();
    }

    /// <summary>
    /// Chooses the path from the flag fixed in the constructor: a kept user size yields a window
    /// count, and a default size yields dimensions for the current count.
    /// </summary>
    protected void Calculate()
    {
        if (_useInitialWindowSizing)
        {
            CalculateNumberOfWindowsForTargetGlazedArea();
        }
        else
        {
            CalculateForTargetGlazedArea();
        }
    }

    private void CalculateNumberOfWindowsForTargetGlazedArea()
    {
        var surface = Surfaces.FirstOrDefault();
        if (surface == null)
        {
            return;
        }

        // The target area comes from the priority in GetGlazedArea and is capped at 95% of the
        // full surface area, before the tolerance is taken off.
        var solarLoad = surface.SolarLoad.SolarLoadResults.YearlyAverage;
        var surfaceWidth = surface.Width * 1000; //from m to mm
        var surfaceHeight = surface.Height * 1000; //from m to mm
        var shadingFactor = GetInverseShadingFactor(surface.ShadingPercentage);
        _glazedArea = GetGlazedArea(solarLoad, surfaceWidth, surfaceHeight, shadingFactor, surface.PerimeterZone);
        var surfaceArea = surfaceWidth * surfaceHeight * 0.95; // 95% of the surface area
        if (_glazedArea > surfaceArea)
        {
            _glazedArea = surfaceArea;
        }

        ValidateInitialWindowSize(_glazedArea);
        var singleWinArea = CreationModel.Width * CreationModel.Height;
        singleWinArea = singleWinArea > _glazedArea ? _glazedArea : singleWinArea;
        // The count is the whole number of windows in the target area, rounded up when the
        // leftover is at least half a window. E.g. 5,000,000 mm² with 1,440,000 mm² windows gives
        // 3 with 680,000 left, which is below 720,000, so 3 stays.
        var remainder = _glazedArea % singleWinArea;
        var possibleNumOfWindows = singleWinArea > 0 ? (int)Math.Abs(_glazedArea / singleWinArea) : 0;
        if (remainder >= (singleWinArea / 2))
        {
            possibleNumOfWindows++;
        }

        // The count is reduced until it fits. When it fits, the windows are spread with equal end
        // gaps.
        NumberOfWindows = ValidateNumberOfWindows(possibleNumOfWindows);
        if (!DoProposedWindowsFit(CreationModel.Width, NumberOfWindows, CreationModel.SeparationDistance))
        {
            CreationModel.SeparationDistance = GetSpacing(surfaceWidth - TOLERANCE, NumberOfWindows, CreationModel.Width);
        }
        else
        {
            SetWindowsSpread();
        }

        // The target area is replaced by the area actually placed, so later dimension edits
        // compare against it.
        _glazedArea = NumberOfWindows * CreationModel.Width * CreationModel.Height;
        var newSolarLoad = CreationUtils.CalculateSolarLoad(solarLoad, shadingFactor,
            CreationModel.GlassSpecification.shgc[0].value, INVERSE_FRAME_FACTOR, surface.PerimeterZone, _glazedArea);

        // The vertical sky angle is computed only while the surface still holds NaN. It is stored
        // on the surface, so later daylight updates reuse it.
        if (double.IsNaN(surface.VerticalSkyAngle))
        {
            surface.VerticalSkyAngle =
                CreationUtils.CalculateVerticalSkyAngle(CreationModel, surface.Altitude);
        }

        // Glazed area is passed to the daylight factor in square metres (mm² / 1,000,000).
        var newDaylight = CreationUtils.CalculateDaylightFactor(INVERSE_FRAME_FACTOR, _glazedArea / 1000000,
            CreationModel.GlassSpecification.vlt, surface.VerticalSkyAngle, _maintenanceFactor,
            surface.AreaOfInternalSurfaces, 0.6, 1.0);

        // The percentage here is against the full surface area, not the usable one.
        CreationModel.TargetPercentageGlazing =
            ((NumberOfWindows * CreationModel.Width * CreationModel.Height) / (surfaceWidth * surfaceHeight)) * 100;
        CreationModel.TargetSolarLoad = newSolarLoad;
        CreationModel.TargetDaylighting = newDaylight;
    }

    /// <summary>
    /// Adding succeeds only if one more window fits with the current width and separation. A failed
    /// attempt disables the add button, and a success re-enables removal.
    /// </summary>
    private void AddNewWindow()
    {
        if (DoProposedWindowsFit(CreationModel.Width, NumberOfWindows + 1, CreationModel.SeparationDistance))
        {
            NumberOfWindows += 1;
            UpdateAnalysisResults();
            if (!CanRemoveWindow)
            {
                CanRemoveWindow = true;
            }
        }
        else
        {
            CanAddWindow = false;
        }
    }

    /// <summary>
    /// Keeps at least one window. Trying to go below disables the remove button, and a removal
    /// re-enables adding.
    /// </summary>
    private void RemoveOneWindow()
    {
        if (NumberOfWindows - 1 >= 1)
        {
            NumberOfWindows -= 1;
            UpdateAnalysisResults();
            if (!CanAddWindow)
            {
                CanAddWindow = true;
            }
        }
        else
        {
            CanRemoveWindow = false;
        }
    }

    /// <summary>
    /// Recomputes all three targets from the current count and size. The surface Area is scaled by
    /// 10^6 to match the glazed area in mm².
    /// </summary>
    private void UpdateAnalysisResults()
    {
        var glazedArea = NumberOfWindows * (CreationModel.Width * CreationModel.Height);
        var surface = Surfaces.FirstOrDefault();
        if (surface == null)
        {
            return;
        }

        CreationModel.TargetPercentageGlazing = glazedArea / (surface.Area * Math.Pow(10, 6)) * 100;
        SetSolarLoad(surface, glazedArea);
        SetDaylighting(glazedArea, surface);
    }

    private void SetDaylighting(double glazedArea, FPWallSurfaceModel surface)
    {
        CreationModel.TargetDaylighting = CreationUtils.CalculateDaylightFactor(INVERSE_FRAME_FACTOR,
            glazedArea / 1000000, CreationModel.GlassSpecification.vlt,
            surface.VerticalSkyAngle, _maintenanceFactor, surface.AreaOfInternalSurfaces, 0.6, 1.0);
    }

    /// <summary>
    /// Solar load for the first surface only: yearly average × unshaded fraction × SHGC × 0.9 ×
    /// area / (perimeter zone × 10^6). With no shading data the average is taken as 1 %, giving an
    /// unshaded fraction of 0.99.
    /// </summary>
    private void SetSolarLoad(FPWallSurfaceModel surface, double glazedArea)
    {
        var shadingFactor = surface.ShadingPercentage == null ? 1 : surface.ShadingPercentage.Average(i => i.Value);
        var inverseShadingFactor = 1 - (shadingFactor / 100);
        CreationModel.TargetSolarLoad =
            (surface.SolarLoad.SolarLoadResults.YearlyAverage * inverseShadingFactor *
             CreationModel.GlassSpecification.shgc[0].value *
             INVERSE_FRAME_FACTOR * glazedArea) / (surface.PerimeterZone * 1000000);
    }

    /// <summary>
    /// Keeps the current window count and height and derives width, height and cill from the target
    /// area in one of three cases.
    /// </summary>
    private void CalculateForTargetGlazedArea()
    {
        var surface = Surfaces.FirstOrDefault();
        if (surface == null)
        {
            return;
        }

        var solarLoad = surface.SolarLoad.SolarLoadResults.YearlyAverage;
        var surfaceWidth = surface.Width * 1000; //from m to mm
        var surfaceHeight = surface.Height * 1000; //from m to mm
        var shadingFactor = GetInverseShadingFactor(surface.ShadingPercentage);
        _glazedArea = GetGlazedArea(solarLoad, surfaceWidth, surfaceHeight, shadingFactor, surface.PerimeterZone);
        var surfaceArea = surfaceWidth * surfaceHeight * 0.95; // 95% of the surface area
        if (_glazedArea > surfaceArea)
        {
            _glazedArea = surfaceArea;
        }

        double newWidth, newHeight;
        double newCill;
        var usableWallWidth = surfaceWidth - TOLERANCE;
        var usableWallHeight = surfaceHeight - TOLERANCE;
        // With a non-zero width, gArea is simply the current total window area. With width 0 it is
        // a full-width row at the current height.
        var gArea = GetProposedWindowArea(NumberOfWindows, CreationModel.Height, CreationModel.CillHeight,
            usableWallWidth,
            usableWallHeight, false, false);
        // Case 1: the target fits at the current height, so width = area / count / height; e.g.
        // 2,880,000 mm² over two 1200 mm high windows gives 1200 mm each. If that row overflows,
        // separation is recomputed with GetSpacing.
        if (_glazedArea <= gArea)
        {
            var winWithFactor = _glazedArea / NumberOfWindows / CreationModel.Height;
            newWidth = winWithFactor;
            newCill = CreationModel.CillHeight;
            newHeight = CreationModel.Height;
            if (!DoProposedWindowsFit(winWithFactor, NumberOfWindows, CreationModel.SeparationDistance))
            {
                CreationModel.SeparationDistance = GetSpacing(usableWallWidth, NumberOfWindows, winWithFactor);
            }
        }
        else if (_glazedArea <= GetProposedWindowArea(NumberOfWindows, CreationModel.Height,
                     CreationModel.CillHeight,
                     usableWallWidth, usableWallHeight, true, false))
        {
            // Case 2: windows fill the usable width less the gaps, and the extra area comes from
            // growing each window downward, lowering the cill by the same amount. E.g. 5000 mm, no
            // separation and two windows give 2500 mm each. A 7,000,000 mm² target at 1200 mm
            // height then adds (7,000,000 - 6,000,000) / 2 / 2500 = 200, so height becomes 1400
            // and cill 700.
            newWidth = (usableWallWidth - CreationModel.SeparationDistance * (NumberOfWindows - 1)) / NumberOfWindows;
            var changeInHeight = ((_glazedArea - (newWidth * CreationModel.Height * NumberOfWindows)) / NumberOfWindows) /
                                 newWidth;
            newCill = CreationModel.CillHeight - changeInHeight;
            newHeight = CreationModel.Height + changeInHeight;
            if (!DoProposedWindowsFit(newWidth, NumberOfWindows, CreationModel.SeparationDistance))
            {
                CreationModel.SeparationDistance = GetSpacing(usableWallWidth, NumberOfWindows, newWidth);
            }
        }
        else
        {
            // Case 3: a full-width glazing band from the floor. The area is capped at usable
            // height × usable width, and the height works out as area / width.
            newCill = 0;
            newWidth = usableWallWidth;
            var maxPossibleGlazedArea = usableWallHeight * newWidth;
            _glazedArea = _glazedArea < maxPossibleGlazedArea ? _glazedArea : maxPossibleGlazedArea;
            var changeInHeight = (_glazedArea - (newWidth * CreationModel.Height)) / newWidth;
            newHeight = newCill + CreationModel.Height + changeInHeight;
        }

        // Uses the unshaded fraction from GetInverseShadingFactor, so a missing shading table
        // counts as no shading.
        var newSolarLoad = solarLoad * shadingFactor * CreationModel.GlassSpecification.shgc[0].value *
                           INVERSE_FRAME_FACTOR * _glazedArea / (surface.PerimeterZone * 1000000);
        if (double.IsNaN(surface.VerticalSkyAngle))
        {
            surface.VerticalSkyAngle =
                CreationUtils.CalculateVerticalSkyAngle(CreationModel, surface.Altitude);
        }

        var newDaylight = CreationUtils.CalculateDaylightFactor(INVERSE_FRAME_FACTOR, _glazedArea / 1000000,
            CreationModel.GlassSpecification.vlt, surface.VerticalSkyAngle, _maintenanceFactor,
            surface.AreaOfInternalSurfaces, 0.6, 1.0);
        CreationModel.Width = newWidth;
        CreationModel.Height = newHeight;
        CreationModel.CillHeight = newCill;
        CreationModel.TargetPercentageGlazing = (NumberOfWindows * newWidth * newHeight) / (surfaceWidth * surfaceHeight) *
                                                100;
        CreationModel.TargetSolarLoad = newSolarLoad;
        CreationModel.TargetDaylighting = newDaylight;
    }

    /// <summary>
    /// Turns the mean shading percentage into an unshaded fraction; e.g. an average of 20 gives
    /// 0.8. Null returns 1, and an empty dictionary throws from Average.
    /// </summary>
    private double GetInverseShadingFactor(Dictionary<DateTime, double> surfaceShadingPercentage)
    {
        if (surfaceShadingPercentage == null)
        {
            return 1;
        }

        //ShadingPercentage (%)
        var shadingFactor = surfaceShadingPercentage.Values.Average(i => i);
        return 1 - (shadingFactor / 100);
    }

    /// <summary>
    /// Returns the target glazed area in mm² for the priority. Heat-gain priorities invert the
    /// solar-load formula, and percentage glazing takes that share of the full surface area. NONE
    /// uses one window of the current size, and any other priority yields 0.
    /// </summary>
    private double GetGlazedArea(double solarLoad, double surfaceWidth, double surfaceHeight, double shadingFactor,
        double perimeterZone)
    {
        switch (CreationModel.TargetPriority)
        {
            case PriorityEnum.TARGET_HEAT_GAIN:
            case PriorityEnum.MAX_HEAT_GAIN:
                return perimeterZone * CreationModel.TargetSolarLoad /
                       (solarLoad * CreationModel.GlassSpecification.shgc[0].value *
                        shadingFactor * INVERSE_FRAME_FACTOR) *
                       1000000;
            case PriorityEnum.PERCENTAGE_GLAZING:
                return surfaceWidth * surfaceHeight * (CreationModel.TargetPercentageGlazing / 100);
            case PriorityEnum.NONE:
                return CreationModel.Width * CreationModel.Height;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Shares the leftover width between the n - 1 gaps, never below 0. One window gets 0 because
    /// it has no gaps.
    /// </summary>
    private double GetSpacing(double usableSurfaceWidth, int numberOfWindows, double singleWinWidth)
    {
        if (numberOfWindows == 1)
        {
            return 0;
        }

        var spacing = (usableSurfaceWidth - (numberOfWindows * singleWinWidth)) / (numberOfWindows - 1);
        return spacing < 0 ? 0 : spacing;
    }

    /// <summary>
    /// Fits when n × width + (n - 1) × spacing ≤ usable width; e.g. 3 × 1200 + 2 × 600 = 4800 ≤
    /// 5000.
    /// </summary>
    private bool DoProposedWindowsFit(double singleWinWidth, int numberOfWindows, double spacing)
    {
        return ((numberOfWindows * singleWinWidth + ((numberOfWindows - 1) * spacing)) <= UsableSurfaceWidth);
    }

    /// <summary>
    /// Any non-zero current width returns width × height × count and ignores the flags. Otherwise
    /// it returns a full-width row: winHeight tall, winHeight + cillHeight when only adjustCill is
    /// set, or the usable height when adjustHeight is set.
    /// </summary>
    private double GetProposedWindowArea(int numberOfWindows, double winHeight, double cillHeight,
        double usableSurfaceWidth,
        double usableSurfaceHeight, bool adjustCill, bool adjustHeight)
    {
        if (CreationModel.Width != 0)
        {
            return CreationModel.Width * winHeight * numberOfWindows;
        }

        if (!adjustCill)
        {
            if (!adjustHeight)
            {
                var singleWindowArea = winHeight * (usableSurfaceWidth / numberOfWindows);
                return numberOfWindows * singleWindowArea;
            }
        }
        else
        {
            if (!adjustHeight)
            {
                var singleWindowArea = (winHeight + cillHeight) * (usableSurfaceWidth / numberOfWindows);
                return numberOfWindows * singleWindowArea;
            }
        }

        var maxGlazedArea = (usableSurfaceHeight) * (usableSurfaceWidth / numberOfWindows);
        return numberOfWindows * maxGlazedArea;
    }

    /// <summary>
    /// This averages solar load, perimeter zone and shading over every surface in the group, while
    /// SetSolarLoad uses the first surface only.
    /// </summary>
    private double GetSolarLoad(double newGlazedArea)
    {
        // find the unshaded fraction from the average shading percentage of the surfaces
        // we need this code because ShadingPercentage can be null since we continue program flow even if shading could not be calculated
        var listShadingPercentages = Surfaces.Where(i => i.ShadingPercentage != null)
                                             .SelectMany(s => s.ShadingPercentage)
                                             .ToList();

        var shgcValue = listShadingPercentages.Any() ? 1 - listShadingPercentages.Average(i => i.Value) / 100 : 1;
        var solarLoad = Surfaces.Average(i => i.SolarLoad.SolarLoadResults.YearlyAverage);
        var perimeterZone = Surfaces.Average(i => i.PerimeterZone);
        // Solar Load (solar load W/m^2)* SHGC (comes from the glass of the window)* 0.9 (10% for the frame and 90% glass ratio in a window) * gross wall area m^2
        return (solarLoad * shgcValue * CreationModel.GlassSpecification.shgc[0].value *
                INVERSE_FRAME_FACTOR *
                newGlazedArea) / (perimeterZone * 1000000);
    }

    /// <summary>
    /// Returns true only when initial sizing is requested and both dimensions are positive.
    /// </summary>
    private bool ValidateWindowOpening(bool useInitialWindowSizing, double winHeight, double winWidth)
    {
        if (!useInitialWindowSizing)
        {
            return false;
        }

        if (winHeight <= 0 || winWidth <= 0)
        {
            return false;
        }

        return true;
    }
}
