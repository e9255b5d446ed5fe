/*
 * The 3D viewer settings kept in ViewerSettings.bin. Every setter notifies under the property's own
 * name, which AdvancedViewerSettingsVM parses as a ViewerSettingsEnum member.
 */
using DorneVex.Base;

namespace ElroRia.Model
{
    /// <summary>
    /// Each setter stores the value first and then raises the notification, even when the new value
    /// equals the old one, so listeners always read the value just set and get one event per
    /// assignment.
    /// </summary>
    public class FPViewerSettingsCacheModel : BindableBase
    {
        /// <summary>
        /// All fields keep their C# defaults until assigned: 0 for the level and the tolerance,
        /// false for the flags and null for the hit-test setting.
        /// </summary>
        int _msaaLevel;
        bool _enableSwapChainRendering, _enableD2DRendering, _isInteractive, _autoUpdateOcree;
        /// <summary>
        /// Nullable, so this setting has three states, and a fresh instance holds null rather than
        /// false.
        /// </summary>
        bool? _isHitTestVisible;
        bool _cullBackMode, _dynamicGeometryBuffer, _simplifyGeometry;
        double _simplifyGeometryTolerance;
        bool _showOrientationCube, _showCoordinateSystem, _showFpsInfo;

        /// <summary>
        /// The notified name comes from the property itself, so renaming a property here also needs
        /// the matching ViewerSettingsEnum member renamed for the name parsing to keep working.
        /// </summary>
        public int MSAALevel { get => _msaaLevel; set { _msaaLevel = value; OnPropertyChanged(() => MSAALevel); } }
        public bool EnableSwapChainRendering { get => _enableSwapChainRendering; set { _enableSwapChainRendering = value; OnPropertyChanged(() => EnableSwapChainRendering); } }
        public bool EnableD2DRendering { get => _enableD2DRendering; set { _enableD2DRendering = value; OnPropertyChanged(() => EnableD2DRendering); } }
        public bool IsInteractive { get => _isInteractive; set { _isInteractive = value; OnPropertyChanged(() => IsInteractive); } }
        public bool AutoUpdateOcree { get => _autoUpdateOcree; set { _autoUpdateOcree = value; OnPropertyChanged(() => AutoUpdateOcree); } }
        public bool? IsHitTestVisible { get => _isHitTestVisible; set { _isHitTestVisible = value; OnPropertyChanged(() => IsHitTestVisible); } }
        public bool CullBackMode { get => _cullBackMode; set { _cullBackMode = value; OnPropertyChanged(() => CullBackMode); } }
        public bool DynamicGeometryBuffer { get => _dynamicGeometryBuffer; set { _dynamicGeometryBuffer = value; OnPropertyChanged(() => DynamicGeometryBuffer); } }
        public bool SimplifyGeometry { get => _simplifyGeometry; set { _simplifyGeometry = value; OnPropertyChanged(() => SimplifyGeometry); } }
        /// <summary>
        /// No range is enforced here: any double, including a negative value, is stored and
        /// announced.
        /// </summary>
        public double SimplifyGeometryTolerance { get => _simplifyGeometryTolerance; set { _simplifyGeometryTolerance = value; OnPropertyChanged(() => SimplifyGeometryTolerance); } }
        public bool ShowOrientationCube { get => _showOrientationCube; set { _showOrientationCube = value; OnPropertyChanged(() => ShowOrientationCube); } }
        public bool ShowCoordinateSystem { get => _showCoordinateSystem; set { _showCoordinateSystem = value; OnPropertyChanged(() => ShowCoordinateSystem); } }
        public bool ShowFpsInfo { get => _showFpsInfo; set { _showFpsInfo = value; OnPropertyChanged(() => ShowFpsInfo); } }
    }
}
