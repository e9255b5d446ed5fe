using LiteDB;
using System.Collections.Generic;

namespace ZenmeTec.Persistance
{
    internal class SHGCandVLTValues
    {
        [BsonId]
        public string ModelId { get; set; }
        
        // Key = Window symbol name
        // Value[0] = SHGC
        // Value[1] = VLT
        public Dictionary<string, List<double>> Values { get; set; }
    }
}
