using System;
using System.ComponentModel;
using LiteDB;
using ZenmeTec.Utils;

namespace ZenmeTec.Model;

/// <summary>
/// One of the four edges of a zone: what bounds it (a frame, no edge, or a neighbouring zone) and
/// the edge values the user may override. Saved with the zone's overrides (TempZone).
/// </summary>
public class GAZoneBoundary : INotifyPropertyChanged
{
    private double _uValue = Constants.Analysis.EOP_DEFAULT_VALUE;
    private double _psiValue = Constants.Analysis.PSI_VALUE;
    private string _boundaryType = Constants.Strings.FRAME;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Edge-of-panel U-value in W/m² K.
    /// </summary>
    public double EdgeOfBoundary_UV_Internal
    {
        get => _uValue;
        set { _uValue = value; OnPropertyChanged(nameof(EdgeOfBoundary_UV_Internal)); }
    }

    [BsonIgnore]
    public double EdgeOfBoundary_UV_Internal_Imperial => _uValue / Constants.Analysis.IMPERIAL_CONV_CONST;

    /// <summary>
    /// The edge U-value in the units shown to the user.
    /// </summary>
    [BsonIgnore]
    public double EdgeOfBoundary_UV
    {
        get => _uValue.SetOrGetU_Value(getString: false);
        set => EdgeOfBoundary_UV_Internal = value.SetOrGetU_Value(getString: true);
    }

    /// <summary>
    /// Linear heat loss along the edge in W/m K, kept between PSI_VALUE_MIN and PSI_VALUE_MAX.
    /// </summary>
    public double PsiValue
    {
        get => _psiValue;
        set { _psiValue = Math.Min(Math.Max(value, Constants.Analysis.PSI_VALUE_MIN), Constants.Analysis.PSI_VALUE_MAX); OnPropertyChanged(nameof(PsiValue)); }
    }

    /// <summary>
    /// Constants.Strings.FRAME, Constants.Strings.NONE (the zone goes on without an edge here) or
    /// the name of the neighbouring zone.
    /// </summary>
    public string BoundaryType
    {
        get => _boundaryType;
        set { _boundaryType = value; OnPropertyChanged(nameof(BoundaryType)); }
    }

    [BsonIgnore]
    public bool IsEdge => _boundaryType != Constants.Strings.NONE;

    private void OnPropertyChanged(string propName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }
}
