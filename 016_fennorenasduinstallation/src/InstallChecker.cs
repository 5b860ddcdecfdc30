/*
 * Builds the list of software components to offer on this machine by checking the product matrix
 * service's system definitions against local installation signatures. For each system that is
 * detected, every component version goes into the installed set or the not installed set. Missing
 * components are kept only when all product lines are shown or their product line is detected, and
 * their direct dependencies are added as well. The three shared sets are then processed in a fixed
 * order: prerelease filtering, optional collapse to the newest version per component id, and
 * update detection. Finally each set is mapped to SoftwareComponent objects with a state. The sets
 * are public, but they are cleared before returning, so they hold data only while
 * GetInstallOptions runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using fennoren.asdu.common;
using fennoren.asdu.common.Enums;
using fennoren.asdu.common.Interfaces;
using fennoren.asdu.contract;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.dataservice;
using fennoren.cloud.common;
using fennoren.asdu.installation.InstallationSignatureRunners;
using MoreLinq;

namespace fennoren.asdu.installation
{
    public class InstallChecker : SoftwareService, IInstallChecker
    {
        private readonly InstallCheckConfiguration _config;
        private readonly string _installerBaseDirectory;

        public InstallChecker(InstallCheckConfiguration config, string installerBaseDirectory)
        {
            _config = config;
            _installerBaseDirectory = installerBaseDirectory;
        }

        public HashSet<ComponentVersion> InstalledComponents { get; protected set; }
        public HashSet<ComponentVersion> NotInstalledComponents { get; protected set; }
        public HashSet<ComponentVersion> ComponentUpdates { get; protected set; }

        public IEnumerable<ISoftwareComponent> GetInstallOptions(bool normalizeToLatest = true)
        {
            // Each call starts with fresh sets that use ComponentVersion.EqualityComparer, so
            // entries that comparer treats as equal are stored once, even when reached from
            // several systems or dependencies.
            InstalledComponents = new HashSet<ComponentVersion>(new ComponentVersion.EqualityComparer());
            NotInstalledComponents = new HashSet<ComponentVersion>(new ComponentVersion.EqualityComparer());
            ComponentUpdates = new HashSet<ComponentVersion>(new ComponentVersion.EqualityComparer());

            using (var productsService = new ProductMatrixService())
            {
                var systemDefinitions = productsService.GetSystemDefinitions();
                foreach (var systemDef in systemDefinitions)
                {
                    // A system counts as present when any one of its signatures is detected, and a
                    // system with no signatures is skipped. The file and INI runners rethrow
                    // errors as InstallationSignatureException, which is not caught here and
                    // aborts the whole call.
                    if (systemDef.InstallationSignatures.Any(i => SignatureRunnerFactory.GetRunner(i).IsInstalled()))
                        foreach (var component in systemDef.ComponentVersions)
                        {
                            // One undetected signature is enough to mark a component as not
                            // installed. A component with no signatures falls through to the
                            // installed branch.
                            if (component.InstallationSignatures.Any(i => !SignatureRunnerFactory.GetRunner(i).IsInstalled()))
                            {
                                if (_config.ShowAllProductLines || IsProductLineInstalled(component))
                                {
                                    NotInstalledComponents.Add(component);
                                    // Dependencies are added only for components that pass the
                                    // product line filter. They skip that filter themselves, and
                                    // only direct dependencies are followed.
                                    ProcessRequiredComponents(component.ComponentDependencies);
                                }
                            }
                            else
                            {
                                //Component is installed on the system
                                InstalledComponents.Add(component);
                            }
                        }
                }
                // Filtering runs before normalization, so the newest version chosen per id is the
                // newest released one. Dependencies added above are filtered too, but installed
                // components are not.
                RemoveNonreleasedItems(NotInstalledComponents);

                if (normalizeToLatest)
                {
                    // Normalizing first leaves at most one candidate per component id for
                    // PopulateUpdates. Without it, every newer candidate would become a separate
                    // update entry.
                    NormalizeToLatestVersion(NotInstalledComponents);
                    NormalizeToLatestVersion(InstalledComponents);
                }

                PopulateUpdates();

                // A download counts as complete only when Location is set and that file exists
                // under the installer base directory given to the constructor.
                var installOptions = NotInstalledComponents.Select(sc => new SoftwareComponent
                {
                    Description = sc.Description, Type = sc.ComponentDefinition.Type, ComponentId = sc.Component_Id,
                    Title = sc.ComponentDefinition.Name, Version = sc.Version,
                    FindOutMore = sc.FindOutMore, ReleaseNotes = sc.ReleaseNotes, Company = sc.ComponentDefinition.Company,
                    State = sc.Location != null && File.Exists(Path.Combine(_installerBaseDirectory, sc.Location))
                            ? SoftwareStates.NotInstalledDownloadComplete
                            : SoftwareStates.NotInstalledNotDownloaded,
                    FileName = sc.Location,
                    Modifiable = sc.ModifiableInstall
                }).ToList().Cast<ISoftwareComponent>().ToList();
                installOptions.AddRange(ComponentUpdates.Select(sc => new SoftwareComponent
                {
                    Description = sc.Description, Type = sc.ComponentDefinition.Type, ComponentId = sc.Component_Id,
                    Title = sc.ComponentDefinition.Name, Version = sc.Version,
                    FindOutMore = sc.FindOutMore, ReleaseNotes = sc.ReleaseNotes, Company = sc.ComponentDefinition.Company,
                    State = sc.Location != null && File.Exists(Path.Combine(_installerBaseDirectory, sc.Location))
                            ? SoftwareStates.ApplicationUpdateAvailableDownloadComplete
                            : SoftwareStates.ApplicationUpdateAvailableNotDownloaded,
                    FileName = sc.Location,
                    Modifiable = sc.ModifiableInstall
                }).ToList().Cast<ISoftwareComponent>());
                // Installed entries whose component id has an update are left out, so each such
                // component is listed once, as an update.
                installOptions.AddRange(InstalledComponents
                    .ExceptBy(ComponentUpdates, i => i.Component_Id)
                    .Select(sc => new SoftwareComponent
                    {
                        Description = sc.Description,
                        Type = sc.ComponentDefinition.Type,
                        ComponentId = sc.Component_Id,
                        Title = sc.ComponentDefinition.Name,
                        Version = sc.Version,
                        FindOutMore = sc.FindOutMore,
                        ReleaseNotes = sc.ReleaseNotes,
                        Company = sc.ComponentDefinition.Company,
                        State = SoftwareStates.Installed,
                        FileName = sc.Location,
                        Modifiable = sc.ModifiableInstall
                    }).ToList().Cast<ISoftwareComponent>().ToList());
                // The returned list holds new SoftwareComponent objects already copied by ToList,
                // so clearing the sets does not empty it.
                InstalledComponents.Clear(); NotInstalledComponents.Clear(); ComponentUpdates.Clear();
                return installOptions;
            }
        }

        /// <summary>
        /// True when any product containing the component has a primary component with any version
        /// whose signatures include a detected one. A component with no products gives false. The
        /// signature checks run again on every call.
        /// </summary>
        private static bool IsProductLineInstalled(ComponentVersion component)
        {
            return component.Products.Any(
                p => p.PrimaryComponent.ComponentVersions.Any(
                    cv => cv.InstallationSignatures.Any(i => SignatureRunnerFactory.GetRunner(i).IsInstalled())));
        }

        /// <summary>
        /// Moves candidates that share a component id with an installed component out of
        /// NotInstalledComponents. For example, with v1.0 of id 7 installed, a v1.2 candidate
        /// becomes an update and a v0.9 candidate is simply dropped. Either way neither is offered
        /// as a fresh install. Removal is deferred to the second loop because a HashSet cannot be
        /// changed while it is being enumerated.
        /// </summary>
        private void PopulateUpdates()
        {
            var matchedCandidates = new List<ComponentVersion>();

            foreach (var installed in InstalledComponents)
            {
                foreach (var candidate in NotInstalledComponents)
                {
                    if (candidate.Component_Id == installed.Component_Id)
                    {
                        if (candidate.VersionInfo > installed.VersionInfo)
                            ComponentUpdates.Add(candidate);
                        matchedCandidates.Add(candidate);
                    }
                }
            }

            foreach (var cv in matchedCandidates)
            {
                NotInstalledComponents.Remove(cv);
            }
        }

        /// <summary>
        /// For example, ids {3 v1, 3 v2, 5 v1} become {3 v2, 5 v1}. Ids that occur once are left
        /// untouched.
        /// </summary>
        private void NormalizeToLatestVersion(HashSet<ComponentVersion> complist)
        {
            //1 find all non-unique Component_Id records
            var groupedDups = complist.GroupBy(i => i.Component_Id).Where(g => g.Count() > 1).ToList();

            //2 except all with that Component_Id (removes all)
            complist.ExceptWith(groupedDups.SelectMany(i => i));

            //3 insert the greatest version
            foreach (var record in groupedDups)
            {
                complist.Add(record.MaxBy(i => i.VersionInfo));
            }
        }

        private void RemoveNonreleasedItems(HashSet<ComponentVersion> complist)
        {
            if (_config.ShowPreReleases) return;
            // ToList materializes the matches before ExceptWith changes the same set it is
            // enumerating.
            var unreleased = complist.Where(ni => ni.ReleaseStatus != ReleaseStatusEnum.Released).ToList();
            complist.ExceptWith(unreleased);
        }

        /// <summary>
        /// A dependency is added only when its lookup returns a version that has at least one
        /// undetected signature. A dependency with no signatures is never added.
        /// </summary>
        private void ProcessRequiredComponents(ICollection<ComponentDependency> requiredComponents)
        {
            foreach (var c in requiredComponents)
            {
                var cv = GetComponentDependency(c);
                if (cv == null) continue;
                if (cv.InstallationSignatures.Any(i => !SignatureRunnerFactory.GetRunner(i).IsInstalled()))
                    NotInstalledComponents.Add(cv);
            }
        }

        /// <summary>
        /// Opens a separate service per lookup. Returns null when the dependency is null. The
        /// definition that the install options read is loaded before the service is disposed.
        /// </summary>
        private ComponentVersion GetComponentDependency(ComponentDependency dependency)
        {
            if (dependency == null) return null;
            using (var productsService = new ProductMatrixService())
            {
                var cv = productsService.SelectComponentVersion(dependency.ComponentId, dependency.MinVersion);
                _ = cv?.ComponentDefinition;
                return cv;
            }
        }
    }
}
