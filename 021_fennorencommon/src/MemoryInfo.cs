/*
 * Sums the Capacity of the given RAM modules into TotalRam as a double; an empty collection gives
 * 0.
 */
using System.Collections.Generic;

namespace fennoren.common
{
    public class MemoryInfo
    {
        public double TotalRam { get; }

        public MemoryInfo(IReadOnlyCollection<RamInfo> ramModules)
        {
            TotalRam = 0;
            foreach (var r in ramModules)
            {
                TotalRam += r.Capacity;
            }
        }
    }
}
