/*
 * Drives a staged model-checking checklist. It builds a fixed list of step groups, tracks which
 * step items the user has selected, and reacts to each new selection by setting up the shared
 * model checker's building viewer for that step. A selection flows from SelectedItems into
 * CurrentWizardStep and then through SelectedStepIndexChanged. That method recomputes the Done
 * flags and the current stage, and then TakeProperAction uses reflection to find the private
 * method whose WizardMethod index equals the step's Index. Every such method first calls
 * SetToDefault, so the viewer's selection, room-bounding filter and camera are reset before the
 * step applies its own state. The checker's Deactivated event clears the wizard state.
 */
using DorneVex;
using DorneVex.Base;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace ElroRia.ViewModel
{
    public class WizardVM : ViewModelBase
    {
        /// <summary>
        /// Stage number from 1 to 3, derived by GetCurrentStage from which groups are fully done;
        /// it is set to -1 when the checker is deactivated.
        /// </summary>
        private int _currentStepIndex;
        /// <summary>
        /// Highest WizardStep among the groups, which is 3 with the items built in CreateItems.
        /// </summary>
        private int _numberOfStages;
        /// <summary>
        /// Shared checker whose BuildingViewer every step method reconfigures and whose Test runs
        /// the final automatic check.
        /// </summary>
        private ModelCheckerVM ModelChecker { get; }
        private List<WizardObject> _wizardItems;
        /// <summary>
        /// Backing list for SelectedItems; it is kept as the previous selection so the setter can
        /// tell which item was just added.
        /// </summary>
        private List<WizardItemObject> _selectedItems;
        private WizardItemObject _currentWizardStep;

        public int CurrentStepIndex { get => _currentStepIndex; set
            {
                _currentStepIndex = value;
                OnPropertyChanged(() => CurrentStepIndex);
            }
        }
        
        public int NumberOfStages
        {
            get => _numberOfStages;
            set
            {
                _numberOfStages = value;
                OnPropertyChanged(() => NumberOfStages);
            }
        }

        public List<WizardObject> WizardItems
        {
            get => _wizardItems;
            set
            {
                _wizardItems = value;
                OnPropertyChanged(() => WizardItems);
            }
        }

        /// <summary>
        /// Assigning this list is what advances the wizard: the setter picks the step to act on,
        /// stores the list, and then recomputes progress and runs that step's action.
        /// </summary>
        public List<WizardItemObject> SelectedItems
        {
            get => _selectedItems;
            set
            {
                // The newly added item is the first one in the new list that was not in the
                // previous list; on the first assignment there is no previous list, so the first
                // item is taken. For example, going from items {1, 1.1} to {1, 1.1, 2} picks item
                // 2.
                var newItem = _selectedItems == null ?
                    value.FirstOrDefault() :
                    value.Except(_selectedItems).FirstOrDefault();
                // When nothing was added, as in a deselection from {1, 1.1, 2} to {1, 1.1}, the
                // last item in the list becomes current, here 1.1; an empty list leaves no current
                // step.
                if (newItem == null)
                    newItem = value.Any() ?
                        value.Last() :
                        null;
                // CurrentWizardStep must be set before SelectedStepIndexChanged runs, because
                // TakeProperAction reads it to choose the method to invoke.
                CurrentWizardStep = newItem;
                _selectedItems = value;
                OnPropertyChanged(() => SelectedItems);

                // This runs after _selectedItems is stored because SelectedStepIndexChanged reads
                // the new list through the getter.
                SelectedStepIndexChanged();
            }
        }

        /// <summary>
        /// The item whose action last ran, chosen by the SelectedItems setter rather than by
        /// position in the selection.
        /// </summary>
        public WizardItemObject CurrentWizardStep
        {
            get => _currentWizardStep;
            set
            {
                _currentWizardStep = value;
                OnPropertyChanged(() => CurrentWizardStep);
            }
        }

        /// <summary>
        /// Subscribes to the checker's deactivation, builds the step groups, and then selects the
        /// first item of the first group, which runs that item's action straight away.
        /// </summary>
        public WizardVM(ModelCheckerVM modelDiagnostic)
        {
            ModelChecker = modelDiagnostic;
            // Deactivation later resets the wizard through OnDeactivated.
            ModelChecker.Deactivated += OnDeactivated;
            WizardItems = CreateItems();
            // Starts at stage 1; the SelectedItems assignment below recomputes it through
            // GetCurrentStage.
            CurrentStepIndex = 1;
            // With the three groups from CreateItems, this sets NumberOfStages to 3.
            if (WizardItems != null && WizardItems.Any())
                NumberOfStages = (WizardItems.Max(i => i.WizardStep));
            // CreateItems always returns a new list, so construction goes on to select the first
            // item.
            if (WizardItems == null)
                return;
            // Assumes the first group has at least one item; with CreateItems this is the item
            // with Index 1, so CheckAnalyticalSurfaces runs during construction.
            var firstVisibleItem = WizardItems.First().StepItems.First();
            firstVisibleItem.Done = true;
            SelectedItems = [firstVisibleItem];
        }

        /// <summary>
        /// Handler for the checker's Deactivated event; it clears the step list and current step
        /// and sets the stage to -1, outside the 1 to 3 range used while the wizard is active.
        /// </summary>
        private void OnDeactivated()
        {
            WizardItems = null;
            CurrentWizardStep = null;
            CurrentStepIndex = -1;
        }

        /// <summary>
        /// Brings the Done flags in line with the selection so that exactly the selected items are
        /// Done, then derives the stage from them and runs the current step's action.
        /// </summary>
        private void SelectedStepIndexChanged()
        {
            // Selected items are marked Done first, so the Except pass below only touches items
            // outside the selection.
            SelectedItems.ForEach(i => i.Done = true);
            // Every item not in the new selection is reset, so deselecting an item clears its Done
            // flag.
            WizardItems.SelectMany(i => i.StepItems)
                .Except(SelectedItems).ToList()
                .ForEach(i => i.Done = false);

            // For example, with items 1, 1.1 and 2 selected, the first group is all done but the
            // second is not, which gives stage 2.
            CurrentStepIndex = GetCurrentStage();

            TakeProperAction();
        }

        /// <summary>
        /// Finds the step action by reflection: it scans this type's non-public instance methods
        /// and invokes, with no arguments, each one whose WizardMethod attribute index equals the
        /// current step's Index.
        /// </summary>
        private void TakeProperAction()
        {
            // Without a current step, as after an empty selection, no action runs.
            if (CurrentWizardStep == null)
                return;
            var methods = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var m in methods)
            {
                var attributes = m.GetCustomAttributes(false);
                if (attributes.Any(c => c is WizardMethodAttribute))
                {
                    var att = (WizardMethodAttribute)attributes.First(w => w is WizardMethodAttribute);
                    // A step Index with no matching attribute is skipped silently, so adding a
                    // step needs a private method tagged with the same index value as the item's
                    // Index.
                    if (att.WizardIndex == CurrentWizardStep.Index)
                    {
                        // The call is synchronous, so apart from the part CheckLevels defers, the
                        // viewer is updated before the SelectedItems setter returns.
                        m.Invoke(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Highlights the analytical surfaces whose type is SolidAirWall or ExteriorWall.
        /// </summary>
        [WizardMethod(1)]
        private void CheckAnalyticalSurfaces()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPAnalyticalSurfaceModel>().Where(i => i.Type == AnalyticalSurfaceTypeEnum.SolidAirWall ||
                i.Type == AnalyticalSurfaceTypeEnum.ExteriorWall).Select(i => (FPMeshElementModel)i).ToList();
        }

        /// <summary>
        /// Highlights every analytical space in the model.
        /// </summary>
        [WizardMethod(1.1)]
        private void CheckAnalyticalSpaces()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPAnalyticalSpaceModel>().Select(i => (FPMeshElementModel)i).ToList();
        }

        /// <summary>
        /// Highlights building elements with category id -2000011 whose function is Exterior;
        /// OfType drops any match that is not a mesh element instead of failing.
        /// </summary>
        [WizardMethod(2)]
        private void CheckExterioWalls()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPBuildingElementModel>()
                .Where(i => i.CategoryId == -2000011 && i.Function == DXElementFunctionEnum.Exterior)
                .OfType<FPMeshElementModel>()
                .ToList();
        }

        /// <summary>
        /// Uses the same category as the exterior-wall step but keeps only elements whose function
        /// is Interior.
        /// </summary>
        [WizardMethod(2.1)]
        private void CheckInteriorWalls()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPBuildingElementModel>()
                .Where(i => i.CategoryId == -2000011 && i.Function == DXElementFunctionEnum.Interior)
                .OfType<FPMeshElementModel>()
                .ToList();
        }

        /// <summary>
        /// Highlights building elements with category id -2000035.
        /// </summary>
        [WizardMethod(2.2)]
        private void CheckRoofs()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPBuildingElementModel>()
                .Where(i => i.CategoryId == -2000035)
                .OfType<FPMeshElementModel>()
                .ToList();
        }

        /// <summary>
        /// Highlights building elements with category id -2000032.
        /// </summary>
        [WizardMethod(2.3)]
        private void CheckFloors()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPBuildingElementModel>()
                .Where(i => i.CategoryId == -2000032)
                .OfType<FPMeshElementModel>()
                .ToList();
        }

        /// <summary>
        /// Clears any highlighted elements and switches the viewer to show only room-bounding
        /// elements; SetToDefault turns this off again when another step runs.
        /// </summary>
        [WizardMethod(2.4)]
        private void CheckRoomBounds()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.RoomBoundingOnly = true;
        }

        /// <summary>
        /// Highlights the same category -2000032 elements as CheckFloors, switches to an
        /// orthographic camera, and waits for the next viewport update to rotate the view and
        /// select the line elements.
        /// </summary>
        [WizardMethod(2.5)]
        private void CheckLevels()
        {
            SetToDefault();
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements =
                ModelChecker.AllElements.OfType<FPBuildingElementModel>()
                .Where(i => i.CategoryId == -2000032)
                .OfType<FPMeshElementModel>()
                .ToList();
            // The rotation and line selection are left to Viewport_ViewerUpdated, which runs on
            // the first ViewerUpdated event after this subscription.
            ModelChecker.BuildingViewer.CameraType = Utils.Enums.CameraTypeEnum.Orthographic;
            (StaticInit.MainView as MainView).BuildingViewer.Viewport.ViewerUpdated += Viewport_ViewerUpdated;
        }

        /// <summary>
        /// Unsubscribes itself first so that it runs once per subscription, then rotates the camera
        /// about the Z orientation and selects every line element in the viewer.
        /// </summary>
        private void Viewport_ViewerUpdated(DorneVex.UserControls._3DViewport.ViewportDXUC viewport)
        {
            (StaticInit.MainView as MainView).BuildingViewer.Viewport.ViewerUpdated -= Viewport_ViewerUpdated;
            (StaticInit.MainView as MainView).BuildingViewer.Viewport.RotateCamera(DorneVex.Enums.OrientationEnum.Z, true, 0);
            // SetToDefault clears this line selection when the next step runs.
            ModelChecker.BuildingViewer.SelectedBuildingLineElements = ModelChecker.BuildingViewer.BuildingLineElements.ToList();
        }

        /// <summary>
        /// Final step: resets the viewer and then runs the checker's automatic test.
        /// </summary>
        [WizardMethod(3)]
        private void DoAutoTest()
        {
            SetToDefault();
            ModelChecker.Test();
        }

        /// <summary>
        /// Returns the building viewer to a neutral state before each step applies its own: no
        /// highlighted meshes or lines, the room-bounding filter off, and a perspective camera.
        /// </summary>
        private void SetToDefault()
        {
            ModelChecker.BuildingViewer.SelectedBuildingMeshElements = null;
            // Each property is written only when it differs from the neutral value, so a step that
            // never changed it causes no extra setter call.
            if (ModelChecker.BuildingViewer.RoomBoundingOnly)
                ModelChecker.BuildingViewer.RoomBoundingOnly = false;
            if (ModelChecker.BuildingViewer.CameraType == Utils.Enums.CameraTypeEnum.Orthographic)
                ModelChecker.BuildingViewer.CameraType = Utils.Enums.CameraTypeEnum.Perspective;
            // The line selection is cleared only when it holds at least one element, which is the
            // state CheckLevels leaves behind.
            if (ModelChecker.BuildingViewer.SelectedBuildingLineElements != null && ModelChecker.BuildingViewer.SelectedBuildingLineElements.Any())
                ModelChecker.BuildingViewer.SelectedBuildingLineElements = null;
        }

        /// <summary>
        /// Builds the three fixed step groups with their items and illustrated guidance. Each
        /// item's Index must equal the WizardMethod index of the private method that acts for it.
        /// Group order matters because GetCurrentStage reads groups 0 and 1 by position.
        /// </summary>
        private List<WizardObject> CreateItems()
        {
            var returner = new List<WizardObject>()
            {
                new WizardObject()
                {
                    // WizardStep numbers the group, and the largest value becomes NumberOfStages.
                    WizardStep = 1,
                    StepName = Resources.AnalyzeEnergyModel,
                    StepItems =
                    [
                        new WizardItemObject()
                        {
                            // Matches WizardMethod(1) on CheckAnalyticalSurfaces; this first item
                            // of the first group is also the one selected during construction.
                            Index = 1,
                            Name = Resources.CheckAnalyticalSurfaces_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckAnalyticalSurfaces,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        // Guidance images are loaded from resources inside the
                                        // ElroRia assembly through WPF pack URIs, each shown with
                                        // its header in the step's guidance.
                                        Header = Resources.MissingWallSurfaces,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_surfaces_walls_missing.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.MissingFloorSurfaces,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_surfaces_floors_issue.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.MissingRoofSurfaces,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_surfaces_roofs_missing.png"))
                                    }
                                ],
                                GuidanceBody = Resources.AnalyticalSurfacesHint
                            }
                        },
                        new WizardItemObject()
                        {
                            Index = 1.1,
                            Name = Resources.CheckAnalyticalSpaces_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckAnalyticalSpaces,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.MissingSpaces,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_spaces_missing.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.CeilingGaps,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_spaces_ceilings.png"))
                                    }
                                ],
                                GuidanceBody = Resources.AnalyticalSpacesHint
                            }
                        }
                    ]
                },
                new WizardObject()
                {
                    WizardStep = 2,
                    StepName = Resources.Analyze3DModel,
                    StepItems =
                    [
                        new WizardItemObject()
                        {
                            Index = 2,
                            Name = Resources.CheckExteriorWalls_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckExteriorWalls,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.MissingExteriorWalls,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_walls_exterior_missing.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.ExteriorWallsAsInterior,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_walls_exterior_internal.png"))
                                    }
                                ],
                                GuidanceBody = Resources.ExteriorWallsHint
                            }
                        },
                        new WizardItemObject()
                        {
                            Index = 2.1,
                            Name = Resources.CheckInteriorWalls_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckInteriorWalls,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.InteriorWallsAsExterior,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_walls_interior_exterior.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.InteriorAndExteriorWallsMixed,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_walls_interior_mixed.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.InteriorWallsMissing,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_walls_interior_mixedInternal.png"))
                                    }
                                ],
                                GuidanceBody = Resources.InteriorWallsHint
                            }
                        },
                        new WizardItemObject()
                        {
                            Index = 2.2,
                            Name = Resources.CheckRoofs_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckRoofs,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.CheckForMissingRoofs,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_roofs_missing.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.CompareRoofWith3D,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_roofs_3D_missing.png"))
                                    }
                                ],
                                GuidanceBody = Resources.RoofsHint
                            }
                        },
                        new WizardItemObject()
                        {
                            Index = 2.3,
                            Name = Resources.CheckFloors_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckFloors,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.FloorAsParkOrBalcony,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_floors_asBalcony.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.FloorAsShadingDevice,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_floors_asShadingDevice.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.CompareFloorWith3D,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_floors_3D.png"))
                                    }
                                ],
                                GuidanceBody = Resources.FloorsHint

                            }
                        },
                        new WizardItemObject()
                        {
                            Index = 2.4,
                            Name = Resources.CheckRoomBoundaries_Step,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckRoomBoundaries,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.MissingRoomBoundaries,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_room_bounds_missing.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.CompareRoomBoundriesWith3D,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_room_bounds_3D_compare.png"))
                                    }
                                ],
                                GuidanceBody = Resources.RoomBoundriesHint
                            }
                        },
                        new WizardItemObject()
                        {
                            Index = 2.5,
                            Name = Resources.CheckLevelsStep,
                            Done = false,
                            IsHidden = false,
                            Guidance = new WizardGuidanceObject()
                            {
                                GuidanceHeader = Resources.CheckLevels,
                                GuidanceImages =
                                [
                                    new()
                                    {
                                        Header = Resources.CompareFloorsAndLevels,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_levels_compare.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.Unzoom3DModelAndCheck,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_levels_unzoom.png"))
                                    },
                                    new()
                                    {
                                        Header = Resources.OrientationCubeClick,
                                        Source = new BitmapImage(new Uri("pack://application:,,,/ElroRia;component/Images/wizard_levels_set_side.png"))
                                    }
                                ],
                                GuidanceBody = Resources.LevelsHint
                            }
                        }
                    ]
                },
                new WizardObject()
                {
                    WizardStep = 3,
                    StepName = Resources.RunAutomaticTest,
                    StepItems =
                    [
                        new WizardItemObject()
                        {
                            // The automatic-test item has no Guidance object, so it shows no
                            // header, images or hint text.
                            Index = 3,
                            Name = Resources.RunAutomaticTest_Step,
                            Done = false,
                            IsHidden = false,
                        }
                    ]
                },
            };
            return returner;
        }

        /// <summary>
        /// Returns 1 until every item of the first group is Done, 2 until every item of the second
        /// group is also Done, and 3 after that; the third group is never inspected.
        /// </summary>
        private int GetCurrentStage()
        {
            // For example, if only items 1 and 2 are selected, item 1.1 is not Done, so the stage
            // is 1 even though an item from the second group is selected.
            if (WizardItems[0].StepItems.All(i => i.Done))
                if (WizardItems[1].StepItems.All(i => i.Done))
                    return 3;
                else
                    return 2;
            else
                return 1;
        }
    }
}
