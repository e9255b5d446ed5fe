using System;
using System.IO;
using System.Xml.Serialization;
using ZenmeTec.Model;
using ZenmeTec.Persistance;

namespace ZenmeTec.Utils.AppSettings;

/// <summary>
/// Options kept between sessions: one XML file per options class in the add-in's cache folder,
/// read on first use of Instance and written by Save.
/// </summary>
public abstract class FPOptionsBase<T> where T : FPOptionsBase<T>, new()
{
    private static T _instance;

    public static T Instance => _instance ??= Load();

    private static string FilePath => PersistenceSettings.RENVOLIN_GLAZING_CACHE_FOLDER + @"\" + typeof(T).Name + ".xml";

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        using (var writer = new StreamWriter(FilePath))
        {
            new XmlSerializer(typeof(T)).Serialize(writer, this);
        }
    }

    /// <summary>
    /// A missing or unreadable file gives the default options.
    /// </summary>
    private static T Load()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                using (var reader = new StreamReader(FilePath))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
        }
        catch (InvalidOperationException)
        {
        }
        return new T();
    }
}

public class GAOptions : FPOptionsBase<GAOptions>
{
    public GAOptionsModel Options { get; set; } = new GAOptionsModel();
}
