using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorneVex.Utils.Command;
using ZenmeTec.ViewModels;

namespace ZenmeTec.Model;

/// <summary>
/// The zones of one exposed face of a glazed unit, named after its material. Selecting a zone
/// highlights its faces in the 3D viewer; ShowZoneCommand opens the zone for editing.
/// </summary>
public class GAZoneOverview
{
    private GAZone _selectedZone;

    public GAZoneOverview(string name, List<GAZone> zones)
    {
        Name = name;
        Zones = zones;
        foreach (GAZone zone in zones)
        {
            zone.ZoneChanged += () => OnZoneOverviewChanged?.Invoke();
        }
    }

    public event Action OnZoneOverviewChanged;

    /// <summary>
    /// Carries the ids (hash codes) of the faces to highlight.
    /// </summary>
    public event Action<List<string>> HighlightsStringChanged;
    public event Action<ZoneVM> ShowZone;

    public string Name { get; }
    public List<GAZone> Zones { get; }

    /// <summary>
    /// Area of the zones in m².
    /// </summary>
    public double Area => Zones.Sum(z => z.Area);
    public double Area_Imperial => Area / Constants.Conversion.SQR_FT_TO_SQR_METRES;

    public GAZone SelectedZone
    {
        get => _selectedZone;
        set
        {
            _selectedZone = value;
            HighlightsStringChanged?.Invoke(value?.LayeredMaterial.Faces.Select(f => f.GetHashCode().ToString()).ToList());
        }
    }

    public ICommand ShowZoneCommand => new DelegateCommand((zone) => ShowZone?.Invoke(new ZoneVM((GAZone)zone)));

    /// <summary>
    /// Vision glazing: the area of the zones that are not solid.
    /// </summary>
    public double GetGlazedVisionArea()
    {
        return Zones.Where(z => !z.IsSolid).Sum(z => z.Area);
    }

    public void RefreshZones()
    {
        foreach (GAZone zone in Zones)
        {
            zone.Refresh();
        }
    }
}
