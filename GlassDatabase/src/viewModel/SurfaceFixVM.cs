namespace GlassDatabase.viewModel
{
    /// <summary>
    /// The glass catalogue of the surface fix panel; it loads when the panel is first shown.
    /// </summary>
    public class SurfaceFixVM : LincVM
    {
        public object Project { get; }

        public SurfaceFixVM(object project)
        {
            Project = project;
        }

        public void InitValues()
        {
            Load();
            GetData();
        }
    }
}
