/*
 * Lets the user tune the 3D viewport's rendering and interaction options, with each change shown
 * at once. One settings model, read from the cache or built from defaults, is copied into a backup
 * at construction, and Model_PropertyChanged then pushes every model property change into the live
 * viewer. Cancel writes the backup values back and Reset writes defaults, both through that same
 * handler, while only Save writes to the cache. ApplySettings runs that handler for every setting,
 * so the viewer takes the saved settings when it loads. The ModelCanceling, ModelReseting,
 * ModelApplying and InternalFpsInfoSet flags keep the FPS-related prompt from appearing during
 * those bulk writes and during its own revert.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Objects;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.View;
using ElroRia.View.UserControls;
using ElroRia.ViewModel;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public class AdvancedViewerSettingsVM : FPViewModelBase
    {
        #region Props

        private BuildingViewer3DUC BuildingViewer => (StaticInit.MainView as MainView).BuildingViewer;
        
        public FPViewerSettingsCacheModel SettingsModel { get; set; }

        /// <summary>
        /// Snapshot of the settings as they were when the screen was built; nothing updates it
        /// afterwards, so Cancel always returns to those values, even after a Save.
        /// </summary>
        private FPViewerSettingsCacheModel ModelBackup { get; }
        private bool ModelReseting { get; set; }
        private bool ModelCanceling { get; set; }
        private bool ModelApplying { get; set; }
        /// <summary>
        /// Set just before the handler reverts ShowFpsInfo itself, so the re-entrant change this
        /// causes is skipped once instead of prompting again.
        /// </summary>
        private bool InternalFpsInfoSet { get; set; }

        public List<MSAALevelObject> MSAALevels { get; }
        public MSAALevelObject SelectedMSAALevel
        {
            get => _selectedMSAALevel;
            set
            {
                _selectedMSAALevel = value;
                OnPropertyChanged(() => SelectedMSAALevel);

                // The model is written only when the level differs, so picking an item whose level
                // is already in effect raises no model change and no viewport update.
                if (SettingsModel.MSAALevel != (int)value.Level)
                {
                    SettingsModel.MSAALevel = (int)value.Level;
                }
            }
        }

        private MSAALevelObject _selectedMSAALevel;

        /// <summary>
        /// True only when swap-chain rendering is on and D2D rendering is off; recomputed whenever
        /// either of those settings changes.
        /// </summary>
        public bool IsRenderDocEnabled
        {
            get => _isRenderDocEnabled;
            set
            {
                _isRenderDocEnabled = value;
                OnPropertyChanged(() => IsRenderDocEnabled);
            }
        }

        private bool _isRenderDocEnabled;

        /// <summary>
        /// False only when IsHitTestVisible is explicitly false; both true and null leave
        /// interactivity editable.
        /// </summary>
        public bool IsInteractiveEnabled
        {
            get => _isInteractiveEnabled;
            set
            {
                _isInteractiveEnabled = value;
                OnPropertyChanged(() => IsInteractiveEnabled);
            }
        }

        private bool _isInteractiveEnabled;

        public string HitTestVisibilityInfoMessage
        {
            get => _hitTestVisibilityInfoMessage;
            set
            {
                _hitTestVisibilityInfoMessage = value;
                OnPropertyChanged(() => HitTestVisibilityInfoMessage);
            }
        }

        private string _hitTestVisibilityInfoMessage;

        public string SimplifyGeometryWarning
        {
            get => _simplifyGeometryWarning;
            set
            {
                _simplifyGeometryWarning = value;
                OnPropertyChanged(() => SimplifyGeometryWarning);
            }
        }

        private string _simplifyGeometryWarning;

        #endregion

        #region Commands

        public ICommand CancelCommand => new DelegateCommand(CancelSettings);

        public ICommand ResetCommand => new DelegateCommand(ResetSettings);

        public ICommand SaveCommand => new DelegateCommand(SaveSettings);

        #endregion

        #region Actions

        /// <summary>
        /// Invoked by the handler when SimplifyGeometry is switched off; nothing in this class
        /// reverts simplified meshes on its own.
        /// </summary>
        public Action ReloadModel { get; set; }

        /// <summary>
        /// Invoked at the end of CancelSettings, after all backup values have been applied and
        /// ModelCanceling has been cleared.
        /// </summary>
        public Action ModelCanceled { get; set; }

        #endregion

        #region Constructor

        public AdvancedViewerSettingsVM()
        {
            // The backup is copied before the handler is attached and before any UI value is set,
            // so it holds the loaded values untouched.
            SettingsModel = GetSettingsModel();
            ModelBackup = CopyModel(SettingsModel);

            // Msaa levels
            MSAALevels = new List<MSAALevelObject>
            {
                new MSAALevelObject { QualityLevelName = "Disabled", Level = MSAALevel.Disable },
                new MSAALevelObject { QualityLevelName = "Poor", Level = MSAALevel.Two },
                new MSAALevelObject { QualityLevelName = "Medium", Level = MSAALevel.Four },
                new MSAALevelObject { QualityLevelName = "Good", Level = MSAALevel.Eight },
                new MSAALevelObject { QualityLevelName = "Maximum", Level = MSAALevel.Maximum }
            };

            // These values are derived directly here because the handler is not attached yet. With
            // the defaults, swap chain on and D2D off give IsRenderDocEnabled true, and a null
            // IsHitTestVisible gives IsInteractiveEnabled true.
            SelectedMSAALevel = MSAALevels.FirstOrDefault(i => (int)i.Level == SettingsModel.MSAALevel);
            IsRenderDocEnabled = SettingsModel.EnableSwapChainRendering && !SettingsModel.EnableD2DRendering;
            IsInteractiveEnabled = SettingsModel.IsHitTestVisible != false;

            SettingsModel.PropertyChanged += Model_PropertyChanged;
        }

        #endregion

        #region Caching

        /// <summary>
        /// Returns the cached model when one exists and otherwise a fresh default model.
        /// ResetSettings writes the same defaults except SimplifyGeometry and
        /// SimplifyGeometryTolerance, which it leaves unchanged.
        /// </summary>
        public static FPViewerSettingsCacheModel GetSettingsModel()
        {
            if (ViewerSettingsCacheManager.Instance.IsDataCached())
            {
                return ViewerSettingsCacheManager.Instance.GetCache();
            }

            // Default settings model
            return new FPViewerSettingsCacheModel
            {
                MSAALevel = 1,
                EnableSwapChainRendering = true,
                EnableD2DRendering = false,
                IsInteractive = true,
                AutoUpdateOcree = false,
                IsHitTestVisible = null,
                CullBackMode = false,
                DynamicGeometryBuffer = false,
                SimplifyGeometry = false,
                SimplifyGeometryTolerance = 0.001,
                ShowOrientationCube = true,
                ShowCoordinateSystem = false,
                ShowFpsInfo = false
            };
        }

        #endregion

        #region PropertyChange

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name must match a ViewerSettingsEnum member exactly, because Enum.Parse
            // throws ArgumentException for any other name; every model property that raises a
            // change therefore needs a member of the same name.
            ViewerSettingsEnum prop = (ViewerSettingsEnum)Enum.Parse(typeof(ViewerSettingsEnum), e.PropertyName);
            switch (prop)
            {
                case ViewerSettingsEnum.MSAALevel:
                    BuildingViewer.Viewport.Viewport3D.MSAA = (MSAALevel)SettingsModel.MSAALevel;
                    // Cancel and reset write the model, so the selector follows it here.
                    SelectedMSAALevel = MSAALevels.FirstOrDefault(i => (int)i.Level == SettingsModel.MSAALevel);
                    break;
                case ViewerSettingsEnum.EnableSwapChainRendering:
                    BuildingViewer.Viewport.Viewport3D.EnableSwapChainRendering = SettingsModel.EnableSwapChainRendering;
                    // Both rendering cases recompute IsRenderDocEnabled from the two flags, since
                    // either one can change the result.
                    IsRenderDocEnabled = SettingsModel.EnableSwapChainRendering && !SettingsModel.EnableD2DRendering;
                    break;
                case ViewerSettingsEnum.EnableD2DRendering:
                    BuildingViewer.Viewport.Viewport3D.EnableD2DRendering = SettingsModel.EnableD2DRendering;
                    IsRenderDocEnabled = SettingsModel.EnableSwapChainRendering && !SettingsModel.EnableD2DRendering;
                    break;
                case ViewerSettingsEnum.IsInteractive:
                    BuildingViewer.Viewport.IsInteractive = SettingsModel.IsInteractive;
                    break;
                case ViewerSettingsEnum.AutoUpdateOcree:
                    BuildingViewer.Viewport.Viewport3D.EnableAutoOctreeUpdate = SettingsModel.AutoUpdateOcree;
                    break;
                case ViewerSettingsEnum.IsHitTestVisible:
                    IsInteractiveEnabled = SettingsModel.IsHitTestVisible != false;
                    HitTestVisibilityInfoMessage = SettingsModel.IsHitTestVisible != null
                        ? (SettingsModel.IsHitTestVisible.Value ? Resources.HitTestVisibleForAllElements : Resources.HitTestNotVisible)
                        : Resources.HitTestVisibleForInteractiveElements;

                    // Turning hit testing off for everything also forces IsInteractive off. That
                    // write raises its own change, which the IsInteractive case applies to the
                    // viewport.
                    if (SettingsModel.IsInteractive && SettingsModel.IsHitTestVisible == false)
                    {
                        SettingsModel.IsInteractive = false;
                    }

                    // Update geometry array
                    BuildingViewer.Viewport.GetChildren<MeshGeometryModel3D>().ToList().ForEach(i =>
                    {
                        // The tag's IsInteractive value is used only when IsHitTestVisible is
                        // null. For example, null together with a tag whose IsInteractive is false
                        // leaves that mesh not hit-testable, and meshes without an
                        // InteractiveTagObject tag are never touched.
                        InteractiveTagObject tag = i.Tag as InteractiveTagObject;
                        if (tag != null)
                        {
                            i.IsHitTestVisible = SettingsModel.IsHitTestVisible ?? tag.IsInteractive;
                        }
                    });
                    break;
                case ViewerSettingsEnum.CullBackMode:
                    BuildingViewer.Viewport.GetChildren<MeshGeometryModel3D>().ToList().ForEach(i =>
                    {
                        // Back culls back-facing triangles; None draws both faces of every mesh.
                        i.CullMode = SettingsModel.CullBackMode ? SharpDX.Direct3D11.CullMode.Back : SharpDX.Direct3D11.CullMode.None;
                    });
                    break;
                case ViewerSettingsEnum.DynamicGeometryBuffer:
                    BuildingViewer.Viewport.GetChildren<MeshGeometryModel3D>().ToList().ForEach(i =>
                    {
                        i.Geometry.IsDynamic = SettingsModel.DynamicGeometryBuffer;
                    });
                    break;
                case ViewerSettingsEnum.SimplifyGeometry:

                    // Simplify geometry
                    if (SettingsModel.SimplifyGeometry)
                    {
                        // Update building geometry
                        BuildingViewer.Viewport.GetChildren<MeshGeometryModel3D>().ToList().ForEach(i =>
                        {
                            try
                            {
                                // A failure on one mesh is caught and shown through
                                // SimplifyGeometryWarning while the remaining meshes are still
                                // processed; only the message of the last failure is kept.
                                MeshGeometry3D newGeometry = MeshGeometryHelper.Simplify(i.Geometry as MeshGeometry3D, (float)SettingsModel.SimplifyGeometryTolerance);
                                i.Geometry = newGeometry;
                            }
                            catch (Exception ex)
                            {
                                SimplifyGeometryWarning = ex.Message;
                            }
                        });
                        // This break leaves the whole switch, so ReloadModel runs only when
                        // SimplifyGeometry has been switched off.
                        break;
                    }

                    // Reload the model
                    ReloadModel?.Invoke();
                    break;
                case ViewerSettingsEnum.SimplifyGeometryTolerance:
                    // While simplification is off, the tolerance waits until it is switched on.
                    if (!SettingsModel.SimplifyGeometry) break;

                    // Update building geometry
                    BuildingViewer.Viewport.GetChildren<MeshGeometryModel3D>().ToList().ForEach(i =>
                    {
                        // Works on whatever geometry each mesh holds now, so successive tolerance
                        // changes simplify an already simplified result. Unlike the
                        // SimplifyGeometry case, an exception from Simplify is not caught here.
                        MeshGeometry3D newGeometry = MeshGeometryHelper.Simplify(i.Geometry as MeshGeometry3D, (float)SettingsModel.SimplifyGeometryTolerance);
                        i.Geometry = newGeometry;
                    });
                    break;
                case ViewerSettingsEnum.ShowOrientationCube:
                    // The last argument is -0.8 when FPS info is shown and 0.8 otherwise, the same
                    // rule the ShowFpsInfo case uses when it rebuilds the cube.
                    BuildingViewer.SetOrientationCube(SettingsModel.ShowOrientationCube, 0.8, SettingsModel.ShowFpsInfo ? -0.8 : 0.8);
                    break;
                case ViewerSettingsEnum.ShowCoordinateSystem:
                    BuildingViewer.Viewport.ShowCoordinateSystem = SettingsModel.ShowCoordinateSystem;
                    break;
                case ViewerSettingsEnum.ShowFpsInfo:
                    // Consumes the flag set by the revert below, so the change that the revert
                    // raises ends here without a second prompt.
                    if (InternalFpsInfoSet) { InternalFpsInfoSet = false; break; }

                    // Outside a reset or cancel, changing FPS info while D2D rendering is off asks
                    // first. Yes turns D2D on, and that change updates the viewport and
                    // IsRenderDocEnabled. No or Cancel sets ShowFpsInfo back to false under the
                    // guard flag and stops.
                    if (!SettingsModel.EnableD2DRendering && !ModelReseting && !ModelCanceling && !ModelApplying)
                    {
                        if (MessageBox.Show(Resources.DoYouWantToEnableD2Drendering, Resources.Question, MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
                        {
                            SettingsModel.EnableD2DRendering = true;
                        }
                        else
                        {
                            InternalFpsInfoSet = true;
                            SettingsModel.ShowFpsInfo = false;
                            break;
                        }
                    }

                    // Hiding and then showing the cube rebuilds it with the offset that matches
                    // the new FPS state, for example -0.8 once FPS info is on.
                    if (SettingsModel.ShowOrientationCube)
                    {
                        // Need to recreate it on d2d rendering
                        BuildingViewer.SetOrientationCube(false, 0.8, 0.8);
                        BuildingViewer.SetOrientationCube(true, 0.8, SettingsModel.ShowFpsInfo ? -0.8 : 0.8);
                    }

                    BuildingViewer.Viewport.Viewport3D.ShowFrameRate = SettingsModel.ShowFpsInfo;
                    break;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Applies every setting of the model to the viewer through the handler of a change, without
        /// the FPS prompt. SimplifyGeometryTolerance is not applied on its own: the SimplifyGeometry
        /// case simplifies with it when simplification is on.
        /// </summary>
        public void ApplySettings()
        {
            ModelApplying = true;

            foreach (var setting in Enum.GetNames(typeof(ViewerSettingsEnum)))
            {
                if (setting == nameof(ViewerSettingsEnum.SimplifyGeometryTolerance)) continue;

                Model_PropertyChanged(SettingsModel, new PropertyChangedEventArgs(setting));
            }

            ModelApplying = false;
        }

        public void CancelSettings()
        {
            // While ModelCanceling is set, the FPS prompt is skipped, so restoring ShowFpsInfo
            // with D2D off applies it without asking. Each assignment goes through
            // Model_PropertyChanged and updates the viewer; SimplifyGeometry and
            // SimplifyGeometryTolerance are not restored here.
            ModelCanceling = true;

            SettingsModel.MSAALevel = ModelBackup.MSAALevel;
            SettingsModel.EnableSwapChainRendering = ModelBackup.EnableSwapChainRendering;
            SettingsModel.EnableD2DRendering = ModelBackup.EnableD2DRendering;
            SettingsModel.IsInteractive = ModelBackup.IsInteractive;
            SettingsModel.AutoUpdateOcree = ModelBackup.AutoUpdateOcree;
            SettingsModel.IsHitTestVisible = ModelBackup.IsHitTestVisible;
            SettingsModel.CullBackMode = ModelBackup.CullBackMode;
            SettingsModel.DynamicGeometryBuffer = ModelBackup.DynamicGeometryBuffer;
            SettingsModel.ShowOrientationCube = ModelBackup.ShowOrientationCube;
            SettingsModel.ShowCoordinateSystem = ModelBackup.ShowCoordinateSystem;
            SettingsModel.ShowFpsInfo = ModelBackup.ShowFpsInfo;
            SimplifyGeometryWarning = string.Empty;

            ModelCanceling = false;
            ModelCanceled?.Invoke();
        }

        public void ResetSettings()
        {
            // Follows the same pattern as cancel but with default values. The flag stays set until
            // the information box is closed, and nothing is written to the cache, so the defaults
            // persist only after SaveSettings.
            ModelReseting = true;

            SettingsModel.MSAALevel = 1;
            SettingsModel.EnableSwapChainRendering = true;
            SettingsModel.EnableD2DRendering = false;
            SettingsModel.IsInteractive = true;
            SettingsModel.AutoUpdateOcree = false;
            SettingsModel.IsHitTestVisible = null;
            SettingsModel.CullBackMode = false;
            SettingsModel.DynamicGeometryBuffer = false;
            SettingsModel.ShowOrientationCube = true;
            SettingsModel.ShowCoordinateSystem = false;
            SettingsModel.ShowFpsInfo = false;
            SimplifyGeometryWarning = string.Empty;

            MessageBox.Show(Resources.ViewerSettingsReset, Resources.Info, MessageBoxButton.OK, MessageBoxImage.Information);
            ModelReseting = false;
        }

        public void SaveSettings()
        {
            // The only place where settings reach the cache that GetSettingsModel reads on the
            // next construction.
            ViewerSettingsCacheManager.Instance.SetCache(SettingsModel);
        }

        #endregion

        #region Dispose

        public override void OnDisposed()
        {
            base.OnDisposed();

            // Detaching stops later model changes from reaching the viewer through this instance.
            SettingsModel.PropertyChanged -= Model_PropertyChanged;
        }

        private FPViewerSettingsCacheModel CopyModel(FPViewerSettingsCacheModel model)
        {
            // Copies every field into a new object so that edits to SettingsModel do not reach the
            // backup. A new setting has to be added here and in CancelSettings, ResetSettings,
            // GetSettingsModel and ViewerSettingsEnum.
            return new FPViewerSettingsCacheModel()
            {
                MSAALevel = model.MSAALevel,
                EnableSwapChainRendering = model.EnableSwapChainRendering,
                EnableD2DRendering = model.EnableD2DRendering,
                IsInteractive = model.IsInteractive,
                AutoUpdateOcree = model.AutoUpdateOcree,
                IsHitTestVisible = model.IsHitTestVisible,
                CullBackMode = model.CullBackMode,
                DynamicGeometryBuffer = model.DynamicGeometryBuffer,
                SimplifyGeometry = model.SimplifyGeometry,
                SimplifyGeometryTolerance = model.SimplifyGeometryTolerance,
                ShowOrientationCube = model.ShowOrientationCube,
                ShowCoordinateSystem = model.ShowCoordinateSystem,
                ShowFpsInfo = model.ShowFpsInfo
            };
        }

        #endregion
    }
}
