/*
 * Holds process-wide selection state: SchemaId starts at -1 and ResultHandles starts empty.
 * Dispose only clears the static reference, so the next Instance access builds a fresh object,
 * while older references keep their state.
 */
using System.Collections.Generic;

namespace ZenmeTec.Revit
{
    public class RevitSelection
    {
        private static RevitSelection _instance;
        public RevitSelection()
        {
            SchemaId = -1;
            ResultHandles = new List<int>();
        }
        public static RevitSelection Instance
        {
            get
            {
                if (_instance is null)
                {
                    _instance = new RevitSelection();
                }
                return _instance;
            }
        }
        public int SchemaId { get; set; }
        public List<int> ResultHandles { get; private set; }
        public void Dispose()
        {
            _instance = null;
        }
    }
}
