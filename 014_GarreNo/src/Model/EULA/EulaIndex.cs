/*
 * List of EULA entries read from JSON. The modification time and the default entry are excluded
 * from JSON, so they must be set in code after reading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarreNo.Model.EULA
{
    public class EulaIndex
    {
        public List<EulaEntry> EulaEntries { get; set; }
       
        [JsonIgnore]
        public DateTime ModifiedDateTime { get; set; }

        [JsonIgnore]
        public EulaEntry Default { get; set; }
    }
}
