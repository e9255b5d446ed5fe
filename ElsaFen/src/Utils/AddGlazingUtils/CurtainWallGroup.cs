/*
 * Groups vertically stacked wall surfaces into one region and sizes a curtain wall on it, writing
 * width, height, cill and head heights back into the shared CreationModel. The constructor seeds
 * the group from one surface. AddNeighbourAbove then stacks further surfaces on top, growing
 * SurfaceGroupHeight and recording each in _verticalOrder so the top surface can be found later.
 * Once the group is built, SetSurfaceOpenings or CalculateSurfaceOpenings_SolarLoad clamps or
 * computes the opening for the chosen creation priority. Several paths also lower the seed
 * surface's corner points through DropPreviewCillHeight so a preview shows the dropped cill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DorneVex.Base;
using DorneVex.Extensions;
using DorneVex.Utils;
using Common_Revit;
using DorneVex_22.Enums;
using ElroRia.Model;
using ElroRia.Utils;
using SharpDX;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class CurtainWallGroup : BindableBase
    {
        /// <summary>
        /// Maps stacking position to surface Id: key 0 is the seed surface and each surface added
        /// above gets the next key, so the highest key identifies the top surface.
        /// </summary>
        readonly Dictionary<int, int> _verticalOrder;
        /// <summary>
        /// Margin subtracted from the group width wherever a maximum curtain wall width is taken,
        /// e.g. a group 5000 wide allows at most 4500.
        /// </summary>
        private const double TOLERANCE = 500;
        private const double MINIMUM_CURTAIN_WALL_AREA = 600;
        /// <summary>
        /// Last key used in _verticalOrder; it is pre-incremented, so the first neighbour above
        /// gets key 1.
        /// </summary>
        private int _topCounter;
        readonly double _originalCillHeight;

        /// <summary>
        /// 95% of the group's face area; the percentage paths raise the head only while the
        /// remaining area stays within it.
        /// </summary>
        private double UsableSurfaceArea => SurfaceGroupHeight * SurfaceGroupWidth * 0.95;   //mm2

        /// <summary>
        /// Counts the distinct Y values of the surfaces' left corners, so surfaces sharing a Y
        /// count once.
        /// </summary>
        public int NumberOfFloors => GroupSurfacesPoints.Select(s => s.LeftCorner.Y).Distinct().Count();

        public NewRenvoLinCurtainWallInstance CreationModel { get; }
        public List<CurtainWallPoints> GroupSurfacesPoints { get; }

        public double SurfaceGroupWidth { get; private set; }
        public double SurfaceGroupHeight { get; private set; }

        public List<FPWallSurfaceModel> Surfaces { get; set; }

        public double CurtainWallWidthImp =>
            RevitConvert.ConvertToInternalUnits(CreationModel.Width, RevitUnitType.UT_Length);

        public double CurtainWallHeightImp =>
            RevitConvert.ConvertToInternalUnits(CreationModel.Height, RevitUnitType.UT_Length);

        public double CurtainWallCillHeightImp =>
            RevitConvert.ConvertToInternalUnits(CreationModel.CillHeight, RevitUnitType.UT_Length);

        public double StoreyHeightImp =>
            RevitConvert.ConvertToInternalUnits(CreationModel.StoreyHeight, RevitUnitType.UT_Length);

        /// <summary>
        /// Evaluates the creation surface at parameter 0.5 and the cill height converted to Revit
        /// internal units.
        /// </summary>
        public Vector3 GroupCentrePoint => CreationModel.Surface.Evaluate(0.5, CurtainWallCillHeightImp);
        
        /// <summary>
        /// Seeds the group from one surface: its points take order key 0 and the group size is the
        /// first surface model's Width and Height scaled by 1000; surfaces must not be empty, since
        /// First throws otherwise.
        /// </summary>
        public CurtainWallGroup(NewRenvoLinCurtainWallInstance model, CurtainWallPoints points, List<FPWallSurfaceModel> surfaces)
        {
            CreationModel = model;
            Surfaces = surfaces;
            _originalCillHeight = model.CillHeight;
            _verticalOrder = new Dictionary<int, int> { {0, points.Id}};
            GroupSurfacesPoints = new List<CurtainWallPoints> {points};

            SurfaceGroupHeight = surfaces.First().Height * 1000;
            SurfaceGroupWidth = surfaces.First().Width * 1000;

            // The starting cill becomes the maximum cill, and the maximum width is the group width
            // less TOLERANCE.
            CreationModel.MaxCillHeight = model.CillHeight;
            CreationModel.MaxCurtainWallWidth = SurfaceGroupWidth - TOLERANCE;
        }

        /// <summary>
        /// Attempts to add a neighbouring surface above to the curtain wall group.
        /// </summary>
        public void AddNeighbourAbove(CurtainWallPoints neighbour)
        {
            // The points are appended and keyed before AddToGroupHeight runs, so the new surface
            // already counts as the top when later sizing looks it up.
            GroupSurfacesPoints.Add(neighbour);
            _verticalOrder.Add(++_topCounter, neighbour.Id);
            AddToGroupHeight(neighbour);
        }

        /// <summary>
        /// Determines and sets the required surface openings.
        /// </summary>
        public void SetSurfaceOpenings()
        {
            // Caps the requested height at the group height, e.g. a requested 3500 on a 3000 group
            // becomes 3000.
            var propCwHeight = CreationModel.Height <= SurfaceGroupHeight
                ? CreationModel.Height
                : SurfaceGroupHeight;

            switch (CreationModel.CreationPriority)
            {
                // Percentage mode applies the capped height first, then recomputes width, height,
                // cill and head to meet the target glazing ratio.
                case CreationPriorityEnum.PercentageOpening:
                    CreationModel.Height = propCwHeight;
                    CalculateSurfaceOpeningsPercentageOpening();
                    break;
                case CreationPriorityEnum.SpecificOpeningCill:
                case CreationPriorityEnum.SpecificOpeningHead:
                default:
                {
                    // Keeps the requested height so the head-priority branch can move the preview
                    // cill by however much the height changed.
                    var heightAdjustment = CreationModel.Height;
                    CreationModel.Height = CalculateCurtainWallHeight(propCwHeight);
                    if (CreationModel.CreationPriority == CreationPriorityEnum.SpecificOpeningHead)
                    {
                        // Head priority keeps the head fixed and derives the cill from it: with
                        // group 6000, top surface 3000, head 2100 and height 1500, the cill
                        // becomes 6000 - (900 + 1500) = 3600.
                        CreationModel.CillHeight = SurfaceGroupHeight - (GroupSurfacesPoints.Last().Height 
                            - CreationModel.HeadHeight + CreationModel.Height);
                        // Passes the new height minus the requested height; a negative difference
                        // raises the preview corners instead of lowering them.
                        DropPreviewCillHeight(CreationModel.Height - heightAdjustment);
                    }
                    SetMaxCurtainWallHeight();
                    break;
                }
            }

            //if the cill height plus the height of the curtain wall is larger than the surface group height
            if (CreationModel.Height + CreationModel.CillHeight <= SurfaceGroupHeight)
            {
                CreationModel.MaxCillHeight = SurfaceGroupHeight - CreationModel.Height;
            }
            else if (SurfaceGroupHeight - CreationModel.Height > 0)
            {
                CreationModel.CillHeight = SurfaceGroupHeight - CreationModel.Height;
                CreationModel.MaxCillHeight = CreationModel.CillHeight;
            }
            else
            {
                CreationModel.CillHeight = CreationModel.MaxCillHeight = 0;
            }

            // Width is capped at the group width less TOLERANCE.
            CreationModel.Width = CreationModel.Width <= SurfaceGroupWidth - TOLERANCE
                ? CreationModel.Width
                : SurfaceGroupWidth - TOLERANCE;
        }

        /// <summary>
        /// Calculates the required surface opening to create retain the target percentage glazing
        /// </summary>
        public void CalculateSurfaceOpenings_PercentageOpening()
        {
            // Required area is the target percentage of the whole group face, e.g. 40% of 3000 by
            // 5000 gives 6,000,000.
            var cwAreaReq = SurfaceGroupHeight * SurfaceGroupWidth * (CreationModel.TargetPercentageGlazing / 100);

            // Preliminary height is the space between the current cill and head within the group;
            // a negative result is clamped to 0.
            var prelimCwHeight = GetPrelimCwHeight(CreationModel.CillHeight, CreationModel.HeadHeight);

            if (prelimCwHeight < 0)
            {
                prelimCwHeight = 0;
            }

            // If the width needed at that height fits the maximum width, only width and height
            // change; otherwise the width is maxed out and the shortfall is taken first from the
            // cill and then by moving the head.
            if (cwAreaReq / prelimCwHeight <= SurfaceGroupWidth - TOLERANCE)
            {
                CreationModel.Width = cwAreaReq / prelimCwHeight;
                CreationModel.Height = prelimCwHeight;
            }
            else
            {
                //set CW width to maximum
                CreationModel.Width = SurfaceGroupWidth - TOLERANCE;
                //caluclate the remaining CW area required
                var rCWArea = cwAreaReq - prelimCwHeight * CreationModel.Width;
                //calculate the cill area
                var cillArea = CreationModel.Width * CreationModel.CillHeight;
                // Traced: group 3000 by 5000, cill 900, prelim height 1200, width 4500 leaves
                // 6,000,000 - 5,400,000 = 600,000; that fits the cill, so the cill drops by 133.33
                // to 766.67 and the height becomes 1333.33.
                if (rCWArea <= cillArea)
                {
                    var cillAdjustment = rCWArea / CreationModel.Width;
                    CreationModel.CillHeight -= cillAdjustment;
                    CreationModel.Height = prelimCwHeight + cillAdjustment;
                }
                else
                {
                    var height = prelimCwHeight + CreationModel.CillHeight;
                    rCWArea = cwAreaReq - height * CreationModel.Width;
                    CreationModel.CillHeight = 0;
                    // Once the cill is used up, the rest is added by raising the head while it
                    // stays within UsableSurfaceArea; beyond that the wall takes the full group
                    // height with its head TOLERANCE below the top surface's height.
                    if (rCWArea <= UsableSurfaceArea)
                    {
                        //distribute CW filling the group height with head adjustment up or down
                        var headAdjustment = rCWArea / CreationModel.Width;
                        CreationModel.HeadHeight += headAdjustment;
                        CreationModel.Height = height + headAdjustment;
                    }
                    else
                    {
                        //place top of CW at the head of the top surface
                        CreationModel.HeadHeight = GroupSurfacesPoints.Last().Height - TOLERANCE;
                        CreationModel.Height = SurfaceGroupHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Cill priority allows everything above the cill; head priority allows the group height
        /// less the space above the head in the top surface; other priorities leave the limit
        /// unchanged.
        /// </summary>
        private void SetMaxCurtainWallHeight()
        {
            switch (CreationModel.CreationPriority)
            {
                case CreationPriorityEnum.SpecificOpeningCill:
                    CreationModel.MaxCurtainWallHeight = SurfaceGroupHeight - CreationModel.CillHeight;
                    break;
                case CreationPriorityEnum.SpecificOpeningHead:
                    CreationModel.MaxCurtainWallHeight = SurfaceGroupHeight - (GroupSurfacesPoints.Last().Height - CreationModel.HeadHeight);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Trims the proposed height to fit the group, e.g. cill priority with cill 900 in a 3000
        /// group trims 2500 to 2100; the head branch trims against the space above the head.
        /// </summary>
        private double CalculateCurtainWallHeight(double propCwHeight)
        {
            switch (CreationModel.CreationPriority)
            {
                case CreationPriorityEnum.SpecificOpeningCill:
                    if (propCwHeight + CreationModel.CillHeight >= SurfaceGroupHeight)
                    {
                        propCwHeight = SurfaceGroupHeight - CreationModel.CillHeight;
                    }

                    break;
                case CreationPriorityEnum.SpecificOpeningHead:
                    if (GroupSurfacesPoints.Last().Height - CreationModel.HeadHeight + CreationModel.Height > SurfaceGroupHeight)
                    {
                        propCwHeight = SurfaceGroupHeight - (GroupSurfacesPoints.Last().Height - CreationModel.HeadHeight);
                    }
                    break;

                default:
                    break;
            }

            return propCwHeight;
        }

        private void CalculateCillHeight()
        {
            switch (CreationModel.CreationPriority)
            {
                case CreationPriorityEnum.SpecificOpeningCill:
                    if (CreationModel.CillHeight + CreationModel.Height >= SurfaceGroupHeight)
                    {
                        CreationModel.CillHeight = SurfaceGroupHeight - CreationModel.Height;
                        CreationModel.MaxCillHeight = CreationModel.CillHeight;

                    }
                    break;
                case CreationPriorityEnum.SpecificOpeningHead:
                    if (CreationModel.CillHeight + CreationModel.Height >= SurfaceGroupHeight)
                    {
                        CreationModel.CillHeight = SurfaceGroupHeight - CreationModel.Height;
                        CreationModel.MaxCillHeight = CreationModel.CillHeight;
                    }
                    break;
                default:
                    break;
            }
        }

        private void AddToGroupWidth(CurtainWallPoints neighbour)
        {
            var vectorLength = Vector3.Distance(neighbour.LeftCorner, neighbour.RightCorner);
            SurfaceGroupWidth += RevitConvert.ConvertFromInternalUnits(vectorLength, RevitUnitType.UT_Length);
        }

        /// <summary>
        /// Extends the seed surface's top-left corner to the new neighbour's, then adds the
        /// neighbour's left-edge length, converted from Revit internal units, to the group height.
        /// </summary>
        private void AddToGroupHeight(CurtainWallPoints neighbour)
        {
            GroupSurfacesPoints.First().TopLeftCorner = neighbour.TopLeftCorner;
            var vectorLength = Vector3.Distance(neighbour.LeftCorner, neighbour.TopLeftCorner);
            SurfaceGroupHeight += RevitConvert.ConvertFromInternalUnits(vectorLength, RevitUnitType.UT_Length);
        }

        /// <summary>
        /// Used by SetSurfaceOpenings: same sizing steps as the public percentage method, but it
        /// also updates MaxCillHeight, moves the preview cill through DropPreviewCillHeight, and
        /// when the area cannot fit it sets the head exactly at the top surface's height.
        /// </summary>
        private void CalculateSurfaceOpeningsPercentageOpening()
        {
            // The highest order key gives the top surface; its height minus the head is the unused
            // space above the opening.
            var topId = _verticalOrder.OrderByDescending(vo => vo.Key).Select(vs => vs.Value).First();
            var topSurface = GroupSurfacesPoints.First(s => s.Id == topId);

            var cwAreaReq = SurfaceGroupHeight * SurfaceGroupWidth * (CreationModel.TargetPercentageGlazing / 100);
            var prelimCwHeight = SurfaceGroupHeight - CreationModel.CillHeight - (topSurface.Height - CreationModel.HeadHeight);

            if (prelimCwHeight < 0)
            {
                prelimCwHeight = 0;
            }

            var prelimCwWidth = cwAreaReq / prelimCwHeight;

            if (prelimCwWidth <= SurfaceGroupWidth - TOLERANCE)
            {
                CreationModel.Width = prelimCwWidth;
                CreationModel.Height = prelimCwHeight;
                // With the width below its limit, the maximum cill is the highest cill that still
                // leaves the needed height if the width grew to its maximum.
                CreationModel.MaxCillHeight = GetMaxCillHeightWidthChange(cwAreaReq);
            }
            else
            {
                //set CW width to maximum
                CreationModel.Width = SurfaceGroupWidth - TOLERANCE;
                //caluclate the remaining CW area required
                var remainingArea = cwAreaReq - prelimCwHeight * CreationModel.Width;
                //calculate the area available in the cill height
                var cillArea = CreationModel.Width * CreationModel.CillHeight;

                if (remainingArea <= cillArea)
                {
                    //make CW taller with cill adjustment
                    var cillAdjustment = remainingArea / CreationModel.Width;
                    CreationModel.CillHeight -= cillAdjustment;
                    // The preview corners drop by the same amount the cill was lowered.
                    DropPreviewCillHeight(cillAdjustment);
                    CreationModel.MaxCillHeight = CreationModel.CillHeight;
                    CreationModel.Height = prelimCwHeight + cillAdjustment;
                }
                else
                {
                    //make CW taller with cill and head adjustment
                    var height = prelimCwHeight + CreationModel.CillHeight;
                    // The whole cill is absorbed, so the preview drops by the full former cill
                    // height before the cill is set to 0.
                    DropPreviewCillHeight(CreationModel.CillHeight);
                    CreationModel.CillHeight = 0;
                    remainingArea = cwAreaReq - height * CreationModel.Width;
                    if (remainingArea <= UsableSurfaceArea)
                    {
                        //distribute CW filling the group height with head adjustment up or down
                        var headAdjustment = remainingArea / CreationModel.Width;
                        CreationModel.Height = height + headAdjustment;
                        CreationModel.HeadHeight += headAdjustment;
                    }
                    else
                    {
                        //place top of CW at the head of the top surface
                        CreationModel.Height = SurfaceGroupHeight;
                        CreationModel.HeadHeight = topSurface.Height;
                    }
                }
            }
        }

        /// <summary>
        /// Computes the height needed at maximum width, then the highest cill still below it; e.g.
        /// area 6,000,000, group 3000 by 5000 and 900 above the head: 6,000,000 / 4500 = 1333.33,
        /// giving 3000 - 2233.33 = 766.67.
        /// </summary>
        private double GetMaxCillHeightWidthChange(double reqArea)
        {
            var maxHeight = GroupSurfacesPoints.Last().Height - CreationModel.HeadHeight;
            //get the height of the CW based on a maximum width
            var heightAdjustment = reqArea / (SurfaceGroupWidth - TOLERANCE);
            return SurfaceGroupHeight - (maxHeight + heightAdjustment);
        }

        /// <summary>
        /// Drops the preview cill height for the first surface in the group to give the user a preview.
        /// </summary>
        private void DropPreviewCillHeight(double cillAdjustment)
        {
            // The adjustment is cast to long before conversion, dropping any fraction, e.g. 133.33
            // becomes 133.
            var rCWArea = FPConvert.Millimetres_To_Feet((long)cillAdjustment);

            // Only the seed surface's bottom corners move, and only along Z; a negative adjustment
            // moves them up.
            GroupSurfacesPoints.First().LeftCorner = new Vector3(
                GroupSurfacesPoints.First().LeftCorner.X,
                GroupSurfacesPoints.First().LeftCorner.Y,
                (float)(GroupSurfacesPoints.First().LeftCorner.Z - rCWArea));
            GroupSurfacesPoints.First().RightCorner = new Vector3(
                GroupSurfacesPoints.First().RightCorner.X,
                GroupSurfacesPoints.First().RightCorner.Y,
                (float)(GroupSurfacesPoints.First().RightCorner.Z - rCWArea));
        }

        /// <summary>
        /// Height available between cill and head, e.g. 3000 - 900 - (3000 - 2100) = 1200; the
        /// result can be negative when cill and head leave no room.
        /// </summary>
        private double GetPrelimCwHeight(double cillHeight, double headHeight)
        {
            var topSurfaceHeight = GetTopSurfaceHeight();

            var remainingHeight = topSurfaceHeight - headHeight;

            return SurfaceGroupHeight - cillHeight - remainingHeight;
        }

        /// <summary>
        /// Finds the top surface by the highest key in _verticalOrder; First throws if that Id is
        /// absent from GroupSurfacesPoints.
        /// </summary>
        private double GetTopSurfaceHeight()
        {
            var topId = _verticalOrder.OrderByDescending(vo => vo.Key).Select(vs => vs.Value).First();
            var topSurface = GroupSurfacesPoints.First(s => s.Id == topId);

           return topSurface.Height;
        }

        /// <summary>
        /// Sizes the wall from a solar target: the needed glazing area, clamped between
        /// MINIMUM_CURTAIN_WALL_AREA and the maximum width times group height, is divided by the
        /// height left after horizontal framing to get a width; if that plus vertical framing
        /// reaches the width limit, extra area comes from the cill, then the head, then the full
        /// group height.
        /// </summary>
        internal void CalculateSurfaceOpenings_SolarLoad()
        {
            //max available CW area based on maximum width
            var maxCWArea = CreationModel.MaxCurtainWallWidth * SurfaceGroupHeight;

            //get the shading percentage
            var shadingPercentage = Surfaces.Any(i => i.ShadingPercentage != null) ? Surfaces.Where(i => i.ShadingPercentage != null).WeightedAverage(i => i.ShadingPercentage.Average(s => s.Value), j => j.Area) : 0;

            //calcalate the percentage of glazing affected by shading
            var percShading = 1 - shadingPercentage / 100;

            //Total heat gain
            var lm = CreationModel.TargetSolarLoad * Surfaces.Sum(pz => pz.PerimeterZone);

            // Gain per unit area is glazing solar transmittance times the surfaces' mean yearly
            // solar load times the unshaded fraction; shading is the area-weighted mean of each
            // shaded surface's average value, or 0 when no surface has values.
            var svalue = CreationModel.SelectedGlazedPanelSpecification.SolarTransmittance * Surfaces.Average(sl => sl.SolarLoad.SolarLoadResults.YearlyAverage) * percShading;

            //Total area needed to meet the target solar load
            var targetArea = lm / svalue * 1000000;                     //convert from m2 to mm2


            //set a minimum area of 600 mm2
            targetArea = targetArea > MINIMUM_CURTAIN_WALL_AREA
                ? targetArea
                : MINIMUM_CURTAIN_WALL_AREA;
            //set the maximum area to the curtain wall area
            targetArea = targetArea <= maxCWArea
                ? targetArea
                : maxCWArea;

            // A head height of zero or less defaults to 2100.
            CreationModel.HeadHeight = CreationModel.HeadHeight <= 0 ? 2100 : CreationModel.HeadHeight;

            //set the required curtain wall height according to the gridding and selected mullion
            var preliminaryCWHeight = GetPrelimCwHeight(CreationModel.CillHeight, CreationModel.HeadHeight);

            var mullionWidth = CreationModel.SelectedMullionSpecification.Width;

            // Horizontal frame is a mullion at top and bottom plus one per grid spacing over the
            // height; 300 per floor is then added for internal frames.
            var requiredFrameWidth = GetFrameWidth(
                mullionWidth,
                CreationModel.HorizontalGridDistance,
                preliminaryCWHeight,
                CreationModel.CreateInternalGrids,
                true);

            var internalFrameWidth = NumberOfFloors * 300d;

            requiredFrameWidth += internalFrameWidth;

            //use the remaining area and calculate the remaining width 
            var preliminaryCWWidth = targetArea / (preliminaryCWHeight - requiredFrameWidth);

            //check if the width + frame width is greater than the maximum curtain wall width
            var verticalFrameWidth = GetFrameWidth(
                mullionWidth,
                CreationModel.VerticalGridDistance,
                SurfaceGroupWidth - TOLERANCE,
                CreationModel.CreateInternalGrids,
                true);

            // The width limit is tested against framing computed for the full usable width, not
            // the proposed width.
            if (preliminaryCWWidth + verticalFrameWidth >= SurfaceGroupWidth - TOLERANCE)
            {
                preliminaryCWWidth = SurfaceGroupWidth - TOLERANCE;

                //calculate the area of glazing based on max width and no adjustment to the height
                var remainingHeight = preliminaryCWHeight - requiredFrameWidth;
                var glazedArea = remainingHeight * (preliminaryCWWidth - verticalFrameWidth);

                var remainingArea = targetArea - glazedArea;

                var allowableCillAdjustment = preliminaryCWWidth * CreationModel.CillHeight;
                // Area gained by lowering the cill to 0 and by raising the head to the top
                // surface's height, both at full width.
                var allowableHeadAdjustment = preliminaryCWWidth * (GetTopSurfaceHeight() - CreationModel.HeadHeight);

                //If the remaining area required can fit inside the cill need for full width
                if (allowableCillAdjustment > remainingArea)
                {
                    // Only part of the cill is needed: it drops by remaining area over width,
                    // framing is recomputed for the taller glazed height and added to the wall
                    // height, and the cill is floored at 0.
                    var cillAdjustment = remainingArea / preliminaryCWWidth;

                    remainingHeight += cillAdjustment;

                    requiredFrameWidth = GetFrameWidth(
                        mullionWidth,
                        CreationModel.HorizontalGridDistance,
                        remainingHeight,
                        CreationModel.CreateInternalGrids,
                        true);

                    preliminaryCWHeight += requiredFrameWidth + cillAdjustment;

                    CreationModel.CillHeight = CreationModel.CillHeight - cillAdjustment > 0
                        ? CreationModel.CillHeight - cillAdjustment
                        : 0;
                    CreationModel.MaxCillHeight = CreationModel.CillHeight;
                }
                //If the remaining area requires the full cill and head need for full width
                else if (allowableCillAdjustment + allowableHeadAdjustment > remainingArea)
                {
                    // The whole cill is used and the rest comes from the head; the head adjustment
                    // gains the accumulated frame width, including a single-mullion frame for the
                    // added strip, then the head is capped at the top surface height and the wall
                    // height at the group height.
                    preliminaryCWHeight += CreationModel.CillHeight;
                    CreationModel.CillHeight = 0;
                    CreationModel.MaxCillHeight = CreationModel.CillHeight;
                    var headAdjustment = (remainingArea - allowableCillAdjustment) / preliminaryCWWidth;

                    requiredFrameWidth += GetFrameWidth(
                        mullionWidth,
                        CreationModel.HorizontalGridDistance,
                        headAdjustment,
                        CreationModel.CreateInternalGrids,
                        false);

                    headAdjustment += requiredFrameWidth;

                    preliminaryCWHeight += headAdjustment;
                    var maxHeadHeight = GetTopSurfaceHeight();
                    CreationModel.HeadHeight = CreationModel.HeadHeight + headAdjustment < maxHeadHeight ? CreationModel.HeadHeight + headAdjustment : maxHeadHeight;
                    preliminaryCWHeight = preliminaryCWHeight < SurfaceGroupHeight ? preliminaryCWHeight : SurfaceGroupHeight;
                }
                //CWHeight = surfacegroup height and increase head or cill accordingly symmetrically
                else
                {
                    // The needed area exceeds both allowances, so the wall spans the full group
                    // with cill 0 and the head at the top surface height.
                    CreationModel.CillHeight = 0;
                    CreationModel.MaxCillHeight = CreationModel.CillHeight;
                    CreationModel.HeadHeight = GetTopSurfaceHeight();
                    preliminaryCWHeight = SurfaceGroupHeight;
                }
            }
            else
            {
                //Calculate the corresponding frame width
                verticalFrameWidth = GetFrameWidth(
                    mullionWidth,
                    CreationModel.VerticalGridDistance,
                    preliminaryCWWidth,
                    CreationModel.CreateInternalGrids, true);
                preliminaryCWWidth += verticalFrameWidth;
            }

            CreationModel.Height = preliminaryCWHeight;
            CreationModel.Width = preliminaryCWWidth;
        }

        /// <summary>
        /// Returns the required frame width based gridding and internal mullions.
        /// </summary>
        /// <param name="mullionWidth">Width of the selected mullion profile.</param>
        /// <param name="gridDistance">Distance between mullions.</param>
        /// <param name="testDimension">The dimension of the curtain wall to test.</param>
        /// <param name="createInternalGrids">True if internal mullions are to be created.</param>
        /// <param name="frameTopAndBottom">True if a frame is to be created around the glazing.</param>
        /// <returns>The required frame width (mm)</returns>
        private double GetFrameWidth(
            double mullionWidth,
            double gridDistance,
            double testDimension,
            bool createInternalGrids,
            bool frameTopAndBottom)
        {
            // Two mullions when framed top and bottom, one otherwise, plus any internal grid
            // mullions.
            double frameWidth = 0;

            if (frameTopAndBottom)
            {
                frameWidth += mullionWidth * 2;
            }
            else
            {
                frameWidth += mullionWidth;
            }

            // Adds one mullion per spacing, rounded with Math.Round's default to-even rule, e.g.
            // mullion 50, grid 1000 over 2400 with a full frame gives 100 + 2 × 50 = 200; no
            // internal grids, a spacing of 0 or one longer than the dimension leaves only the
            // frame.
            if (createInternalGrids && gridDistance > 0 && gridDistance <= testDimension)
            {
                var verticalMullions = Math.Round(testDimension / gridDistance, 0);
                frameWidth += verticalMullions * mullionWidth;
            }

            return frameWidth;
        }
    }
}
