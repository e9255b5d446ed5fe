/*
 * One entry of the recently opened documents list: its kind, display name and full path.
 */
using ElroRia.Utils.Enums;

namespace ElroRia.Model
{
    public class RecentlyOpenedFilesModel
    {
        public OpenedDocumentTypeEnum DocumentType { get; set; }
        public string Name { get; set; }
        public string FullPath { get; set; }
    }
}
