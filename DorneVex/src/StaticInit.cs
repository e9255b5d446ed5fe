namespace DorneVex;

/// <summary>
/// State shared by the whole process: the main window, the open document and the defaults of the
/// application settings.
/// </summary>
public static class StaticInit
{
    // Held untyped so that the rest of this class loads where no WPF assembly is present.
    private static object _mainView;

    public static System.Windows.Window MainView
    {
        get => (System.Windows.Window)_mainView;
        set => _mainView = value;
    }

    public static string DocumentTitle { get; set; }

    public static int EnergyModelID { get; set; } = -1;

    public static int RevitApiVersion { get; set; }

    public static string CurrentVendor { get; set; }

    public static double ScaleModel3D { get; set; } = 1.0;

    public static float BoundingBoxesTolerance { get; set; } = 2;

    public static int MinimumRenderCount { get; set; } = 4;

    public static int OrientationTolerance { get; set; } = 15;

    public static int SelectedMassID { get; set; } = -1;
}
