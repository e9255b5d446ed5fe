/*
 * Defines how zone boundary overrides are stored: one document per model id holds a list of
 * TempZone copies, matched by Id when SaveZone saves a zone.
 */
using ZenmeTec.Model;
using LiteDB;
using System.Collections.Generic;

namespace ZenmeTec.Persistance
{
    internal class UValueOverridesCache
    {
        [BsonId]
        public string ModelID { get; set; }
        public List<TempZone> Zones { get; set; }
    }

    internal class TempZone
    {
        public TempZone() { }

        /// <summary>
        /// Copies the id, number and all four boundaries, so a later change to the GAZone does not
        /// alter the saved copy.
        /// </summary>
        public TempZone(GAZone zone)
        {
            Id = zone.Id;
            ZoneNumber = zone.ZoneNumber;
            Boundary_Top = zone.Boundary_Top;
            Boundary_Bottom = zone.Boundary_Bottom;
            Boundary_Left = zone.Boundary_Left;
            Boundary_Right = zone.Boundary_Right;
        }

        [BsonId]
        public string Id { get; set; }
        public int ZoneNumber { get; set; }
        public GAZoneBoundary Boundary_Top { get; set; }
        public GAZoneBoundary Boundary_Bottom { get; set; }
        public GAZoneBoundary Boundary_Left { get; set; }
        public GAZoneBoundary Boundary_Right { get; set; }
    }
}
