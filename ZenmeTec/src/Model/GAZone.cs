using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using NLog;
using ZenmeTec.Persistance;
using ZenmeTec.Revit;
using ZenmeTec.Utils;

namespace ZenmeTec.Model;

/// <summary>
/// One performance zone of an exposed face: the part of a material layer seen from the reference
/// side. The centre of panel (COP) lies more than 63.5 mm inside the zone's edges; the band along
/// the edges is the edge of panel (EOP), shared by the four boundaries: top and bottom run along
/// the polygon's X extent, left and right along its Y extent between them. Boundary overrides are
/// saved per document under the zone's Id, which is its name.
/// </summary>
public class GAZone : INotifyPropertyChanged
{
    private const double MILLIMETRES_PER_METRE = 1000;
    private const double OFFSET_METRES = Constants.Analysis.CENTRE_OF_PANEL_OFFSET / MILLIMETRES_PER_METRE;

    private readonly double _width;
    private readonly double _height;
    private GAZoneBoundary _top;
    private GAZoneBoundary _bottom;
    private GAZoneBoundary _left;
    private GAZoneBoundary _right;

    public GAZone(string name, int number, List<List<IntPoint>> polygon, LayeredMaterial layeredMaterial)
    {
        Id = name;
        Name = name;
        ZoneNumber = number;
        Polygon = polygon ?? new List<List<IntPoint>>();
        LayeredMaterial = layeredMaterial;
        Area = ClipperUtils.GetAreaOfPolygons(Polygon);
        AreaCOP = ClipperUtils.GetAreaOfPolygons(ClipperUtils.GetPolygonOffset(Polygon, Constants.Analysis.CENTRE_OF_PANEL_OFFSET));

        var points = Polygon.SelectMany(p => p).ToList();
        if (points.Count > 0)
        {
            _width = (points.Max(p => p.X) - points.Min(p => p.X)) / MILLIMETRES_PER_METRE;
            _height = (points.Max(p => p.Y) - points.Min(p => p.Y)) / MILLIMETRES_PER_METRE;
        }

        Boundary_Top = new GAZoneBoundary();
        Boundary_Bottom = new GAZoneBoundary();
        Boundary_Left = new GAZoneBoundary();
        Boundary_Right = new GAZoneBoundary();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised after a boundary value changed and the zone was saved.
    /// </summary>
    public event Action ZoneChanged;

    public string Id { get; }
    public string Name { get; }
    public int ZoneNumber { get; private set; }
    public List<List<IntPoint>> Polygon { get; }
    public LayeredMaterial LayeredMaterial { get; }

    /// <summary>
    /// Names of the other zones of the same face.
    /// </summary>
    public List<string> Neighbours { get; private set; } = new List<string>();

    /// <summary>
    /// What a boundary can be set to: a frame, no edge, or a neighbouring zone.
    /// </summary>
    public List<string> BoundaryTypes => new List<string> { Constants.Strings.FRAME, Constants.Strings.NONE }.Concat(Neighbours).ToList();

    public bool IsSolid => LayeredMaterial.Material.IsSolid;

    /// <summary>
    /// Areas in m².
    /// </summary>
    public double Area { get; }
    public double AreaCOP { get; }
    public double AreaEOP => Area - AreaCOP;
    public double EOPArea_Top => GetEOPArea(_width);
    public double EOPArea_Bottom => GetEOPArea(_width);
    public double EOPArea_Left => GetEOPArea(SideLength);
    public double EOPArea_Right => GetEOPArea(SideLength);

    public double Area_Imperial => ToSquareFeet(Area);
    public double AreaCOP_Imperial => ToSquareFeet(AreaCOP);
    public double AreaEOP_Imperial => ToSquareFeet(AreaEOP);
    public double EOPArea_Top_Imperial => ToSquareFeet(EOPArea_Top);
    public double EOPArea_Bottom_Imperial => ToSquareFeet(EOPArea_Bottom);
    public double EOPArea_Left_Imperial => ToSquareFeet(EOPArea_Left);
    public double EOPArea_Right_Imperial => ToSquareFeet(EOPArea_Right);

    /// <summary>
    /// Centre-of-panel U-value in W/m² K: the layer material's U-value, else 1/R, else 0.
    /// </summary>
    public double U_ValueCOP
    {
        get
        {
            var material = LayeredMaterial.Material;
            if (material.U_Value_Metric != 0) return material.U_Value_Metric;
            return material.R_Value_Metric != 0 ? 1 / material.R_Value_Metric : 0;
        }
    }

    public double U_ValueCOP_Imperial => U_ValueCOP / Constants.Analysis.IMPERIAL_CONV_CONST;

    public GAZoneBoundary Boundary_Top { get => _top; private set => SetBoundary(ref _top, value); }
    public GAZoneBoundary Boundary_Bottom { get => _bottom; private set => SetBoundary(ref _bottom, value); }
    public GAZoneBoundary Boundary_Left { get => _left; private set => SetBoundary(ref _left, value); }
    public GAZoneBoundary Boundary_Right { get => _right; private set => SetBoundary(ref _right, value); }

    private double SideLength => Math.Max(_height - 2 * OFFSET_METRES, 0);

    private IEnumerable<(GAZoneBoundary Boundary, double EOPArea, double Length)> Sides => new[]
    {
        (Boundary_Top, EOPArea_Top, _width),
        (Boundary_Bottom, EOPArea_Bottom, _width),
        (Boundary_Left, EOPArea_Left, _height),
        (Boundary_Right, EOPArea_Right, _height)
    };

    /// <summary>
    /// A zone that is not one polygon (a frame-like ring, several pieces) or that has no centre of
    /// panel left inside its edges does not read as a single panel.
    /// </summary>
    public bool IsValid()
    {
        return Polygon.Count == 1 && AreaCOP > 0;
    }

    public void SetNeighbours(List<string> neighbours)
    {
        Neighbours = neighbours;
        OnPropertyChanged(nameof(BoundaryTypes));
    }

    /// <summary>
    /// Takes over the saved overrides of this zone.
    /// </summary>
    internal void UpdateZone(TempZone zone)
    {
        ZoneNumber = zone.ZoneNumber;
        Boundary_Top = zone.Boundary_Top ?? Boundary_Top;
        Boundary_Bottom = zone.Boundary_Bottom ?? Boundary_Bottom;
        Boundary_Left = zone.Boundary_Left ?? Boundary_Left;
        Boundary_Right = zone.Boundary_Right ?? Boundary_Right;
    }

    /// <summary>
    /// Heat loss of the edge band in W/K: each side's EOP area times its edge U-value; a side
    /// without an edge counts at the centre-of-panel U-value.
    /// </summary>
    public double GetEOPTotals(Logger log)
    {
        double total = Sides.Sum(s => s.EOPArea * (s.Boundary.IsEdge ? s.Boundary.EdgeOfBoundary_UV_Internal : U_ValueCOP));
        log?.Debug($"\t\tzone {Name} EOP area: {AreaEOP} m2, EOP total: {total}");
        return total;
    }

    /// <summary>
    /// Linear heat loss of the edges in W/K: each side's length in metres times its psi value.
    /// </summary>
    public double GetPsiResults(Logger log)
    {
        double total = Sides.Where(s => s.Boundary.IsEdge).Sum(s => s.Length * s.Boundary.PsiValue);
        log?.Debug($"\t\tzone {Name} width: {_width} m, height: {_height} m, psi total: {total}");
        return total;
    }

    /// <summary>
    /// Shows the centre (0) or one side (1 to 4) of the zone in the Revit view.
    /// </summary>
    public void HighlightZoneEdge(int index)
    {
        LayeredMaterial.ShowEdgeAVF((Constants.PanelEdges)index);
    }

    public void ClearZoneEdgeHighlighting()
    {
        RevitUtils.ClearAVF(LayeredMaterial.RevitDocument, LayeredMaterial.RevitUIApp);
    }

    /// <summary>
    /// The solids drawn by HighlightZoneEdge for that index, for the 3D viewer.
    /// </summary>
    public List<Solid> GetEdgeSolids(int index)
    {
        return LayeredMaterial.FaceEdgeSolids.Values
            .Where(g => g.Solids.ContainsKey(index))
            .Select(g => g.Solids[index])
            .ToList();
    }

    /// <summary>
    /// Lets bindings read every value again (units or calculation basis changed).
    /// </summary>
    internal void Refresh()
    {
        OnPropertyChanged(string.Empty);
    }

    private double GetEOPArea(double sideWeight)
    {
        double totalWeight = 2 * _width + 2 * SideLength;
        return totalWeight > 0 ? AreaEOP * sideWeight / totalWeight : 0;
    }

    private static double ToSquareFeet(double squareMetres)
    {
        return squareMetres / Constants.Conversion.SQR_FT_TO_SQR_METRES;
    }

    private void SetBoundary(ref GAZoneBoundary field, GAZoneBoundary value)
    {
        if (field != null) field.PropertyChanged -= OnBoundaryChanged;
        field = value;
        field.PropertyChanged += OnBoundaryChanged;
    }

    private void OnBoundaryChanged(object sender, PropertyChangedEventArgs e)
    {
        PersistenceUtils.SaveZone(this);
        OnPropertyChanged(string.Empty);
        ZoneChanged?.Invoke();
    }

    private void OnPropertyChanged(string propName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }
}
