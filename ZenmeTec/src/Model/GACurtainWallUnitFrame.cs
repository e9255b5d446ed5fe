using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common_Revit;
using ZenmeTec.Persistance;
using ZenmeTec.Utils;

namespace ZenmeTec.Model
{
    internal partial class GACurtainWallUnit
    {
        /// <summary>
        /// The frame of the wall: every element hosted by it that is not a panel (its mullions),
        /// with the area it shows on the wall's facing side in m² and the material of its largest
        /// face there.
        /// </summary>
        private List<GAFrame> GetFrameSticks(Wall wall)
        {
            var frames = new List<GAFrame>();
            var excludedMaterials = PersistenceUtils.Load(_document.Title, CollectionType.ExcludedMaterials, _log);
            var materials = new Dictionary<ElementId, GAMaterial>();

            var sticks = new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(fi => !(fi is Panel) && fi.Host?.Id == wall.Id);

            foreach (FamilyInstance stick in sticks)
            {
                var faces = ModelUtils.GetPlanarFaces(stick).Where(f => f.FaceNormal.IsAlmostEqualTo(wall.Orientation)).ToList();
                if (faces.Count == 0) continue;

                frames.Add(new GAFrame
                {
                    Id = stick.Id.IntegerValue,
                    Area = faces.Sum(f => RevitConvert.ConvertFromInternalUnits(f.Area, DorneVex_22.Enums.RevitUnitType.SquareMeters)),
                    Material = ModelUtils.GetMaterial(_document, faces.OrderByDescending(f => f.Area).First().MaterialElementId, excludedMaterials, materials)
                });
            }

            _log.Debug($"Curtain wall {wall.Id.IntegerValue}: {frames.Count} frame stick(s)");
            return frames;
        }
    }
}
