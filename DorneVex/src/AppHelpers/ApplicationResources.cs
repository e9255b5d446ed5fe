using System.Windows;

namespace DorneVex.AppHelpers;

/// <summary>
/// Puts the DorneVex resource dictionary (brushes and styles that views look up by key) into the
/// application resources. Inside a host program without a WPF Application one is created for them.
/// </summary>
internal static class ApplicationResources
{
    private const string ResourcesUri = "pack://application:,,,/DorneVex;component/Themes/Generic.xaml";

    internal static void Load()
    {
        var application = Application.Current ?? new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        var source = new Uri(ResourcesUri);
        if (application.Resources.MergedDictionaries.Any(d => d.Source == source)) return;

        application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
    }
}
