/*
 * Holds the fixed set of GUIDs that Broadcaster.AddRequest accepts as API keys. A request whose
 * key parses to none of them is refused.
 */
using System;
using System.Collections.Generic;

namespace SymeNex
{
    static class APILicenseKeys
    {
        internal readonly static Guid DranezoKey = Guid.Parse("00000000-0000-0000-0000-000000000001");
        internal readonly static Guid PolarisKey = Guid.Parse("00000000-0000-0000-0000-000000000002");
        internal readonly static Guid DebugKey = Guid.Parse("00000000-0000-0000-0000-000000000003");
        internal readonly static HashSet<Guid> APIKeys = new HashSet<Guid>(new[] { DranezoKey, PolarisKey, DebugKey });
    }
}
