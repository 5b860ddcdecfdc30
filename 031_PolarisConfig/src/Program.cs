/*
 * Toggles Polaris services by creating or deleting an empty marker file under the shared
 * application-data folder, where the file's presence means disabled. With no arguments it reports
 * the current state and waits for a key. Otherwise it applies the first matching flag and reports
 * any I/O failure instead of crashing.
 */
using System;
using System.IO;
using System.Linq;

namespace PolarisConfig
{
    class Program
    {
        static void Main(string[] args)
        {
            // The same flag file that the PolarisAdmin service reads.
            var path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Jalrotra Jallador", "Polaris", "NoService");

            // Only whether this file exists matters; its content is never read.
            var file = Path.Combine(path, "Noservice");           

            if (args.Length == 0)
            {
                if (File.Exists(file))
                {
                    Console.WriteLine("Polaris Services are not enabled.");
                }
                else
                {
                    Console.WriteLine("Polaris Services are enabled.");
                }

                Console.WriteLine("Press any key to quit.");
                Console.ReadKey(true);
                return;
            }

            // Arguments match by prefix, so "-enabled" also counts, and since this check runs
            // first, passing both flags enables.
            if (args.Any(i => i.StartsWith("-enable")))
            {
                try
                {
                    // File.Delete throws for a missing folder but not for a missing file in an
                    // existing folder, so enabling twice is harmless.
                    if (Directory.Exists(path))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unable to enable services...");

                    // The previous colour is restored so later console output is not left red.
                    var oldColor = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(ex);
                    Console.ForegroundColor = oldColor;
                }

                return;
            }

            if (args.Any(i => i.StartsWith("-disable")))
            {
                try
                {
                    // CreateDirectory does nothing when the folder exists, so disabling twice just
                    // rewrites the empty marker.
                    Directory.CreateDirectory(path);
                    File.Create(file);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unable to disable services...");

                    var oldColor = Console.ForegroundColor;
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(ex);
                    Console.ForegroundColor = oldColor;
                }

                return;
            }

            // Reached when arguments were given but none matched either flag.
            Console.WriteLine("PolarisConfig.exe <-enable|-disable>");
        }
    }
}
