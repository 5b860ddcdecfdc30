/*
 * Implements IPackageInstaller with no behaviour: installing does nothing and never raises
 * PropertyChanged or either status handler, so listeners receive no updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using fennoren.asdu.ui.Model;

namespace fennoren.asdu.ui.Design
{
    public class DesignPackageInstaller : IPackageInstaller
    {

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Get-only with no initializer, so this stays false and PackageComponents stays null.
        /// </summary>
        public bool InstallingPackage { get; }
        public Task InstallPackageAsync(string packageLocation)
        {
            return null;
        }

        public IEnumerable<SoftwareModel> PackageComponents { get; }
        public EventHandler<PackageStatusEventArg> PackageStatusEventHandler { get; set; }
        public EventHandler PackageListUpdatedEventHandler { get; set; }
    }
}
