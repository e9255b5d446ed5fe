/*
 * View model for the home screen that owns the charts and glass-database view models and switches
 * the shared 3D building viewer to analytical surfaces whenever the screen is activated. Both
 * children are created once in the constructor, and UpdateCharts forwards refreshes to the charts.
 */
using DorneVex.Control;
using DorneVex.Extensions;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Enums;

namespace ElroRia.ViewModel
{
    public class HomeVM : ActivatorBaseVM
    {
        private GlassDatabaseVM _glassDatabase;
        public GlassDatabaseVM GlassDatabase
        {
            get
            {
                return _glassDatabase;
            }
            set
            {
                _glassDatabase = value;
                OnPropertyChanged(() => GlassDatabase);
            }
        }

        private ChartsVM _charts;
        public ChartsVM Charts
        {
            get
            {
                return _charts;
            }
            set
            {
                _charts = value;
                OnPropertyChanged(() => Charts);
            }
        }
        public HomeVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
        {
            if (Charts == null)
            {
                Charts = new ChartsVM();
            }

            InitGlassDatabase();
        }

        /// <summary>
        /// Virtual and called from the constructor, so an override runs before a derived class's
        /// constructor body; the null check keeps any instance already assigned.
        /// </summary>
        protected virtual void InitGlassDatabase()
        {
            if (this.GlassDatabase == null)
            {
                this.GlassDatabase = new GlassDatabaseVM();
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // ViewType is assigned only when it differs, so activating the screen with the right
            // view already showing leaves the viewer untouched.
            if (BuildingViewer.ViewType != ViewTypeEnum.ViewAnalyticalSurfaces)
            {
                BuildingViewer.ViewType = ViewTypeEnum.ViewAnalyticalSurfaces;
            }
        }

        public void UpdateCharts()
        {
            // Does nothing when Charts is null.
            Charts?.UpdateCharts();
        }
    }
}
