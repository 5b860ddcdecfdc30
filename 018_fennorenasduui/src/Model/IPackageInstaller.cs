/*
 * Declares an installer that installs from a package location asynchronously, reports whether it
 * is busy, lists package components, and exposes settable status and list-updated delegates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace fennoren.asdu.ui.Model
{
    public interface IPackageInstaller : INotifyPropertyChanged
    {
        bool InstallingPackage { get; }
        Task InstallPackageAsync(string packageLocation);
        IEnumerable<SoftwareModel> PackageComponents { get; }
        EventHandler<PackageStatusEventArg> PackageStatusEventHandler { get; set; }
        EventHandler PackageListUpdatedEventHandler { get; set; }
    }
}
