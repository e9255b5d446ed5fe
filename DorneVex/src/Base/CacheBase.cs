using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorneVex.Base;

/// <summary>
/// A cache kept as JSON in the file <see cref="CacheFileName"/> and in memory: every read of the
/// same file returns the same model instance. Parts that the model has no property for are kept
/// in the same file under a name made from their type.
/// </summary>
public abstract class CacheBase<TManager, TModel>
    where TManager : CacheBase<TManager, TModel>, new()
    where TModel : class, new()
{
    private static readonly Lazy<TManager> _instance = new Lazy<TManager>(() => new TManager());

    private readonly object _lock = new object();
    private readonly JsonSerializer _serializer = JsonSerializer.CreateDefault();
    private string _loadedFileName;
    private TModel _model;
    private Dictionary<string, object> _parts = new Dictionary<string, object>();

    public static TManager Instance => _instance.Value;

    public abstract string CacheFileName { get; }

    /// <summary>
    /// The cached model, or null when its file does not exist or cannot be read.
    /// </summary>
    public TModel GetCache()
    {
        lock (_lock)
        {
            Load();
            return _model;
        }
    }

    public bool SetCache(TModel model)
    {
        lock (_lock)
        {
            Load();
            _model = model;
            return Save();
        }
    }

    public bool IsDataCached() => File.Exists(CacheFileName) && GetCache() != null;

    /// <summary>
    /// The part of the cached model of type <typeparamref name="T"/>; default when nothing is cached.
    /// </summary>
    public T GetCachedModel<T>()
    {
        lock (_lock)
        {
            Load();
            if (_model == null)
                return default;
            if (_model is T whole)
                return whole;

            var property = PartProperty<T>();
            if (property != null)
                return (T)property.GetValue(_model);

            var key = PartKey(typeof(T));
            if (!_parts.TryGetValue(key, out var part))
                return default;
            if (part is JToken token)
                _parts[key] = part = token.ToObject<T>(_serializer);
            return (T)part;
        }
    }

    /// <summary>
    /// Replaces the part of type <typeparamref name="T"/> in the cached model (a new model when
    /// nothing is cached) and writes the file.
    /// </summary>
    public bool SetCacheModel<T>(T part)
    {
        lock (_lock)
        {
            Load();
            _model ??= new TModel();

            var property = PartProperty<T>();
            if (property != null)
                property.SetValue(_model, part);
            else
                _parts[PartKey(typeof(T))] = part;
            return Save();
        }
    }

    public void ClearCache() => DeleteCache();

    public void DeleteCache()
    {
        lock (_lock)
        {
            _loadedFileName = CacheFileName;
            _model = null;
            _parts = new Dictionary<string, object>();
            if (File.Exists(_loadedFileName))
                File.Delete(_loadedFileName);
        }
    }

    private void Load()
    {
        var fileName = CacheFileName;
        var exists = File.Exists(fileName);
        // The memory copy lives as long as its file: a cleared cache folder clears it too.
        if (fileName == _loadedFileName && exists == (_model != null || _parts.Count > 0))
            return;

        _loadedFileName = fileName;
        _model = null;
        _parts = new Dictionary<string, object>();
        if (!exists)
            return;

        try
        {
            var document = JObject.Parse(File.ReadAllText(fileName));
            foreach (var property in document.Properties().Where(i => i.Name.StartsWith(PartPrefix)).ToList())
            {
                _parts[property.Name] = property.Value;
                property.Remove();
            }
            _model = document.ToObject<TModel>(_serializer);
        }
        catch (Exception)
        {
            _model = null;
            _parts.Clear();
        }
    }

    private bool Save()
    {
        try
        {
            var document = _model == null ? new JObject() : JObject.FromObject(_model, _serializer);
            foreach (var part in _parts)
                document[part.Key] = part.Value == null ? JValue.CreateNull() : JToken.FromObject(part.Value, _serializer);

            var folder = Path.GetDirectoryName(_loadedFileName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(_loadedFileName, document.ToString(Formatting.None));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private const string PartPrefix = "part:";

    private static PropertyInfo PartProperty<T>() =>
        typeof(TModel).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(i => i.PropertyType == typeof(T) && i.CanRead && i.CanWrite && i.GetIndexParameters().Length == 0);

    private static string PartKey(Type type) => PartPrefix + TypeName(type);

    private static string TypeName(Type type) =>
        type.IsGenericType
            ? $"{type.Name.Substring(0, type.Name.IndexOf('`'))}<{string.Join(",", type.GetGenericArguments().Select(TypeName))}>"
            : type.Name;
}
