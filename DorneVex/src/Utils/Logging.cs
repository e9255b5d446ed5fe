using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DorneVex.Utils;

/// <summary>
/// NLog set-up of an add-in: one log file a day in the add-in's cache folder.
/// </summary>
public static class Logging
{
    /// <summary>
    /// Replaces the logging configuration: every logger at <paramref name="minLevel"/> and above
    /// writes to "&lt;local application data&gt;\&lt;folderName&gt;\&lt;fileName&gt;_&lt;date&gt;.log",
    /// which is the add-in's cache folder when <paramref name="folderName"/> is its cache folder
    /// name. The name and version of each given assembly is logged first.
    /// </summary>
    public static void Configure(string folderName, string fileName, LogLevel minLevel, List<Assembly> assemblies)
    {
        var folder = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\{folderName}";

        var file = new FileTarget("file")
        {
            FileName = $"{folder}\\{fileName}_${{shortdate}}.log",
            Layout = "${longdate}|${level:uppercase=true}|${logger}|${message}${onexception:|${exception:format=tostring}}",
            CreateDirs = true,
            KeepFileOpen = false
        };

        var config = new LoggingConfiguration();
        config.AddRule(minLevel, LogLevel.Fatal, file);
        LogManager.Configuration = config;

        var logger = LogManager.GetLogger(typeof(Logging).FullName);
        foreach (var assembly in assemblies ?? new List<Assembly>())
        {
            var name = assembly.GetName();
            logger.Info($"{name.Name} {name.Version}");
        }
    }
}
