using System.IO;
using System.Linq;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.dataservice;
using fennoren.asdu.db.productmatrix;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.installation;
using Xunit;

namespace SoftwareManager.Tests
{
    public class ProductMatrixTests
    {
        [Fact]
        public void ProductMatrixService_QueriesTheProductMatrix()
        {
            // Rebuilt here so the counts below hold for this test.
            ProductMatrix.Build();
            using (var svc = new ProductMatrixService())
            {
                var system = svc.GetSystemDefinitions().Single();
                // 7 = three of A, two of B, one of C, one of D.
                Assert.Equal(7, system.ComponentVersions.Count);
                Assert.Single(system.InstallationSignatures);

                var a2 = svc.SelectComponentVersion(ProductMatrix.A, "2.0");
                Assert.Equal("Alpha", a2.ComponentDefinition.Name);
                Assert.Equal("/install", a2.InstallCommands.OfType<fennoren.asdu.db.productmatrix.model.InstallCommandRun>().Single().Command);
                // An unknown version gives null, not an exception.
                Assert.Null(svc.SelectComponentVersion(ProductMatrix.A, "3.0"));

                // versions are ordered as versions, not as strings
                Assert.Equal("10.0", svc.SelectLastestComponentVersion(ProductMatrix.A).Version);
                // The latest B is the pre-release 1.1, the only one depending on D, so this lookup
                // ignores release status.
                Assert.Equal(ProductMatrix.D, svc.SelectLastestComponentVersion(ProductMatrix.B).ComponentDependencies.Single().Component.Id);
                Assert.Null(svc.SelectLastestComponentVersion(System.Guid.NewGuid()));
            }
        }

        [Fact]
        public void InstallChecker_ClassifiesVersionsByFileAndIniSignatures()
        {
            ProductMatrix.Build();
            var downloads = Directory.CreateTempSubdirectory("dl").FullName;
            // Matches A 10.0's Location, so 10.0 counts as already downloaded.
            Directory.CreateDirectory(Path.Combine(downloads, "Alpha", "10.0"));
            File.WriteAllText(Path.Combine(downloads, "Alpha", "10.0", "setup.exe"), "x");

            var checker = new InstallServiceProvider().CreateNewInstallChecker(new InstallCheckConfiguration(), downloads);
            // Keyed by title, since the default options give one entry per component.
            var options = checker.GetInstallOptions().ToDictionary(o => o.Title);

            // A 1.0 installed (INI value matches), 10.0 is the newest update and already downloaded
            Assert.Equal(SoftwareStates.ApplicationUpdateAvailableDownloadComplete, options["Alpha"].State);
            Assert.Equal("10.0", options["Alpha"].Version);
            // B is offered because its product's primary component is installed; 1.1 is a pre-release
            Assert.Equal(SoftwareStates.NotInstalledNotDownloaded, options["Beta"].State);
            Assert.Equal("1.0", options["Beta"].Version);
            // D's file signature is present
            Assert.Equal(SoftwareStates.Installed, options["Delta"].State);
            // C belongs to no installed product line
            Assert.False(options.ContainsKey("Gamma"));

            // ShowAllProductLines brings in C and ShowPreReleases brings in B 1.1.
            // GetInstallOptions(false) lists each newer version of A separately.
            var all = new InstallServiceProvider().CreateNewInstallChecker(new InstallCheckConfiguration { ShowAllProductLines = true, ShowPreReleases = true }, downloads)
                .GetInstallOptions(false).ToList();
            Assert.Contains(all, o => o.Title == "Gamma" && o.State == SoftwareStates.NotInstalledNotDownloaded);
            Assert.Contains(all, o => o.Title == "Beta" && o.Version == "1.1");
            // without normalising, every newer version of A is an update
            Assert.Equal(new[] { "10.0", "2.0" }, all.Where(o => o.Title == "Alpha").Select(o => o.Version).OrderBy(v => v));
        }

        [Fact]
        public void InstallChecker_ListsMissingDependencyBesideComponent()
        {
            // B 1.0 needs D 3.1, which is not installed and not in the system's list
            var dir = ProductMatrix.Build();
            // Without d.dll, D counts as not installed.
            File.Delete(Path.Combine(dir, "d.dll"));
            using (var ctx = new ProductMatrixContext(DbSettings.ProductMatrixConnection, false))
            {
                // D 3.1 is added only to the versions table, not to the system's list, yet it must
                // still be offered as a dependency.
                var d31 = new ComponentVersion { Component_Id = ProductMatrix.D, Version = "3.1", Location = "Delta/3.1/setup.exe" };
                d31.InstallationSignatures.Add(new InstallationSignatureFile { Path = Path.Combine(dir, "d31.dll"), Name = "d31.dll" });
                ctx.ComponentVersions.Add(d31);
                ctx.ComponentVersions.Single(cv => cv.Component_Id == ProductMatrix.B && cv.Version == "1.0")
                    .ComponentDependencies.Add(new ComponentDependency { ComponentId = ProductMatrix.D, MinVersion = "3.1" });
                ctx.SaveChanges();
            }

            // The signature folder doubles as the download folder, so no installer counts as
            // downloaded.
            var options = new InstallServiceProvider().CreateNewInstallChecker(new InstallCheckConfiguration(), dir).GetInstallOptions(true).ToDictionary(o => o.Title);
            Assert.Equal(SoftwareStates.NotInstalledNotDownloaded, options["Beta"].State);
            Assert.Equal("3.1", options["Delta"].Version);
            Assert.Equal(SoftwareStates.NotInstalledNotDownloaded, options["Delta"].State);
        }

        [Fact]
        public void InstallChecker_MissingSystemSignatureOffersNothing()
        {
            var dir = ProductMatrix.Build();
            // Without sys.ini the system signature fails, and nothing at all is offered.
            File.Delete(Path.Combine(dir, "sys.ini"));
            var options = new InstallServiceProvider().CreateNewInstallChecker(new InstallCheckConfiguration(), dir).GetInstallOptions();
            Assert.Empty(options);
        }
    }
}
