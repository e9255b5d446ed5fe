/*
 * Places curtain walls on the wall surfaces the user has checked. The preview command refreshes
 * _selectedSurfaces and caps CreationModel to their extents. It then groups the surfaces into
 * stacked CurtainWallGroup sets, computes openings and solar and daylight data into
 * CalculatedSurfaces, and draws them as red outlines in the 3D viewer. The create command queues a
 * Revit transaction that reads CalculatedSurfaces, works out base and top levels per column,
 * merges stacked entries and builds one wall per merged set. CalculatedSurfaces is filled only by
 * the preview command, so preview selection and creation always act on what that command last
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common_Revit;
using Common_Revit.Transactions;
using DorneVex;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using DorneVex_22.Enums;
using ElroRia;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using ElsaFen.Utils.AddGlazingUtils;
using CyreNia.Utils;
using HelixToolkit.Wpf.SharpDX;
using Line = Autodesk.Revit.DB.Line;

namespace ElsaFen.ViewModel
{
    /// <summary>
    /// View model for the curtain-wall panel; the base class supplies Building, BuildingViewer,
    /// Logger and activation handling.
    /// </summary>
    public class AddCurtainWallsVM : ActivatorBaseVM
    {
        /// <summary>
        /// Default curtain-wall size in millimetres; the constructor copies it into CreationModel
        /// and also uses it as the default grid distances.
        /// </summary>
        public const int SPECIFIC_CURTAIN_WALL_HEIGHT = 1800;
        public const int SPECIFIC_CURTAIN_WALL_WIDTH = 1200;

        /// <summary>
        /// Refreshed by CanPreviewCurtainWalls on each preview request; read afterwards by
        /// ValidateDistanceValues, GetMaxSpecificHeight and GetSurfaceGroups.
        /// </summary>
        private List<FPWallSurfaceModel> _selectedSurfaces;
        /// <summary>
        /// Keyed by surface-group number counting from 0; each list holds the stacked curtain-wall
        /// groups built from that surface group.
        /// </summary>
        private Dictionary<int, List<CurtainWallGroup>> _curtainWallGroups;

        private readonly CreationUtils _creationUtils;
        /// <summary>
        /// Site maintenance factor, read once in the constructor and passed to every
        /// CalculatedCurtainWallData.
        /// </summary>
        private readonly double _maintenanceFactor;

        private NewRenvoLinCurtainWallInstance _creationModel;
        private int _selectedCwGroupIndex;
        private double _openingSize;
        private bool _curtainWallsPreviewMode;
        private bool _canAddCurtainWalls;

        /// <summary>
        /// One entry per CurtainWallGroup across all surface groups, in build order;
        /// SelectedCwGroupIndex indexes into it.
        /// </summary>
        public List<CalculatedCurtainWallData> CalculatedSurfaces { get; set; }

        public NewRenvoLinCurtainWallInstance CreationModel
        {
            get => _creationModel;
            set
            {
                _creationModel = value;
                OnPropertyChanged(() => CreationModel);
            }
        }

        public int SelectedCwGroupIndex
        {
            get => _selectedCwGroupIndex;
            set
            {
                // Negative or unchanged indexes are ignored; any other value redraws the preview
                // with only that entry.
                if (value < 0 || value == _selectedCwGroupIndex) return;

                _selectedCwGroupIndex = value;
                OnPropertyChanged(() => SelectedCwGroupIndex);
                ShowPreview(false);
            }
        }

        public double OpeningSize
        {
            get => _openingSize;
            set
            {
                _openingSize = value;
                OnPropertyChanged(() => OpeningSize);
            }
        }

        public List<PanelSpecification> GlazedPanelSpecifications { get; }
        public List<MullionSpecification> MullionSpecifications { get; }

        public bool CurtainWallsPreviewMode
        {
            get => _curtainWallsPreviewMode;
            set
            {
                _curtainWallsPreviewMode = value;
                OnPropertyChanged(() => CurtainWallsPreviewMode);
            }
        }

        public bool CanAddCurtainWalls
        {
            get => _canAddCurtainWalls;
            set
            {
                _canAddCurtainWalls = value;
                OnPropertyChanged(() => CanAddCurtainWalls);
            }
        }

        /// <summary>
        /// Each get returns a new command; running it validates the selection, caps the settings,
        /// then rebuilds groups and shows the first preview.
        /// </summary>
        public ICommand CreateGroupsAndPreviewCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // CanPreviewCurtainWalls runs first because it is what refreshes
                    // _selectedSurfaces. Stopping on an empty selection also keeps
                    // ValidateDistanceValues from calling First and Last on an empty list.
                    if (!CanPreviewCurtainWalls() || !_selectedSurfaces.Any()) return;
                    ValidateDistanceValues();
                    CreateGroupsAndPreview();
                });
            }
        }

        public ICommand CreateCurtainWallCommand
        {
            // Only queues the work; walls are built when the transaction manager runs the queued
            // transaction.
            get { return new DelegateCommand(AddCurtainWalls); }
        }

        public ICommand PreviewCWGroupsCommand
        {
            get { return new DelegateCommand(() => ShowPreview(true)); }
        }

        public ICommand ClearAndRestartCommand
        {
            get { return new DelegateCommand(ClearCwGroups); }
        }

        /// <summary>
        /// Raised at the end of GetSurfaceGroups, once all groups and their calculated data exist.
        /// </summary>
        public Action OnGroupsCreated { get; set; }

        /// <summary>
        /// Family validation runs first so CanAddCurtainWalls is set before the user can preview.
        /// Only glazed panel specifications are offered. The default mullion is the first whose
        /// name contains "Rect", or null if none does.
        /// </summary>
        public AddCurtainWallsVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents menuNavigator) : base(buildingElements, menuNavigator)
        {
            PanelAndMullionFamilyValidation(StaticRevitData.Document);
            _maintenanceFactor = Building.BuildingManager.SiteLocation.MaintenanceFactor;
            _creationUtils = new CreationUtils();

            GlazedPanelSpecifications = CreationUtils.GetPanelSpecifications(StaticRevitData.Document, Logger)
                .Where(i => i.IsGlazed).ToList();

            MullionSpecifications = CreationUtils.GetMullionSpecifications(StaticRevitData.Document, Logger);

            CreationModel = new NewRenvoLinCurtainWallInstance()
            {
                CreateInternalGrids = true,
                TargetPercentageGlazing = 5,
                TargetSolarLoad = 15,
                HeadHeight = 2400,
                CillHeight = 0,
                SelectedGlazedPanelSpecification = GlazedPanelSpecifications.FirstOrDefault(),
                SelectedMullionSpecification = MullionSpecifications.FirstOrDefault(i => i.Name.Contains("Rect")),
                Height = SPECIFIC_CURTAIN_WALL_HEIGHT,
                Width = SPECIFIC_CURTAIN_WALL_WIDTH,
                VerticalGridDistance = 1200,
                HorizontalGridDistance = 1800,
                CreationPriority = CreationPriorityEnum.PercentageOpening
            };
        }

        /// <summary>
        /// Clears CreationUtils.VMErrors, whose entries CanPreviewCurtainWalls shows when creation
        /// is blocked. Creation is then enabled only if at least one panel and one mullion
        /// specification are found.
        /// </summary>
        public void PanelAndMullionFamilyValidation(Document document)
        {
            CreationUtils.VMErrors?.Clear();
            var panelFamilies = CreationUtils.GetPanelSpecifications(StaticRevitData.Document, Logger);
            var mullionFamilies = CreationUtils.GetMullionSpecifications(StaticRevitData.Document, Logger);

            CanAddCurtainWalls = (panelFamilies.Any() && mullionFamilies.Any());
        }

        /// <summary>
        /// A failure anywhere in grouping or preview shows a warning and is logged; the viewer is
        /// left as it was.
        /// </summary>
        private void CreateGroupsAndPreview()
        {
            try
            {
                GetSurfaceGroups(_selectedSurfaces);
                ShowPreview(false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Properties.Resources.CanNotCreateGlazing,
                    ElroRia.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Warning);
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Adds two values. The first is the vertical distance from the lowest surface bottom to
        /// the highest one, converted from feet. The second is the tallest surface whose bottom
        /// equals that highest one exactly, with Height in metres times 1000. Example: bottoms at 0
        /// ft and 10 ft give 3048 mm; a top-row surface 3.0 tall adds 3000, giving 6048 mm.
        /// </summary>
        private double GetMaxSpecificHeight()
        {
            var orderedSelectedSurfaces = _selectedSurfaces.OrderBy(z => z.GetBounds(0).Minimum.Y).ToList();

            var firstLevelHeight = FPConvert.Feet_To_Millimetres(orderedSelectedSurfaces.Last().GetBounds(0).Minimum.Y -
                                                                 orderedSelectedSurfaces.First().GetBounds(0).Minimum.Y);

            // GroupBy keeps the order of first appearance in the sorted list, so Last is the group
            // with the highest bottom; grouping uses exact double equality.
            var sameLvlHeight = orderedSelectedSurfaces.GroupBy(s => s.GetBounds(0).Minimum.Y).Last().Max(s => s.Height);

            return firstLevelHeight + (sameLvlHeight * 1000);
        }

        /// <summary>
        /// Surfaces are grouped when they share facade, first wall element, rounded left X, width
        /// and angle to floor, which puts the surfaces of one column together. Within each group,
        /// CurtainWallGroups are built bottom-up by attaching unassigned surfaces whose left corner
        /// meets the group's top-left corner.
        /// </summary>
        private void GetSurfaceGroups(List<FPWallSurfaceModel> surfaces)
        {
            foreach (var surface in surfaces)
            {
                Logger.Debug($@"Surface {surface.Id.ElementId}*******************************");
                Logger.Debug($@"Facade Id: {surface.FacadeNumber}");
                Logger.Debug($@"Revit base Id: {surface.Walls.First().Element.Id.ElementId}");
                Logger.Debug($@"X point: {surface.GetBounds(0).Minimum.Round(9)}");
                Logger.Debug($@"Length: {surface.Width}");
                Logger.Debug($@"Angle to Floor: {surface.AngleToFloor}");
            }

            var groupedSurfaces = surfaces.GroupBy(s => new
            {
                FacadeId = s.FacadeNumber,
                WallElementId = s.Walls.First().Element.Id.ElementId,
                s.GetBounds(0).Minimum.Round(3).X,
                Length = s.Width,
                s.AngleToFloor
            });

            // Both collections are rebuilt from scratch, so the results of a previous preview are
            // dropped.
            CalculatedSurfaces = new List<CalculatedCurtainWallData>();
            _curtainWallGroups = new Dictionary<int, List<CurtainWallGroup>>();

            var groupNumber = 0;
            foreach (var group in groupedSurfaces)
            {
                var surfacesPoints = GetSurfacePoints(group);
                var curtainWallGroups = new List<CurtainWallGroup>();
                _curtainWallGroups.Add(groupNumber, curtainWallGroups);
                // Each surface group gets its own clone of CreationModel, carrying that group's
                // storey height (Altitude times 1000) and its first surface. Every
                // CurtainWallGroup built from this group shares that one clone.
                var cwInstance = (NewRenvoLinCurtainWallInstance)CreationModel.Clone();
                cwInstance.StoreyHeight = group.First().Altitude * 1000;
                cwInstance.Surface = group.FirstOrDefault();

                // Each pass marks at least the picked points as assigned, so the loop ends once
                // every surface of the group belongs to some CurtainWallGroup.
                while (surfacesPoints.Any(s => !s.IsAssigned))
                {
                    // Points are sorted by LeftCorner.Y, so this picks the lowest unassigned
                    // surface as the base of a new group.
                    var points = surfacesPoints.First(s => !s.IsAssigned);
                    points.IsAssigned = true;
                    var cwGroup = new CurtainWallGroup(cwInstance, points, group.ToList());

                    foreach (var neighborSurface in surfacesPoints.Where(s => !s.IsAssigned && s.Id != points.Id))
                    {
                        // A surface joins when its LeftCorner matches the top-left corner of the
                        // group's first points within 1e-9.
                        if (cwGroup.GroupSurfacesPoints.First()
                            .TopLeftCorner.IsAlmostEqualTo(neighborSurface.LeftCorner, 0.000000001))
                        {
                            neighborSurface.IsAssigned = true;
                            cwGroup.AddNeighbourAbove(neighborSurface);
                        }
                    }
                    
                    curtainWallGroups.Add(cwGroup);
                }

                // Runs after this surface group's list is complete, so CalculatedSurfaces gains
                // entries for this group only.
                PopulateCwData(groupNumber);
                groupNumber++;
            }

            OnGroupsCreated?.Invoke();
        }

        /// <summary>
        /// Chooses the opening calculation from the shared CreationModel's priority, and both
        /// specific-opening modes use SetSurfaceOpenings. Any other priority value adds data
        /// without calculating openings.
        /// </summary>
        private void PopulateCwData(int groupNumber)
        {
            foreach (var cwGroup in _curtainWallGroups[groupNumber])
            {
                switch (CreationModel.CreationPriority)
                {
                    case CreationPriorityEnum.PercentageOpening:
                        cwGroup.CalculateSurfaceOpenings_PercentageOpening();
                        break;
                    case CreationPriorityEnum.SolarLoad:
                        cwGroup.CalculateSurfaceOpenings_SolarLoad();
                        break;
                    case CreationPriorityEnum.SpecificOpeningCill:
                    case CreationPriorityEnum.SpecificOpeningHead:
                        cwGroup.SetSurfaceOpenings();
                        break;
                }

                CalculatedSurfaces.Add(new CalculatedCurtainWallData(groupNumber, cwGroup, _maintenanceFactor, StaticRevitData.Document, Logger));
            }
            
            // Runs over the whole of CalculatedSurfaces, so entries from earlier groups are
            // recalculated on every call.
            CalculatedSurfaces.ForEach(d => 
                d.CalculateSolarLoadAndDaylighting());
        }

        /// <summary>
        /// Only hides the preview; the groups and CalculatedSurfaces stay, and the create command
        /// still uses them.
        /// </summary>
        private void ClearCwGroups()
        {
            CurtainWallsPreviewMode = false;
            BuildingViewer.SelectedBuildingLineElements = null;
        }

        private List<CurtainWallPoints> GetSurfacePoints(IGrouping<object, FPWallSurfaceModel> @group)
        {
            // Ascending LeftCorner.Y order is what lets GetSurfaceGroups treat the first
            // unassigned entry as the lowest.
            return @group.Select(surface => new CurtainWallPoints(@surface)).ToList().OrderBy(h => h.LeftCorner.Y).ToList();
        }

        private void ShowPreview(bool showAllItems)
        {
            // With showAllItems false, only the entry at SelectedCwGroupIndex is drawn.
            BuildingViewer.SelectedBuildingLineElements = !showAllItems
                ? new List<FPLineElementModel>() { ShowPreviewItem(CalculatedSurfaces.ElementAt(SelectedCwGroupIndex)) }
                : CalculatedSurfaces.Select(ShowPreviewItem).ToList();
        }

        /// <summary>
        /// Sets preview mode as a side effect. It builds an outline of the group's width and
        /// height, centred on GroupCentrePoint, with its bottom at storey height plus cill height.
        /// </summary>
        private FPLineElementModel ShowPreviewItem(CalculatedCurtainWallData data)
        {
            CurtainWallsPreviewMode = true;
            var size = new SharpDX.Vector2((float)data.CurtainWallGroup.CurtainWallWidthImp,
                (float)data.CurtainWallGroup.CurtainWallHeightImp);

            var cillHeight = data.CurtainWallGroup.StoreyHeightImp + data.CurtainWallGroup.CurtainWallCillHeightImp;

            var line = _creationUtils.ReturnNewSolid(data.CreationModel.Surface, data.CurtainWallGroup.GroupCentrePoint,
                size, cillHeight, 0);

            return new FPLineElementModel()
            {
                Id = new Id(),
                Line = line,
                LineThickness = 0.75,
                SelectionColor = System.Windows.Media.Colors.Red,
                CategoryId = -2000240
            };
        }

        private void AddCurtainWalls()
        {
            GetTransactionManager.Instance.TransactionManager.AddToTransactionQueue(
                new RevitTransaction("Create a new curtain wall instance", AddCurtainWallsToSelectedSurfaces));
        }

        /// <summary>
        /// Works in three passes over CalculatedSurfaces. The first assigns levels and insertion
        /// factors. The second chains base levels within each wall column. The third creates one
        /// wall per base level, wall and insertion factor.
        /// </summary>
        private void AddCurtainWallsToSelectedSurfaces(UIApplication uiApplication)
        {
            var levels = RevitUtils.FindAndSortLevels(StaticRevitData.Document);

            if (RevitUtils.FindAndSortLevels(StaticRevitData.Document) == null)
            {
                Logger.Error("No levels found in model. Can't create a new wall. Returning...");
                return;
            }

            foreach (var cwData in CalculatedSurfaces)
            {
                PopulateLevelInfo(levels, cwData);
                PopulateCentroidFactor(cwData.CreationModel);
            }

            // Entries on the same host wall with the same InsertionFactor, meaning the same
            // position along the wall in tenths, form one vertical column across storeys.
            foreach (var sameWallCurtainWalls in CalculatedSurfaces.GroupBy(cw => new
            {
                WallId = cw.CreationModel.Wall.Id,
                cw.CreationModel.InsertionFactor
            }).ToList())
            {
                var sameStoreyCurtainWalls = sameWallCurtainWalls.OrderBy(cw => cw.CreationModel.Level.Elevation)
                    .ToList();

                // Compares each entry with the one below it. The lowest entry takes its own bottom
                // level as base. A column with a single entry breaks out at once, and its
                // BaseLevelId is left as it was.
                for (var i = 1; i < sameStoreyCurtainWalls.Count + 1; i++)
                {
                    if (i == sameStoreyCurtainWalls.Count) break;
                    
                    if (i == 1) sameStoreyCurtainWalls[i - 1].CreationModel.BaseLevelId = sameStoreyCurtainWalls[i - 1].CreationModel.BottomLevelId;

                    var cwHeightInMillimetres = Math.Round(sameStoreyCurtainWalls[i].CreationModel.Height, 3);

                    var analyticalSurfaceHeightInMillimetres =
                        Math.Round(sameStoreyCurtainWalls[i].CreationModel.Surface.Height * 1000, 3);

                    // An entry inherits the base level below it only when it starts at that
                    // entry's top level and its height equals its surface height in millimetres.
                    // For example, 3000 mm on a 3.0 m surface from L2 to L3, above an entry
                    // running from L1 to L2, gets base L1.
                    if (sameStoreyCurtainWalls[i].CreationModel.BottomLevelId ==
                        sameStoreyCurtainWalls[i - 1].CreationModel.TopLevelId &&
                        cwHeightInMillimetres == analyticalSurfaceHeightInMillimetres)
                    {
                        sameStoreyCurtainWalls[i].CreationModel.BaseLevelId =
                            sameStoreyCurtainWalls[i - 1].CreationModel.BaseLevelId;
                        continue;
                    }

                    sameStoreyCurtainWalls[i].CreationModel.BaseLevelId =
                        sameStoreyCurtainWalls[i].CreationModel.BottomLevelId;
                }
            }
            
            // Entries sharing base level, wall and insertion factor are built as one wall.
            foreach (var sameWallCurtainWalls in CalculatedSurfaces.GroupBy(cw => new
            {
                cw.CreationModel.BaseLevelId,
                WallId = cw.CreationModel.Wall.Id,
                cw.CreationModel.InsertionFactor
            }).ToList())
            {
                var cw = sameWallCurtainWalls.FirstOrDefault();
                if (cw == null) continue;

                // A lone entry keeps its own cill offset and height. A merged set starts at offset
                // 0, and its height is the sum of its entries, so two 3000 mm entries give one
                // wall 6000 mm tall in internal units.
                if (sameWallCurtainWalls.Count() == 1)
                {
                    var cillHeight = RevitConvert.ConvertToInternalUnits(cw.CreationModel.CillHeight, RevitUnitType.Millimeters);
                    var height = RevitConvert.ConvertToInternalUnits(cw.CreationModel.Height, RevitUnitType.Millimeters);
                    CreateCurtainWall(cw, cillHeight, height);
                }
                else
                {
                    CreateCurtainWall(cw, 0,
                        sameWallCurtainWalls.Sum(c => RevitConvert.ConvertToInternalUnits(c.CreationModel.Height, RevitUnitType.Millimeters)));
                }
            }
        }

        /// <summary>
        /// Picks the level whose elevation is nearest the curtain wall's bottom, from storey height
        /// converted to feet. It also picks the level nearest its top, storey height plus group
        /// height. Example: storey 3000 mm (9.84 ft), height 6.56 ft and levels at 0, 9.84 and
        /// 19.69 ft give Level 9.84 and top 19.69.
        /// </summary>
        private void PopulateLevelInfo(List<Level> levels, CalculatedCurtainWallData cw)
        {
            var projectStoreyHeight = RevitConvert.ConvertToInternalUnits(cw.CreationModel.StoreyHeight, RevitUnitType.Millimeters);

            var levelDictionary = levels.ToDictionary(s => s,
                s => new Tuple<double, double>(Math.Abs(projectStoreyHeight - s.Elevation),
                    Math.Abs(projectStoreyHeight + cw.CurtainWallGroup.CurtainWallHeightImp - s.Elevation)));

            cw.CreationModel.Level = levelDictionary.Where(kvp => kvp.Value.Item1 >= 0)
                .OrderBy(kvp => kvp.Value.Item1).Select(kvp => kvp.Key).FirstOrDefault();

            cw.CreationModel.TopLevelId = levelDictionary.Where(kvp => kvp.Value.Item2 >= 0)
                .OrderBy(kvp => kvp.Value.Item2).Select(kvp => kvp.Key).First().Id.IntegerValue;
        }

        /// <summary>
        /// Walls without a location curve keep their previous factor. The viewer point maps to plan
        /// as X and negated Z, at the wall start's elevation.
        /// </summary>
        private void PopulateCentroidFactor(NewRenvoLinCurtainWallInstance cw)
        {
            if (!(cw.Wall.Location is LocationCurve location)) return;

            var curve = location.Curve;
            var wallLength = curve.ApproximateLength;

            var distance = curve.GetEndPoint(0).DistanceTo(new XYZ(cw.InsertionPoint.X, -cw.InsertionPoint.Z,
                curve.GetEndPoint(0).Z));

            // Truncates the position along the wall to tenths: 7.3 ft along a 20 ft wall gives
            // 0.365, then 3.65, then 3, then 0.3.
            cw.InsertionFactor = Math.Truncate(distance / wallLength * 10) / 10;
        }

        /// <summary>
        /// Builds the wall line around the group centre, sets its height and an optional base
        /// offset, then duplicates a curtain wall type under WallTypeName. It fills in that type's
        /// panel, mullion and grid parameters and assigns it, then optionally adds grid lines and
        /// swaps marked panels to the solid family.
        /// </summary>
        private void CreateCurtainWall(CalculatedCurtainWallData cw, double cillHeight, double height)
        {
            if (!(cw.CreationModel.Wall.Location is LocationCurve location)) return;

            var curve = location.Curve;
            if (curve == null) return;

            var wallLength = curve.ApproximateLength;

            var baseLeftPoint = curve.GetEndPoint(0);

            var xyzGroupCenter = new XYZ(cw.CurtainWallGroup.GroupCentrePoint.X,
                -cw.CurtainWallGroup.GroupCentrePoint.Z, baseLeftPoint.Z);

            var centrePointDistance = baseLeftPoint.DistanceTo(xyzGroupCenter);

            var width = RevitConvert.ConvertToInternalUnits(cw.CreationModel.Width, RevitUnitType.Millimeters);

            // Centre distance along the wall plus or minus half the width, as normalised
            // parameters. For example, centre 10 ft, width 1200 mm (3.94 ft) and a 20 ft wall give
            // 0.4016 and 0.5984.
            var startCwDistance = (centrePointDistance - width / 2);
            var endCwDistance = (centrePointDistance + width / 2);

            var startCwFactor = startCwDistance / wallLength;
            var endCwFactor = endCwDistance / wallLength;

            var startPoint = curve.Evaluate(startCwFactor, true);
            // The line's elevation is replaced with InsertionPoint.Y for both ends.
            var newStartPoint = new XYZ(startPoint.X, startPoint.Y, cw.CreationModel.InsertionPoint.Y);

            var endPoint = curve.Evaluate(endCwFactor, true);
            var newEndPoint = new XYZ(endPoint.X, endPoint.Y, cw.CreationModel.InsertionPoint.Y);

            var newLine = Line.CreateBound(newStartPoint, newEndPoint);

            // The final argument creates the wall as non-structural, on the level found by
            // PopulateLevelInfo.
            var newWall = Wall.Create(StaticRevitData.Document, newLine, cw.CreationModel.Level.Id, false);

            newWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(height);

            // The duplicated type is based on the first curtain wall type in the document.
            var newWallType = new FilteredElementCollector(StaticRevitData.Document).OfClass(typeof(WallType))
                .Cast<WallType>().Where(wt => wt.Kind == WallKind.Curtain).ElementAt(0)
                .Duplicate(cw.CreationModel.WallTypeName) as WallType;

            if (newWallType == null) return;

            newWallType.Name += cw.CreationModel.WallTypeName;

            try
            {
                // Merged sets pass 0, so only lone entries with a positive cill get a base offset.
                if (cillHeight > 0)
                    newWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(cillHeight);

                var solidSpecification = cw.CreationModel.SelectedSolidPanelSpecification;
                // The solid and glazed panel families both get this same parameter set to 0 before
                // use.
                solidSpecification.Family.get_Parameter((BuiltInParameter)(-1010302)).Set(0);

                var specification = cw.CreationModel.SelectedGlazedPanelSpecification;
                specification.Family.get_Parameter((BuiltInParameter)(-1010302)).Set(0);

                Logger.Debug($@"Setting panel family to {specification.Family.Name}");
                newWallType.get_Parameter((BuiltInParameter)(-1007388))
                    .Set(specification.Family.Id);

                // Mullion parameters are set only when the specification's id resolves to a
                // FamilySymbol; otherwise the type keeps the mullions it was duplicated with.
                if (StaticRevitData.Document.GetElement(cw.CreationModel.SelectedMullionSpecification.RevitId) is
                    FamilySymbol mullionFamilySymbol)
                {
                    Logger.Debug($@"Setting mullion family to {mullionFamilySymbol.Name}, Revit Id: {mullionFamilySymbol.Id}");
                    newWallType.get_Parameter((BuiltInParameter)(-1001009)).Set(1);
                    newWallType.get_Parameter((BuiltInParameter)(-1007390))
                        .Set(mullionFamilySymbol.Id);
                    newWallType.get_Parameter((BuiltInParameter)(-1007389))
                        .Set(mullionFamilySymbol.Id);
                    newWallType.get_Parameter((BuiltInParameter)(-1007393))
                        .Set(mullionFamilySymbol.Id);
                    newWallType.get_Parameter((BuiltInParameter)(-1007394))
                        .Set(mullionFamilySymbol.Id);
                    newWallType.get_Parameter((BuiltInParameter)(-1007391))
                        .Set(mullionFamilySymbol.Id);
                    newWallType.get_Parameter((BuiltInParameter)(-1007392))
                        .Set(mullionFamilySymbol.Id);
                }

                // The cast to long drops any fractional millimetres before conversion to feet.
                var verticalGridDistance = FPConvert.Millimetres_To_Feet((long)cw.CreationModel.VerticalGridDistance);
                var wallHeightInInternalUnits = RevitConvert.ConvertToInternalUnits(cw.CreationModel.Height, RevitUnitType.Millimeters);
                var wallWidthInInternalUnits = RevitConvert.ConvertToInternalUnits(cw.CreationModel.Width, RevitUnitType.Millimeters);

                // With internal grids, two parameters get the vertical grid distance and two get
                // the wall height plus one foot. Without them, the first two get the wall width
                // plus one foot instead.
                if (cw.CreationModel.CreateInternalGrids)
                {
                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013300))
                        .Set(verticalGridDistance);

                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013302))
                        .Set(verticalGridDistance);

                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013301))
                        .Set(wallHeightInInternalUnits + 1);

                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013303))
                        .Set(wallHeightInInternalUnits + 1);
                }
                else
                {
                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013300))
                        .Set(wallWidthInInternalUnits + 1);

                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013302))
                        .Set(wallWidthInInternalUnits + 1);

                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013301))
                        .Set(wallHeightInInternalUnits + 1);

                    newWallType
                        .get_Parameter((BuiltInParameter)(-1013303))
                        .Set(wallHeightInInternalUnits + 1);
                }

                newWall.WallType = newWallType;

                // Regenerates so the new wall's location and CurtainGrid reflect the parameters
                // just set before grid lines are placed.
                if (cw.CreationModel.CreateInternalGrids)
                {
                    StaticRevitData.Document.Regenerate();

                    // Grid points come from the midpoint of the new wall's line.
                    var insertionPoint = ((LocationCurve)newWall.Location).Curve.Evaluate(0.5, true);
                    var solidPanels = new List<ElementId>();
                    foreach (var gridPoint in cw.GetGridPoints(insertionPoint))
                    {
                        var verticalGridLineSegment = newWall.CurtainGrid
                            .AddGridLine(true, gridPoint.PlacementPoint, false);

                        // Records the ids of new grid lines whose point is flagged with a solid
                        // panel above.
                        if (gridPoint.SolidPanelAbove)
                            solidPanels.Add(verticalGridLineSegment.Id);
                    }

                    var allVGridLineIds = newWall.CurtainGrid.GetVGridLineIds();
                    // InvalidElementId is appended so each recorded line is also paired with it in
                    // GetPanel, not only with the V grid lines.
                    allVGridLineIds.Add(ElementId.InvalidElementId);

                    foreach (var solidPanel in solidPanels)
                    {
                        foreach (var vgridLineSegmentId in allVGridLineIds)
                        {
                            var panel = newWall.CurtainGrid.GetPanel(solidPanel, vgridLineSegmentId);

                            // Pairs with no panel are skipped; each panel found is unpinned and
                            // switched to the solid panel family.
                            if (panel == null) continue;
                            panel.Pinned = false;
                            var changedPanel = newWall.CurtainGrid.ChangePanelType(panel, solidSpecification.Family);

                            Logger.Debug($@"Setting solid panel {changedPanel.Id}'s family to {solidSpecification.Family.Name}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{e.Message}, {e.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Refreshes _selectedSurfaces from checked wall surfaces, where an unset check counts as
        /// unchecked. It refuses when any selected surface already has glazing, or when no families
        /// were found, and then lists the distinct VMErrors.
        /// </summary>
        private bool CanPreviewCurtainWalls()
        {
            _selectedSurfaces =
                Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
                    .Where(i => i.IsChecked.GetValueOrDefault())
                    .ToList();

            if (_selectedSurfaces.Any(i => i.PercentageGlazing > 0))
            {
                MessageBox.Show(Properties.Resources.SelectedSurfaceWithWindowWarning,
                    ElroRia.Properties.Resources.Warning, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            if (!CanAddCurtainWalls)
            {
                MessageBox.Show(Properties.Resources.NoPanelOrMullionFamiliesFound + "\n\n" +
                                string.Concat(CreationUtils.VMErrors.Select(i => i.Title + "\n" + i.Message).Distinct()),
                    ElroRia.Properties.Resources.Warning, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clamps CreationModel to the selection; values are only lowered, never raised. Head
        /// height is capped by the highest surface's height and cill height by the lowest's. Width
        /// is capped by the widest surface and height by GetMaxSpecificHeight, all in millimetres.
        /// Example: head 2400 with a top surface 2.2 tall becomes 2200.
        /// </summary>
        private void ValidateDistanceValues()
        {
            var orderedSelectedSurfaces = _selectedSurfaces.OrderBy(z => z.GetBounds(0).Minimum.Y).ToList();

            CreationModel.MaxHeadHeight = orderedSelectedSurfaces.Last().Height * 1000;

            if (CreationModel.HeadHeight > CreationModel.MaxHeadHeight)
                CreationModel.HeadHeight = CreationModel.MaxHeadHeight;

            CreationModel.MaxCillHeight = orderedSelectedSurfaces.First().Height * 1000;
            if (CreationModel.CillHeight > CreationModel.MaxCillHeight)
                CreationModel.CillHeight = CreationModel.MaxCillHeight;

            CreationModel.MaxCurtainWallWidth = _selectedSurfaces.Max(s => s.Width) * 1000;
            if (CreationModel.Width > CreationModel.MaxCurtainWallWidth)
                CreationModel.Width = CreationModel.MaxCurtainWallWidth;

            CreationModel.MaxCurtainWallHeight = GetMaxSpecificHeight();
            if (CreationModel.Height > CreationModel.MaxCurtainWallHeight)
                CreationModel.Height = CreationModel.MaxCurtainWallHeight;
        }

        /// <summary>
        /// Leaving the panel removes the preview outlines from the viewer and turns preview mode
        /// off.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (BuildingViewer.SelectedBuildingLineElements != null)
                BuildingViewer.SelectedBuildingLineElements = null;
            
            if (CurtainWallsPreviewMode) CurtainWallsPreviewMode = false;
        }
    }
}
