/*
 * Wraps one curtain wall with its name, area in square metres, wall kind, function, centre point
 * and a facing normal, and derives a compass Orientation from that normal. At construction the
 * model normal is checked against the persisted store, and a stored record makes the wall start
 * flipped, so user flips survive reloads. FlipOrientation negates the current normal and then
 * either creates or deletes that record, so a record exists only while the wall faces opposite its
 * model normal. ShowOrientationAVF marks the facing side in the active view with a sphere placed
 * in front of the centre point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common_Revit;
using DorneVex.Utils.Attributes;
using ZenmeTec.Persistance;
using ZenmeTec.Revit;
using RevitUtils = ZenmeTec.Revit.RevitUtils;
using ZenmeTec.Utils; 
using ZenmeTec.ViewModels;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using static ZenmeTec.Persistance.PersistenceUtils;
using static ZenmeTec.Revit.RevitUtils;

namespace ZenmeTec.Model
{
    [Logger]
    public class GACurtainWall : INode
    {
        /// <summary>
        /// The normal as received from the model, before any stored flip; FlipOrientation compares
        /// against it to decide whether to create or delete the persisted record.
        /// </summary>
        private XYZ _modelNormal;

        public event PropertyChangedEventHandler? PropertyChanged;
        public int Id => WallId.IntegerValue;
        public ElementId WallId { get; set; }
        public string Name { get; set; }
        public List<GACurtainPanel> Panels { get; set; }
        public bool WallIsStraight { get; private set; } = false;

        public Orientation Orientation { get; private set; }

        private bool _isPopulated;
        public XYZ Normal { get; private set; }
        public WallFunction Function { get; private set; }
        public XYZ CentrePoint { get; private set; }

        /// <summary>
        /// Area is held in square metres; this converts it to Revit internal units.
        /// </summary>
        public double Area_Imperial => RevitConvert.ConvertToInternalUnits(Area, DorneVex_22.Enums.RevitUnitType.SquareMeters);

        public bool CurtainWallIsPopulated
        {
            get => _isPopulated;
            set
            {
                _isPopulated = value;
                OnPropertyChanged(nameof(CurtainWallIsPopulated));
            }
        }

        public double Area { get; private set; }
        public WallKind Type { get; private set; }

        private NLog.Logger _logger;

        public GACurtainWall(ElementId wallId, string name, bool wallIsStraight, double area, WallType wallType, XYZ normal, XYZ? centrePoint = null)
        {
            Name = name;
            WallId = wallId;
            Panels = new List<GACurtainPanel>();
            WallIsStraight = wallIsStraight;
            Area = area;
            Type = wallType.Kind;
            _modelNormal = normal;
            // Must run after WallId is assigned, because the stored-flip lookup is keyed on
            // WallId.
            Normal = CheckNormalAgainstCache(normal);
            // Derived from the possibly negated Normal, so a stored flip also flips the reported
            // orientation.
            Orientation = Orientation.ExtractOrientation(RevitUtils.GetAngleToNorth(Normal));
            Function = wallType.Function;
            CentrePoint = centrePoint;
            _logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Only updates in-memory state; persisting the change is left to the caller, as
        /// FlipOrientation does.
        /// </summary>
        internal void UpdateOrientation(XYZ facingOrientation)
        {
            Orientation = Orientation.ExtractOrientation(RevitUtils.GetAngleToNorth(facingOrientation));
            Normal = facingOrientation;
        }

        internal void ShowOrientationAVF(UIApplication uiApp)
        {
            try
            {
                if (CentrePoint is null)
                {
                    _logger.Error($"No centre point for wall {WallId.IntegerValue}");
                    return;
                }
                // The point sits 10 units along Normal from the centre, and the sphere has radius
                // 3, so the marker appears on the side the wall is taken to face.
                var offsetPoint = RevitUtils.OffsetPoint(CentrePoint, Normal, 10);
                var sphere = RevitUtils.GetSphere(offsetPoint, 3);

                RevitUtils.CreateAVF(sphere, uiApp.ActiveUIDocument.Document.ActiveView);
                uiApp.ActiveUIDocument.RefreshActiveView();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message + ";  " + ex.StackTrace);
            }

        }
        internal void FlipOrientation()
        {
            // Evaluated before negation, within IsAlmostEqualTo's tolerance, to tell whether this
            // flip moves away from the model normal or back to it.
            bool originalNormal = Normal.IsAlmostEqualTo(_modelNormal) ? true : false;
            UpdateOrientation(Normal.Negate());

            if (originalNormal)
            {
                // Moving away from the model normal: record the flip so the constructor negates
                // the normal next time.
                PersistenceUtils.UpdateCurtainWallOrientation(WallId, PersistenceUtils.Operation.Create, _logger);
                return;
            }

            // Flipping back to the model normal: remove the record so the wall loads unflipped.
            PersistenceUtils.UpdateCurtainWallOrientation(WallId, PersistenceUtils.Operation.Delete, _logger);
        }

        private XYZ CheckNormalAgainstCache(XYZ normal)
        {
            // A Read outcome is treated as a stored flip for this wall; any other outcome keeps
            // the model normal.
            var returnVal = UpdateCurtainWallOrientation(WallId,PersistenceUtils.Operation.Read, _logger);
            if (returnVal == CrudOutcome.Read)
            {
                return normal.Negate();
            }
            return normal;
        }
        private void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
