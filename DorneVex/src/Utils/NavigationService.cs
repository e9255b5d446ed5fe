using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows;
using DorneVex.Base;
using NLog;

[assembly: InternalsVisibleTo("Tests")]

namespace DorneVex.Utils;

/// <summary>
/// Opens the window of a view model and lets each add-in replace the project's classes with its own.
/// A class is asked for by its base type; the most derived class of the same name found in the
/// add-in's assembly (LocalAssembly), the command base (GlobalAssembly) or the shared library
/// (OverallAssembly) is created instead. The window is the class named like the view model with
/// "VM" replaced by "View", preferably in the matching ".View" namespace.
/// </summary>
public class NavigationService
{
    private static readonly Lazy<NavigationService> _instance = new(() => new NavigationService());
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly Dictionary<Assembly, Type[]> _typesByAssembly = new();

    // Held as object so that the class loads where WPF is missing; it is always a Window.
    private object _currentWindow;

    public static NavigationService Instance => _instance.Value;

    /// <summary>Options for the next Navigate call; replaced by fresh ones when it starts.</summary>
    public NavigationOptions Options { get; private set; } = new();

    /// <summary>Raised when a navigated window was shown (null) or its dialog closed (its result).</summary>
    public event Action<bool?> Navigated;

    /// <summary>Release tag appended to the version, e.g. " RC".</summary>
    public string VersionType { get; set; }

    public string AssemblyVersion =>
        $"{(LocalAssembly ?? typeof(NavigationService).Assembly).GetName().Version}{VersionType}";

    public Assembly LocalAssembly { get; set; }

    public Assembly GlobalAssembly { get; set; }

    public Assembly OverallAssembly { get; set; }

    /// <summary>The window opened last.</summary>
    public Window CurrentWindow => (Window)_currentWindow;

    /// <summary>
    /// Creates the view model (the most derived class of T's name) with the given constructor
    /// arguments, opens its window with the view model as DataContext and returns the view model.
    /// Returns null when no window exists for it. Must run on the UI thread.
    /// </summary>
    public T Navigate<T>(params object[] args) where T : ViewModelBase
    {
        var options = Options;
        Options = new NavigationOptions();

        var viewModel = (T)CreateInstance(ResolveType(typeof(T)), args ?? Array.Empty<object>());
        var viewType = FindViewType(viewModel.GetType());
        if (viewType == null)
        {
            _logger.Error($"No view found for {viewModel.GetType().FullName}.");
            return null;
        }

        if (options.ShowValidationFunc != null && !options.ShowValidationFunc(viewModel))
            return viewModel;

        var result = ShowView(CreateInstance(viewType, Array.Empty<object>()), viewModel, options.NavigateAsDialog);
        Navigated?.Invoke(result);
        return viewModel;
    }

    /// <summary>
    /// Creates the most derived class of T's name from the navigation assemblies (T itself when
    /// none derives from it) with its parameterless constructor.
    /// </summary>
    public T CreateLocalObjectInstance<T>()
    {
        return (T)CreateInstance(ResolveType(typeof(T)), Array.Empty<object>());
    }

    /// <summary>
    /// The non-abstract class with the requested class's name that is assignable to it and from
    /// which no other such class derives; the first assembly in the search order wins a tie.
    /// </summary>
    internal Type ResolveType(Type requested)
    {
        var candidates = SearchedTypes(requested.Assembly)
            .Where(t => t.Name == requested.Name && !t.IsAbstract && requested.IsAssignableFrom(t))
            .ToList();

        return candidates.FirstOrDefault(t => !candidates.Any(other => other != t && t.IsAssignableFrom(other)))
               ?? requested;
    }

    /// <summary>
    /// The class named like the view model with "VM" replaced by "View", in the matching ".View"
    /// namespace when there is one there, else the first found in the search order; null if none.
    /// </summary>
    internal Type FindViewType(Type viewModelType)
    {
        var name = viewModelType.Name;
        var viewName = (name.EndsWith("VM") ? name.Substring(0, name.Length - 2) : name) + "View";
        var viewNamespace = viewModelType.Namespace?.Replace(".ViewModel", ".View");

        var candidates = SearchedTypes(viewModelType.Assembly)
            .Where(t => t.Name == viewName && !t.IsAbstract)
            .ToList();

        return candidates.FirstOrDefault(t => t.Namespace == viewNamespace) ?? candidates.FirstOrDefault();
    }

    /// <summary>Types of LocalAssembly, GlobalAssembly, OverallAssembly and then the given one.</summary>
    private IEnumerable<Type> SearchedTypes(Assembly own)
    {
        return new[] { LocalAssembly, GlobalAssembly, OverallAssembly, own }
            .Where(a => a != null)
            .Distinct()
            .SelectMany(GetTypes);
    }

    private Type[] GetTypes(Assembly assembly)
    {
        lock (_typesByAssembly)
        {
            if (_typesByAssembly.TryGetValue(assembly, out var types)) return types;

            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types whose dependencies cannot be loaded are left out.
                types = e.Types.Where(t => t != null).ToArray();
            }

            _typesByAssembly[assembly] = types;
            return types;
        }
    }

    private static object CreateInstance(Type type, object[] args)
    {
        try
        {
            return Activator.CreateInstance(type, args);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    private bool? ShowView(object view, object viewModel, bool asDialog)
    {
        var window = (Window)view;
        window.DataContext = viewModel;
        _currentWindow = window;

        if (asDialog) return window.ShowDialog();

        window.Show();
        return null;
    }
}
