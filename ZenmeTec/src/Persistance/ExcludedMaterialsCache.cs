/*
 * LiteDB document that holds one string-to-bool map per model, with the model id serving as the
 * document id.
 */
using LiteDB;

using System.Collections.Generic;

namespace ZenmeTec.Persistance
{
    internal class ExcludedMaterialsCache
    {
        public ExcludedMaterialsCache() { }

        [BsonId]
        public string ModelID { get; set; }
        public Dictionary<string, bool> Cache { get; set; }
    }
}
