/*
 * Bundles one snapshot's surfaces, openings and hosts, which refer to each other by id strings.
 */
using System.Collections.Generic;

namespace ElroRia.Utils.Objects.SnapshotsObjects
{
    public class SurfaceDataSnapshotObject
    {
        public List<SurfaceSnapshotObject> surfaces { get; set; }
        public List<OpeningSnapshotObject> openings { get; set; }
        public List<HostShapshotObject> hosts { get; set; }
    }
}
