/*
 * Snapshot record for an opening: its ids and names, its size, nullable glass and surface
 * properties, the id strings of its surfaces and an integer hostId.
 */
namespace ElroRia.Utils.Objects.SnapshotsObjects
{
    public class OpeningSnapshotObject
    {
        public string dbId { get; set; }
        public string familyName { get; set; }
        public string name { get; set; }
        public string glass_id { get; set; }
        public string analytic_construction { get; set; }
        public double height { get; set; }
        public double width { get; set; }
        public double area { get; set; }
        /// <summary>
        /// These values are nullable, so a missing value stays null rather than reading as 0.
        /// </summary>
        public double? uv { get; set; }
        public double? shgc { get; set; }
        public double? vlt { get; set; }
        public double? thermalResistance { get; set; }
        public double? thermalMass { get; set; }
        public double? absorbtance { get; set; }
        public double? roughness { get; set; }
        public List<string> surface_id { get; set; }
        public int hostId { get; set; }
    }
}
