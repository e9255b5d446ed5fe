/*
 * Snapshot record for a host: id, area, name, thermal performance and the id strings of its
 * surfaces.
 */
using System.Collections.Generic;

namespace ElroRia.Utils.Objects.SnapshotsObjects
{
    public class HostShapshotObject
    {
        public string dbId { get; set; }
        public double area { get; set; }
        public string name { get; set; }
        public double thermalPerformance { get; set; }
        public List<string> surface_id { get; set; }
    }
}
