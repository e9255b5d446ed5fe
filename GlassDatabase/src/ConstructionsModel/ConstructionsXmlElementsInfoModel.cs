using System.Collections.Generic;

namespace GlassDatabase.ConstructionsModel
{
    /// <summary>
    /// Which glasses (ids) were written into which constructions file.
    /// </summary>
    public class ConstructionsXmlElementsInfoModel
    {
        public string FileName { get; set; }
        public List<string> ElementsIds { get; set; }
    }
}
