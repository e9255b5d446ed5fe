/*
 * Pairs a warning message with a list of failing element ids.
 */
using System.Collections.Generic;

namespace ElroRia.Utils.Objects
{
    public class EnergyModelWarningObject
    {
        public List<int> FailingElements { get; set; }

        public string WarningText { get; set; }
    }
}
