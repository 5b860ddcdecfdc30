/*
 * Turns a driver's plugin description, from either the basic or the extended interface, into one
 * record that PluginScanner filters. Assembly names the assembly that contains PluginInfo, while
 * SensorAssembly keeps the driver's own assembly name, from which ScanForPlugins builds the driver
 * path.
 */
using RalraTra.Unified_Device_Interface;

namespace RalraTra.DevicePlugins.MiriRex
{
	public class PluginInfo
	{
		public string Name { get; private set; }
		public string Assembly { get; private set; }
		public PluginType PluginType { get; private set; }
		public Modality Modality { get; private set; }
		public LicenseType License { get; private set; }
		/// <summary>
		/// The only property with a public setter; ScanForPlugins replaces its value with
		/// "brand,path".
		/// </summary>
		public string InternalID { get; set; }
		public string SensorAssembly { get; private set; }

		public PluginInfo(PluginInformation plugIn)
		{
			Name = plugIn.Name;
			Assembly = System.IO.Path.GetFileNameWithoutExtension( GetType().Assembly.Location);
			PluginType = plugIn.PluginType;
			Modality = plugIn.Modality;
			// The basic description carries no license, so Unlicensed is used.
			License = LicenseType.Unlicensed;
			SensorAssembly = plugIn.Assembly;
		}
		public PluginInfo(PluginInformationEx plugIn)
		{
			Name = plugIn.Name;
			Assembly = System.IO.Path.GetFileNameWithoutExtension( GetType().Assembly.Location);
			PluginType = plugIn.PluginType;
			Modality = plugIn.Modality;
			InternalID = plugIn.InternalID;
			License = plugIn.LicenseType;
			SensorAssembly = plugIn.Assembly;
		}
	}
}
