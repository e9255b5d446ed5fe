/*
 * Holds one facade's shading result for a given iteration and date, with its rendered bitmap and
 * its surfaces. Percentage, checked state and surfaces raise PropertyChanged so a bound view stays
 * current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace ElroRia.Utils.Objects;

public class ShadingFacadeObject : INotifyPropertyChanged
{
    #region Fields

    public double _percentageShading;
    public bool _isChecked;
    public List<ShadingSurfaceObject> _surfaces;

    #endregion

    #region Public Properties

    public int FacadeNumber { get; set; }
    public DateTime Date { get; set; }
    public Bitmap Bitmap { get; set; }
    public int Iteration { get; set; }

    public double PercentageShading
    {
        get => _percentageShading;
        set
        {
            _percentageShading = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PercentageShading)));
        }
    }

    /// <summary>
    /// Every set raises the event and then calls CheckChanged with this object, even when the value
    /// is unchanged. This lets an owner react to the toggle after the view has been notified.
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            CheckChanged?.Invoke(this);
        }
    }

    public List<ShadingSurfaceObject> Surfaces
    {
        get => _surfaces;
        set
        {
            _surfaces = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Surfaces)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion

    #region Actions

    /// <summary>
    /// Set by the owner. A null value is skipped when IsChecked changes.
    /// </summary>
    public Action<ShadingFacadeObject> CheckChanged { get; set; }

    #endregion
}
