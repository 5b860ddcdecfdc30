/*
 * Looks up one component version in the product matrix and returns its install commands, file
 * location or component name. Each string overload returns null when the id is not a Guid, and
 * each Guid overload opens and disposes its own ProductMatrixService per call, returning null when
 * the version or a link is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fennoren.asdu.db.productmatrix.model;
using fennoren.asdu.dataservice;

namespace fennoren.asdu.jobs
{
	public static class ProductMatrixReader
	{
		public static IEnumerable<InstallCommand> GetInstallCommands(
			string componentId, string version)
		{
			return Guid.TryParse(componentId, out var id) ?
				GetInstallCommands(id, version) :
				null;
		}

		public static IEnumerable<InstallCommand> GetInstallCommands(
			Guid componentId, string version)
		{
			using (var svc = new ProductMatrixService())
			{
				// ToList runs the enumeration while the service is still open.
				return svc.SelectComponentVersion(componentId,
					version)?.InstallCommands?.ToList();
			}
		}

		public static string GetFileLocation(string componentId,
			string version)
		{
			return Guid.TryParse(componentId, out var id) ?
				GetFileLocation(id, version) :
				null;
		}

		public static string GetFileLocation(Guid componentId,
			string version)
		{
			using (var svc = new ProductMatrixService())
			{
				return
					svc.SelectComponentVersion(componentId, version)
						?.Location;
			}
		}

		public static string GetComponentName(string componentId,
			string version)
		{
			return Guid.TryParse(componentId, out var id) ?
				GetComponentName(id, version) :
				null;
		}

		public static string GetComponentName(Guid componentId,
			string version)
		{
			using (var svc = new ProductMatrixService())
			{
				return svc
					.SelectComponentVersion(componentId, version)
					?.ComponentDefinition?.Name;
			}
		}
	}
}
