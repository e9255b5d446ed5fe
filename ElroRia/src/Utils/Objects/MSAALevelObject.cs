/*
 * Pairs a display name with a HelixToolkit MSAALevel for choosing the antialiasing quality.
 */
namespace ElroRia.Utils.Objects
{
    public class MSAALevelObject
    {
        public string QualityLevelName { get; set; }

        public HelixToolkit.Wpf.SharpDX.MSAALevel Level { get; set; }
    }
}
