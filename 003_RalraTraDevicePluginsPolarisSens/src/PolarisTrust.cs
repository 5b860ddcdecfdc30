/*
 * Checks a fixed set of library files under the Program Files folder with a caller-supplied
 * signature test and stops at the first failure.
 */
using System;
using System.IO;

namespace RalraTra.DevicePlugins.PolarisSensors
{
    /// <summary>
    /// Some security checking
    /// </summary>
    internal class PolarisTrust
    {
        public void Validate(Func<string, bool> isSignedBySYDAVIA)
        {
            var assemblyLocation =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"JalroTra\\Polaris");

            var files = new[]
            {
                new FileInfo(Path.Combine(assemblyLocation, "PolarisRemote.dll")),
                new FileInfo(Path.Combine(assemblyLocation, "Polaris.dll")),
                new FileInfo(Path.Combine(assemblyLocation, "Remote.dll")),
                new FileInfo(Path.Combine(assemblyLocation, "Direct.dll"))
            };

            foreach (var file in files)
            {
                // FileInfo does not require the file to exist, so a missing file still reaches the
                // callback, and a false result throws naming that file.
                if (!isSignedBySYDAVIA(file.FullName))
                    throw new Exception($"{file.Name} was not signed by SYDAVIA!");
            }
        }
    }
}
