using System.IO;
using System.Reflection;
using SyriVo;
using Xunit;

namespace Tests.SyriVo;

public class AppRBTests
{
    // AppRB's buttons name their assembly by file in its own install folder (here its build output, not the
    // test runner's shadow copy) and their start class by a field; OnStartup itself needs WPF for the images.
    [Theory]
    [InlineData("ElsaFen.dll", "_xStartClass")]
    [InlineData("ZenmeTec.dll", "_gaStartClass")]
    [InlineData("ObnoNix.dll", "_pltStartClass")]
    public void EachButtonStartClassIsACommandOfTheAssemblyItNames(string assemblyFile, string startClassField)
    {
        var app = new AppRB();
        var startClass = (string)typeof(AppRB).GetField(startClassField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app);
        var folder = Path.GetDirectoryName(new Uri(typeof(AppRB).Assembly.CodeBase).LocalPath);

        var type = Assembly.LoadFrom(Path.Combine(folder, assemblyFile)).GetType(startClass);

        Assert.NotNull(type);
        Assert.True(typeof(Autodesk.Revit.UI.IExternalCommand).IsAssignableFrom(type));
    }
}
