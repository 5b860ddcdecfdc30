/*
 * Finds, loads and checks the intraoral sensor drivers that Device forwards to. ScanForPlugins
 * loads every matching assembly in the application's startup folder, reads its plugin descriptions
 * and sets each InternalID to "brand,path". The other methods split that value to load the driver
 * again with OpenPlugin. CheckDefaultPlugin and CheckPlugins open drivers and inspect their mode
 * lists to confirm or choose the default stored in the user ini file. Each OpenPlugin call creates
 * a new driver instance.
 */
using RalraTra.Unified_Device_Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RalraTra.Unified_Device_Interface.v1;
using System.Diagnostics;

namespace RalraTra.DevicePlugins.MiriRex
{
	public class PluginScanner
	{
		/// <summary>
		/// Creates the folder under local application data when it is missing, so profile writes
		/// get an existing directory; the ini file itself is left to the profile functions.
		/// </summary>
		public static string UserIniFile
		{

			get
			{
				var path = "RalraTra";
				var appDataFolder = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), path);
				if (!Directory.Exists(appDataFolder))
				{
					Directory.CreateDirectory(appDataFolder);
				}
				return Path.Combine(appDataFolder, "SYDAVIA_User.ini");
			}
		}
		public static string _modePattern = " - ";
		public const string PluginAssemblySearchPattern = "DevicePlugins.*.dl";
		public const string PluginAssemblyPrefix = "DevicePlugins.";
		/// <summary>
		/// Empty, so combining it with the startup path yields the startup folder itself.
		/// </summary>
		public const string PluginAssemblyFolder = "";
		/// <summary>
		/// For a file DevicePlugins.MiriRex.dl the type sought is
		/// RalraTra.DevicePlugins.MiriRex.Device, which matches this assembly's own Device class.
		/// </summary>
		public const string PluginTypeFormatString = "RalraTra.{0}.Device";

		public static object OpenPlugin(string path)
		{
			// The type name comes from the file name, not from the assembly's metadata; if that
			// type is absent, GetType returns null and CreateInstance throws.
			var pluginAssembly = Assembly.LoadFrom(path);
			var asmName = System.IO.Path.GetFileNameWithoutExtension(path);
			var pluginType = pluginAssembly.GetType(string.Format(PluginTypeFormatString, asmName));
			return Activator.CreateInstance(pluginType);
		}
		public static PluginInfo[] ScanForPlugins(PluginType pluginType, Modality modality)
		{
			var pluginFolder = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, PluginAssemblyFolder);
			// Only the top folder is searched. A file that fails to load, lacks the type or throws
			// midway is skipped by the catch below, together with all of its entries.
			var pluginFiles = Directory.GetFiles(pluginFolder, PluginAssemblySearchPattern, SearchOption.TopDirectoryOnly);
			var pluginList = new List<PluginInfo>();
			foreach (var filePath in pluginFiles)
			{
				try
				{
					var asmName = System.IO.Path.GetFileNameWithoutExtension(filePath);
					var deviceInfo = GetPluginInfo(OpenPlugin(filePath), asmName);
					if (deviceInfo == null)
					{
						continue;
					}
					// Keeps only the descriptions of the requested plugin type and modality.
					var infolist = deviceInfo.Where(pi => pi.PluginType == pluginType && pi.Modality == modality).ToList();
					for (int i = 0; i < infolist.Count; i++)
					{
						// InternalID becomes "brand,full path". The brand part is empty unless the
						// name contains JalroTra or SYDAVIA, and SYDAVIA wins if both appear.
						// Device.OpenSensorEx splits this value again.
						infolist[i].InternalID = "";
						if (infolist[i].Name.Contains(Device.JalroTraBrand))
						{
							infolist[i].InternalID = Device.JalroTraBrand;
						}
						if (infolist[i].Name.Contains(Device.SydaviaBrand))
						{
							infolist[i].InternalID = Device.SydaviaBrand;
						}

						// For example, SensorAssembly "DevicePlugins.X" in C:\App gives
						// "SYDAVIA,C:\App\DevicePlugins.X.dl" for a name containing SYDAVIA.
						infolist[i].InternalID += "," + System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, PluginAssemblyFolder), infolist[i].SensorAssembly) + ".dl";
					}
					pluginList.AddRange(infolist);
				}
				catch (System.Exception) { }
			}
			return pluginList.ToArray();
		}

		/// <summary>
		/// Returns true for a name that matches no loaded driver exactly once only when several
		/// drivers share the name. A unique match is opened, in a SYDAVIA process only, and its
		/// modes are checked for the " - " form.
		/// </summary>
		public static bool CheckDefaultPlugin(PluginInfo[] pluginsInfo, string pluginName)
		{
			Process curProcess = Process.GetCurrentProcess();
			if (pluginName == string.Empty)
			{
				return false;
			}
			String[] modes = new String[] { };
			
			var result = true;
			var pluginInfoList = pluginsInfo.Where(pi => pi.Name == pluginName).ToArray();
			if (pluginInfoList.Length == 0)
			{
				result = false;
			}
			else if (pluginInfoList.Length == 1)
			{
				PluginInfo plugin = pluginInfoList[0];
				// Index 1 of the "brand,path" value is the path; the check loads its own driver
				// instance, separate from any that Device holds.
				var currentPlugin = OpenPlugin(plugin.InternalID.Split(new char[] { ',' })[1]);
				IDigitalSensorEx _deviceEx = currentPlugin as IDigitalSensorEx;
				if (_deviceEx != null)
				{
					if (curProcess.ProcessName.ToUpper() == "SYDAVIA")
					{
						_deviceEx.OpenSensorEx(plugin.InternalID.Split(new char[] { ',' })[0], Modality.Intraoral, "");
						modes = _deviceEx.AvailableModes;
					}
				}
				else
				{
					var _device = currentPlugin as IDigitalSensor;
					if (_device != null)
					{
						if (curProcess.ProcessName.ToUpper() == "SYDAVIA")
						{
							_device.OpenSensor(Unified_Device_Interface.Modality.Intraoral, "");
							modes = _device.AvailableModes;
						}
					}
				}
				// The unique match passes when modes stay empty or when there are more than two of
				// them. It fails only with one or two modes whose first entry lacks " - ".
				if (modes != null && modes.Length <= 2 && modes.Length != 0)
				{
					if (!modes[0].Contains(_modePattern))
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Searches the drivers whose name differs from pluginName for exactly one that reports one
		/// or two modes with " - " in the first; if it finds one, that driver's name is written as
		/// the default and the result of the write is returned. Unlike CheckDefaultPlugin, it opens
		/// drivers whatever the process name is, and a load failure outside the try goes to the
		/// caller.
		/// </summary>
		public static bool CheckPlugins(PluginInfo[] pluginsInfo, string pluginName)
		{
			var result = false;
			var modes = new String[] { };
			var plugins = new List<PluginInfo>();
			foreach (var plugin in pluginsInfo.Where(pi => pi.Name != pluginName).ToArray())
			{
				modes = new String[] { };
				var currentPlugin = OpenPlugin(plugin.InternalID.Split(new char[] { ',' })[1]);
				IDigitalSensorEx _deviceEx = currentPlugin as IDigitalSensorEx;
				try
				{
					if (_deviceEx != null)
					{
						_deviceEx.OpenSensorEx(plugin.InternalID.Split(new char[] { ',' })[0], Modality.Intraoral, "");
						modes = _deviceEx.AvailableModes;
					}
					else
					{
						var _device = currentPlugin as IDigitalSensor;
						if (_device != null)
						{
							_device.OpenSensor(Unified_Device_Interface.Modality.Intraoral, "");
							modes = _device.AvailableModes;
						}
					}
				}
				catch (Exception) { }
				// modes is reset for each driver, so one that throws or implements neither
				// interface reports no modes.
				if (modes != null)
				{
					if (modes.Length <= 2 && modes.Length != 0 && modes[0].Contains(_modePattern))
					{
						// The first qualifying driver is kept; a second one makes the choice
						// ambiguous, so the list is emptied and the search ends.
						if (plugins.Count == 0)
						{
							plugins.Add(plugin);
						}
						else
						{
							plugins.Clear();
							break;
						}
					}

					if (modes.Length > 2) // for Forum plugin
					{
						plugins.Clear();
						break;
					}
				}
			}
			if (plugins.Count == 1)
			{
				// The value follows the "Name,..." layout that Device reads back by taking the
				// part before the first comma.
				result = Kernel32.WritePrivateProfileString("X-ray Acquisition", "IntraoralXrayPlugin", plugins.FirstOrDefault().Name + ",DevicePlugins.MiriRex,DigitalSensor_v1, Intraoral", UserIniFile);
			}
			return result;
		}
		/// <summary>
		/// Loads and opens every scanned intraoral driver without checking the process name or
		/// keeping the instances; exceptions from loading or opening reach the caller.
		/// </summary>
		public static void OpenPlugins()
		{
			var pluginsInfo = ScanForPlugins(PluginType.Digitizer, Modality.Intraoral);

			foreach (var plugin in pluginsInfo)
			{
				var currentPlugin = OpenPlugin(plugin.InternalID.Split(new char[] { ',' })[1]);
				IDigitalSensorEx _deviceEx = currentPlugin as IDigitalSensorEx;
				if (_deviceEx != null)
				{
					_deviceEx.OpenSensorEx(plugin.InternalID.Split(new char[] { ',' })[0], Modality.Intraoral, "");
				}
				else
				{
					var _device = currentPlugin as IDigitalSensor;
					if (_device != null)
					{
						_device.OpenSensor(Unified_Device_Interface.Modality.Intraoral, "");
					}
				}
			}
		}
		private static System.Collections.Generic.IEnumerable<PluginInfo> GetPluginInfo(object plugin, string assemblyName)	
		{
			// The extended interface is preferred; a plugin with neither interface yields null,
			// which ScanForPlugins skips.
			var pluginEx = plugin as IPluginEx;
			if (pluginEx != null)
			{ 
				// Select is deferred, so the PluginInfo objects are built only when the caller
				// enumerates them, which ScanForPlugins does inside its try.
				return pluginEx.PluginInformationEx.Select(pi => new PluginInfo(pi));
			}

			var pluginV1 = plugin as IPlugin;
			if (pluginV1 != null)
			{
				return pluginV1.PluginInformation.Select(pi => new PluginInfo(pi));
			}
			return null;
		}

		public static string GetDescription(string pluginAssembly)
		{
			// Finds the assembly by name rather than by path, and builds the type name with the
			// same format that OpenPlugin uses.
			var plugin = (IPlugin)Activator.CreateInstance(pluginAssembly, string.Format(PluginTypeFormatString, pluginAssembly)).Unwrap();
			return plugin.Description;
		}

		public static PluginInfo[] GetPluginInformation(string pluginAssembly)
		{
			var plugin = Activator.CreateInstance(pluginAssembly, string.Format(PluginTypeFormatString, pluginAssembly)).Unwrap();

			return GetPluginInfo(plugin, pluginAssembly).ToArray();
		}
	}
}
