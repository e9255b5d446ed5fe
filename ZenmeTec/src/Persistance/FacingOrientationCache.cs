/*
 * LiteDB document that records, under the model id as document id, a list of integer wall ids for
 * that model.
 */
using LiteDB;

using System.Collections.Generic;

namespace ZenmeTec.Persistance
{
    internal class FacingOrientationCache
    {
        public FacingOrientationCache() {}
        
        [BsonId]
        public string ModelId { get; set; }
        public List<int> FlippedWallIds { get; set; }
    }
}
