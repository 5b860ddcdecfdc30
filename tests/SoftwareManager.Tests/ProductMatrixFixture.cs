using System;
using System.IO;
using fennoren.asdu.common;
using fennoren.asdu.db.productmatrix;
using fennoren.asdu.db.productmatrix.model;

namespace SoftwareManager.Tests
{
    /// <summary>
    /// Builds the product matrix the service reads (ProductMatrix.db in the data folder) with the
    /// signature files in a temp folder:
    /// system S (installed: sys.ini [System] Present=1) offers A 1.0 (installed), A 2.0 and A 10.0
    /// (not installed), B 1.0 (not installed), B 1.1 (pre-release, needs D), all in a product whose
    /// primary component is A; C 1.0 (not installed, no product) and D 1.0 (installed: d.dll exists).
    /// </summary>
    public static class ProductMatrix
    {
        /// <summary>
        /// Fixed ids, so tests can find components without querying the database.
        /// </summary>
        public static readonly Guid A = new Guid("85b17352-82e5-46e9-9119-b0ffeb0c7df6");
        public static readonly Guid B = new Guid("0B000000-0000-0000-0000-000000000001");
        public static readonly Guid C = new Guid("0C000000-0000-0000-0000-000000000001");
        public static readonly Guid D = new Guid("0D000000-0000-0000-0000-000000000001");

        public static string Build()
        {
            // A new temp folder on every build. Tests delete files in the returned folder to
            // change what counts as installed.
            var dir = Directory.CreateTempSubdirectory("pm").FullName;
            File.WriteAllText(Path.Combine(dir, "sys.ini"), "[System]\nPresent=1\n");
            // Only A 1.0's INI signature (value 1.0) matches this file.
            File.WriteAllText(Path.Combine(dir, "a.ini"), "; installed A\n[A]\nVersion=1.0\n");
            // b.dll and c.ini are never written, so B and C count as not installed while D does.
            File.WriteAllText(Path.Combine(dir, "d.dll"), "d");

            DbSettings.ConnectionStringInit();
            using (var ctx = new ProductMatrixContext(DbSettings.ProductMatrixConnection, true))
            {
                var a = new Component { Id = A, Name = "Alpha", Type = "App", Company = "JalroTra" };
                var b = new Component { Id = B, Name = "Beta", Type = "Driver" };
                var c = new Component { Id = C, Name = "Gamma", Type = "Tool" };
                var d = new Component { Id = D, Name = "Delta", Type = "Tool", RequiresASDURestart = true };
                ctx.Components.AddRange(new[] { a, b, c, d });
                var product = new Product { Name = "Alpha Suite", PrimaryComponent = a };

                ComponentVersion Ver(Component comp, string version, InstallationSignature sig, ReleaseStatusEnum status = ReleaseStatusEnum.Released)
                {
                    // Location is Name/Version/setup.exe, e.g. "Alpha/10.0/setup.exe". This is the
                    // same relative path the tests upload to or create in a download folder.
                    var cv = new ComponentVersion { ComponentDefinition = comp, Version = version, ReleaseStatus = status, Location = $"{comp.Name}/{version}/setup.exe" };
                    cv.InstallationSignatures.Add(sig);
                    // Every version gets exactly one run command, with ExecutionOrder 1.
                    cv.InstallCommands.Add(new InstallCommandRun { ExecutionOrder = 1, File = "setup.exe", Command = "/install", CommandSilent = "/quiet" });
                    return cv;
                }
                InstallationSignature Ini(string file, string section, string value) =>
                    new InstallationSignatureIni { Path = Path.Combine(dir, file), Name = "Version", IniSection = section, IniValue = value };

                var sys = new SystemDefinition { Name = "S" };
                sys.InstallationSignatures.Add(new InstallationSignatureIni { Path = Path.Combine(dir, "sys.ini"), Name = "Present", IniSection = "System", IniValue = "1" });
                // Both B versions share the b.dll signature, so neither counts as installed.
                var b10 = Ver(b, "1.0", new InstallationSignatureFile { Path = Path.Combine(dir, "b.dll"), Name = "b.dll" });
                b10.Products.Add(product);
                var b11 = Ver(b, "1.1", new InstallationSignatureFile { Path = Path.Combine(dir, "b.dll"), Name = "b.dll" }, ReleaseStatusEnum.PreRelease);
                b11.Products.Add(product);
                // Only B 1.1 depends on D, with minimum 1.0.
                b11.ComponentDependencies.Add(new ComponentDependency { Component = d, MinVersion = "1.0" });
                foreach (var cv in new[]
                         {
                             Ver(a, "1.0", Ini("a.ini", "A", "1.0")), Ver(a, "2.0", Ini("a.ini", "A", "2.0")), Ver(a, "10.0", Ini("a.ini", "A", "10.0")),
                             b10, b11, Ver(c, "1.0", Ini("c.ini", "C", "1.0")),
                             Ver(d, "1.0", new InstallationSignatureFile { Path = Path.Combine(dir, "d.dll"), Name = "d.dll" })
                         })
                {
                    // A's versions join the product here, B's were added above, and C and D stay
                    // outside any product.
                    if (cv.ComponentDefinition == a) cv.Products.Add(product);
                    sys.ComponentVersions.Add(cv);
                }
                ctx.SystemDefinitions.Add(sys);
                // One SaveChanges stores the whole graph, with system, versions, signatures and
                // product together.
                ctx.SaveChanges();
            }
            return dir;
        }
    }
}
