/*
 * Holds user options for XML serialization: the calculation basis, debug-level logging and camera
 * information display. Members marked XmlIgnore are computed, so they are not written. The
 * calculation basis falls back to the first listed basis while no value has been set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenmeTec.Model;

/// <summary>
/// Serializable Options Model that can hold Options between sessions
/// </summary>
public class GAOptionsModel
{
    [XmlIgnore]
    public static string Default => AREA_HEAT_LOSS;
    public const string AREA_HEAT_LOSS = "Area Heat Loss";
    public const string LINEAR_HEAT_LOSS = "Linear Heat Loss";
    private string? _calculationBasis = null;
    private bool _debugLevelLogging = false;

    private bool _showCameraInformation;

    public string CalculationBasis
    {
        get
        {
            // A null field means the basis is unset, so this returns "Area Heat Loss", which is
            // also the value of Default.
            return _calculationBasis ?? CalculationBases[0];
        }
        set
        {
            _calculationBasis = value;
        }
    }
    [XmlIgnore]
    public List<string> CalculationBases => new List<string>() { AREA_HEAT_LOSS, LINEAR_HEAT_LOSS };
    public bool DebugLevelLogging { get => _debugLevelLogging; set => _debugLevelLogging = value; }

    public bool ShowCameraInformation { get => _showCameraInformation; set => _showCameraInformation = value; }
}
