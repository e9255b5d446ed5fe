using System.Windows;

namespace DorneVex.Utils;

/// <summary>
/// Looks up a shared resource (brush, style) by key: in the application's resources, else in
/// DorneVex's theme dictionary.
/// </summary>
public class GetLocalAssemblyResources
{
    private static readonly Lazy<ResourceDictionary> Theme = new Lazy<ResourceDictionary>(() =>
    {
        try
        {
            return (ResourceDictionary)Application.LoadComponent(new Uri("/DorneVex;component/Themes/Generic.xaml", UriKind.Relative));
        }
        catch (Exception)
        {
            return new ResourceDictionary();
        }
    });

    /// <summary>
    /// The resource of the key, null when there is none.
    /// </summary>
    public object this[string key] => Application.Current?.TryFindResource(key) ?? (Theme.Value.Contains(key) ? Theme.Value[key] : null);
}
