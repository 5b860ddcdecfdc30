/*
 * Serves product-matrix data by querying an Entity Framework context with eager loading of related
 * rows. Each query method first calls BuildContext, which creates one context on first use and
 * keeps it in a field for later calls on the same instance; Dispose closes and releases it. The
 * constructor calls DbSettings.ConnectionStringInit before any context is built.
 */
using fennoren.asdu.db.productmatrix;
using fennoren.asdu.db.productmatrix.model;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace fennoren.asdu.dataservice
{
    public class ProductMatrixService : IProductMatrixService, IDisposable
    {
        private ProductMatrixContext _context;

        public ProductMatrixService()
        {
            DbSettings.ConnectionStringInit();
        }

        public IReadOnlyCollection<SystemDefinition> GetSystemDefinitions()
        {
            BuildContext();
            // The Include paths load the nested collections in the same query, and ToArray runs it
            // at once, so callers get populated graphs.
            return _context.SystemDefinitions
                .Include("ComponentVersions.ComponentDependencies")
                .Include("InstallationSignatures")
                .ToArray();
        }

        private void BuildContext()
        {
            // Creating the context only when the field is null lets every query method share one
            // context.
            if (_context == null)
            {
                _context = new ProductMatrixContext("name=ProductMatrixConnection", false);
            }
        }

        public IReadOnlyCollection<ProductLine> GetProductLines()
        {
            BuildContext();
            return _context.ProductLines.Include("ComponentVersions.ComponentDependencies")
                .Include("InstallationSignatures")
                .ToArray();
        }

        /// <summary>
        /// Select a specific component version, nothing more, nothing else
        /// </summary>
        public ComponentVersion SelectComponentVersion(Guid id, string version)
        {
            BuildContext();
            return _context.ComponentVersions.Include("ComponentDependencies")
                .Include("InstallationSignatures")
                .Include("InstallCommands")
                .FirstOrDefault(i => i.Component_Id == id && i.Version == version);
        }

        /// <summary>
        /// Select the latest component version, nothing more, nothing else
        /// </summary>
        public ComponentVersion SelectLastestComponentVersion(Guid id)
        {
            BuildContext();
            // All versions of the component are loaded with ToList, so the ranking below runs in
            // memory.
            var versions = _context.ComponentVersions
                .Include("ComponentDependencies.Component")
                .Include("InstallationSignatures")
                .Where(i => i.Component_Id == id)
                .ToList();
            if (versions.Count == 0)
            {
                return null;
            }
            // Compared as parsed versions, so "10.0" ranks above "9.0". MaxBy needs a non-empty
            // list, hence the early return.
            return versions.MaxBy(i => i.VersionInfo);
        }

        public void Dispose()
        {
            // Setting the field to null afterwards makes a second Dispose call do nothing.
            if (_context != null)
            {
                _context.Database.Connection.Close();
                _context.Dispose();
                _context = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
    }
}
