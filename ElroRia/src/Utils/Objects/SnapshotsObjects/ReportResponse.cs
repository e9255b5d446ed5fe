/*
 * Report id, name and date held as plain strings.
 */
namespace ElroRia.Utils.Objects.SnapshotsObjects
{
    public class ReportResponse
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string date { get; set; }
    }
}
