/*
 * Acts as the root of a loaded building. Project data, energy-model info, warnings, code targets,
 * the performance summary and site settings are exposed as notifying properties, next to flat
 * lists of elements, surfaces, openings, spaces and levels. Each notifying property fires only
 * when its whole object is swapped; changes inside that object are raised, if at all, by the
 * object itself.
 */
using DorneVex.Base;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPBuildingModel : BindableBase
    {
        FPProjectModel _project;
        FPEnergyModelInfo _energyModelInfo;
        List<FPElementTestModel> _elementsWarning;
        FPCodeModel _code;
        FPPerformanceManagerModel _performanceManager;
        FPBuildingManagerModel _buildingManager;

        /// <summary>
        /// A plain auto-property, so assigning it raises no change notification, unlike the
        /// sub-model properties below.
        /// </summary>
        public DataSourceEnum DataSource { get; set; }
        public FPProjectModel Project
        {
            get
            {
                return _project;
            }
            set
            {
                _project = value;
                OnPropertyChanged(() => Project);
            }
        }
        public FPEnergyModelInfo EnergyModelInfo
        {
            get
            {
                return _energyModelInfo;
            }
            set
            {
                _energyModelInfo = value;
                OnPropertyChanged(() => EnergyModelInfo);
            }
        }
        public List<FPElementTestModel> ElementWarnings
        {
            get
            {
                return _elementsWarning;
            }
            set
            {
                _elementsWarning = value;
                OnPropertyChanged(() => ElementWarnings);
            }
        }
        public FPCodeModel Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
                OnPropertyChanged(() => Code);
            }
        }
        public FPPerformanceManagerModel PerformanceManager
        {
            get
            {
                return _performanceManager;
            }
            set
            {
                _performanceManager = value;
                OnPropertyChanged(() => PerformanceManager);
            }
        }
        public FPBuildingManagerModel BuildingManager
        {
            get
            {
                return _buildingManager;
            }
            set
            {
                _buildingManager = value;
                OnPropertyChanged(() => BuildingManager);
            }
        }

        #region Elements
        /// <summary>
        /// These lists are plain auto-properties, so replacing them does not notify bindings. Their
        /// items also point at each other: surfaces to spaces and levels, spaces to surfaces and
        /// walls, and elements to spaces and surfaces. Nothing here keeps those two-way links in
        /// step, so an edit must update both sides.
        /// </summary>
        public List<FPBuildingElementModel> BuildingElements { get; set; }

        public List<FPAnalyticalSurfaceModel> AnalyticalSurfaces
        {
            get;
            set;
        }
        public List<FPAnalyticalOpeningModel> AnalyticalOpenings
        {
            get;
            set;
        }
        public List<FPAnalyticalSpaceModel> AnalyticalSpaces 
        {
            get;
            set;
        }
        public List<FPLevelModel> Levels { get; set; }
        #endregion
    }
}
