/*
 * LiteDB document that stores, under the model id as its document id, a map from string keys to
 * double override values.
 */
using LiteDB;
using System.Collections.Generic;

namespace ZenmeTec.Persistance
{
    internal class AreaOverrideValues
    {
        [BsonId]
        public string ModelId { get; set; }
        public Dictionary<string, double> OverrideValues { get; set; }

        public AreaOverrideValues() { }
    }
}
