using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace fennoren.asdu.db.productmatrix.model
{
    public enum ReleaseStatusEnum
    {
        Released,
        PreRelease
    }

    /// <summary>
    /// An item of the product matrix that can be installed.
    /// </summary>
    public abstract class ProductMatrixItem
    {
        public abstract Component ComponentDefinition { get; set; }
        public abstract bool ModifiableInstall { get; set; }
    }

    public class Component
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public bool RequiresASDURestart { get; set; }
        public virtual ICollection<ComponentVersion> ComponentVersions { get; set; } = new List<ComponentVersion>();
    }

    public class ComponentVersion : ProductMatrixItem
    {
        public int Id { get; set; }
        public Guid Component_Id { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Version parsed for ordering, so that 10.0 ranks above 9.0.
        /// </summary>
        [NotMapped]
        public Version VersionInfo => System.Version.Parse(Version);

        public string Description { get; set; }
        public string FindOutMore { get; set; }
        public string ReleaseNotes { get; set; }

        /// <summary>
        /// Installer path relative to the download location (and the remote base folder).
        /// </summary>
        public string Location { get; set; }
        public override bool ModifiableInstall { get; set; }
        public ReleaseStatusEnum ReleaseStatus { get; set; }

        [ForeignKey(nameof(Component_Id))]
        public override Component ComponentDefinition { get; set; }

        public virtual ICollection<InstallationSignature> InstallationSignatures { get; set; } = new List<InstallationSignature>();
        public virtual ICollection<ComponentDependency> ComponentDependencies { get; set; } = new List<ComponentDependency>();
        public virtual ICollection<InstallCommand> InstallCommands { get; set; } = new List<InstallCommand>();
        public virtual ICollection<Product> Products { get; set; } = new List<Product>();

        /// <summary>
        /// Equal when component and version are equal.
        /// </summary>
        public class EqualityComparer : IEqualityComparer<ComponentVersion>
        {
            public bool Equals(ComponentVersion x, ComponentVersion y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                return x.Component_Id == y.Component_Id && x.Version == y.Version;
            }

            public int GetHashCode(ComponentVersion obj)
            {
                return obj.Component_Id.GetHashCode() ^ (obj.Version?.GetHashCode() ?? 0);
            }
        }
    }

    /// <summary>
    /// A component version needs this component in at least MinVersion.
    /// </summary>
    public class ComponentDependency
    {
        public int Id { get; set; }
        public Guid ComponentId { get; set; }
        public string MinVersion { get; set; }

        [ForeignKey(nameof(ComponentId))]
        public virtual Component Component { get; set; }
    }

    /// <summary>
    /// A product; its primary component tells whether its product line is on the system.
    /// </summary>
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Guid PrimaryComponent_Id { get; set; }

        [ForeignKey(nameof(PrimaryComponent_Id))]
        public virtual Component PrimaryComponent { get; set; }
    }

    /// <summary>
    /// A system: its signatures tell whether it is present, its component versions are offered
    /// there.
    /// </summary>
    public class SystemDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<InstallationSignature> InstallationSignatures { get; set; } = new List<InstallationSignature>();
        public virtual ICollection<ComponentVersion> ComponentVersions { get; set; } = new List<ComponentVersion>();
    }

    public class ProductLine
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<InstallationSignature> InstallationSignatures { get; set; } = new List<InstallationSignature>();
        public virtual ICollection<ComponentVersion> ComponentVersions { get; set; } = new List<ComponentVersion>();
    }

    /// <summary>
    /// A check that tells whether something is installed.
    /// </summary>
    public abstract class InstallationSignature
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// Installed when the file at Path has the given versions.
    /// </summary>
    public class InstallationSignatureFile : InstallationSignature
    {
        public string ProductVersion { get; set; }
        public string FileVersion { get; set; }
    }

    /// <summary>
    /// Installed when key Name in section IniSection of the INI file at Path has the value IniValue.
    /// </summary>
    public class InstallationSignatureIni : InstallationSignature
    {
        public string IniSection { get; set; }
        public string IniValue { get; set; }
    }

    public abstract class InstallCommand
    {
        public int Id { get; set; }
        public int ExecutionOrder { get; set; }
    }

    /// <summary>
    /// Runs File with Command as arguments, or CommandSilent for an unattended install.
    /// </summary>
    public class InstallCommandRun : InstallCommand
    {
        public string File { get; set; }
        public string Command { get; set; }
        public string CommandSilent { get; set; }
    }
}
