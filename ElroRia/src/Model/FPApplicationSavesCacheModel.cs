/*
 * What the application keeps between documents: the recently opened files.
 */
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPApplicationSavesCacheModel
    {
        public List<RecentlyOpenedFilesModel> RecentlyOpenedFiles { get; set; }
    }
}
