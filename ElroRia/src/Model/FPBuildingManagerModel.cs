/*
 * Holds the site and schedule settings used for solar and shading work: terrain, location, the
 * in-use date range and a weekday flag, the sun points and solar loads, and whether shading is
 * calculated. Each setter stores the value and then calls OnPropertyChanged with that property, so
 * bound views refresh. There is no equality check, so assigning an unchanged value still notifies.
 */
using DorneVex.Base;
using ElroRia.Model;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPBuildingManagerModel : BindableBase
    {
        TerrainTypeObject _terrainType;
        SiteLocationObject _siteLocation;

        /// <summary>
        /// Both dates stay at DateTime.MinValue until they are set, and nothing here checks that
        /// the start comes before the end.
        /// </summary>
        DateTime _buildingInUseFromDate;
        DateTime _buildingInUseToDate;
        bool _isFiveDays;

        /// <summary>
        /// Assigning a new list notifies bindings; adding to or removing from an existing list
        /// never goes through the setter and raises nothing.
        /// </summary>
        List<SunPointObject> _solarDates;
        List<SolarLoadModel> _solarLoads;
        bool _calculateShading;

        public TerrainTypeObject TerrainType
        {
            get
            {
                return _terrainType;
            }
            set
            {
                _terrainType = value;
                OnPropertyChanged(() => TerrainType);
            }
        }
        public SiteLocationObject SiteLocation
        {
            get
            {
                return _siteLocation;
            }
            set
            {
                _siteLocation = value;
                OnPropertyChanged(() => SiteLocation);
            }
        }
        public DateTime BuildingInUseFromDate
        {
            get
            {
                return _buildingInUseFromDate;
            }
            set
            {
                _buildingInUseFromDate = value;
                OnPropertyChanged(() => BuildingInUseFromDate);
            }
        }
        public DateTime BuildingInUseToDate
        {
            get
            {
                return _buildingInUseToDate;
            }
            set
            {
                _buildingInUseToDate = value;
                OnPropertyChanged(() => BuildingInUseToDate);

            }
        }
        /// <summary>
        /// The flag is only stored and notified; nothing in this class applies it to the date
        /// range.
        /// </summary>
        public bool IsFiveDays
        {
            get
            {
                return _isFiveDays;
            }
            set
            {
                _isFiveDays = value;
                OnPropertyChanged(() => IsFiveDays);
            }
        }
        public List<SunPointObject> SolarDates
        {
            get { return _solarDates; }
            set
            {
                _solarDates = value;
                OnPropertyChanged(() => SolarDates);
            }
        }
        public List<SolarLoadModel> SolarLoads
        {
            get { return _solarLoads; }
            set
            {
                _solarLoads = value;
                OnPropertyChanged(() => SolarLoads);
            }
        }
        public bool CalculateShading
        {
            get { return _calculateShading; }
            set
            {
                _calculateShading = value;
                OnPropertyChanged(() => CalculateShading);
            }
        }

    }
}
