/*
 * Describes one analytical surface: its mesh data, facing, altitude, level, type and the space it
 * bounds, plus a FriendlyName that notifies bindings on every assignment.
 */
using DorneVex.Model;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Interfaces;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Converters;
using System.Windows.Media.Media3D;

namespace ElroRia.Model
{
    public class FPAnalyticalSurfaceModel : FPMeshElementModel
    {
        string _friendlyName;

        public List<int> ComponentSurfacesIds { get; set; }
        public double Altitude { get; set; }
        /// <summary>
        /// The facing direction, stored as a Point3D rather than a Vector3D.
        /// </summary>
        public Point3D Normal { get; set; }
        public FPLevelModel Level { get; set; }
        public AnalyticalSurfaceTypeEnum Type { get; set; }
        /// <summary>
        /// Points back to the owning space; that space's AnalyticalSurfaces list is a separate
        /// list, and nothing here keeps the two in step.
        /// </summary>
        public FPAnalyticalSpaceModel Space { get; set; }
        public string FriendlyName
        {
            get
            {
                return _friendlyName;
            }
            set
            {
                _friendlyName = value;
                OnPropertyChanged(() => FriendlyName);
            }
        }
    }
}
