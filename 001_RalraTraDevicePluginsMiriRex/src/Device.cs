/*
 * Wraps one intraoral sensor driver loaded at run time and forwards the sensor, mode and
 * configuration calls to it. OpenSensorEx takes a "brand,path" string, loads the driver through
 * PluginScanner.OpenPlugin and keeps it through either the extended or the basic sensor interface.
 * The forwarding members then call whichever reference is set. The acquisition status flags and
 * the plugin path are static, so every Device instance shares them, and WaitForImage resets the
 * flags. PluginInformationEx scans the plugin folder, checks or rewrites the default intraoral
 * plugin entry in the user ini file, and returns the scanned list.
 */
using System;
using RalraTra.Unified_Device_Interface;
using System.Diagnostics;
using RalraTra.Unified_Device_Interface.v1;
using RalraTra.DevicePlugins.MiriRex.Properties;


namespace RalraTra.DevicePlugins.MiriRex
{

  public class Device : System.Windows.Forms.NativeWindow, IDigitalSensorEx, IDigitalSensor, IPreview, IMultipleDeviceModes, IPluginEx, IPlugin
  {
	/// <summary>
	/// Brand tokens looked for in the brand part of the plugin string; ScanForPlugins uses only the
	/// first two when it builds InternalID.
	/// </summary>
	public static readonly string JalroTraBrand = "JalroTra";
	public static readonly string SydaviaBrand = "SYDAVIA";
	public static readonly string GendexBrand = "Gendex";
	/// <summary>
	/// Static, so an OpenSensorEx call on any instance overwrites the path stored by the one before
	/// it.
	/// </summary>
	private static string _pluginPath = string.Empty;

    public static readonly string JalroTraFusion = "JalroTraFusion";
    public static readonly string JalroTraPolaris = "JalroTraPolaris";
    public static readonly string SYDAVIAFusion = "SYDAVIAFusion";
    public static readonly string SYDAVIAPolaris = "SYDAVIAPolaris";
    public class LicenseInfo
    {

        /// <summary>
        /// These statics are initialised in textual order, so LicenseeSydavia and LicenseSydavia
        /// declared below are still null when these run.
        /// </summary>
        private static string _appLicensee = LicenseeSydavia;
        private static string _appLicense = LicenseSydavia;
		public static readonly string JalroTraBrand = "JalroTra";
        public static readonly string SydaviaBrand = "SYDAVIA";
        public static readonly string GendexBrand = "Gendex";
        /// <summary>
        /// Declared after the three brand fields, so all its entries are already set when it is
        /// initialised, with the SYDAVIA one first.
        /// </summary>
        public static string[] _brand = new[] { SydaviaBrand, JalroTraBrand, GendexBrand };

		public string Licensee;
		public string License;
		public static readonly string LicenseeSydavia = "SYDAVIASensors";
        public static readonly string LicenseSydaviaOnly = "AASZZZZZZ";
		public static readonly string LicenseSydavia = "AASAIIZZZ";
		public static readonly string LicenseeJalrotra = "JalroTraSensors";
		public static readonly string LicenseJalrotra = "ZZZeI[ZZZ";
		public static readonly string LicenseeMaintenance = "MAINTENANCE";
		public static readonly string LicenseMaintenance = "HADDJAAAA";
		public static readonly string LicenseeAll = "ALLSensors";
		public static readonly string LicenseAll = "AGGI[dZZZ";
    }

    /// <summary>
    /// The forwarding members check this field and _deviceEx for null, so with no driver loaded
    /// they return defaults or the last stored flag.
    /// </summary>
    private IDigitalSensor _device;
    /// <summary>
    /// Raw instance from OpenPlugin; OpenSensor casts it again, so OpenSensor does nothing until
    /// OpenSensorEx has loaded a driver.
    /// </summary>
    private object pluginObj;
    private IDigitalSensorEx _deviceEx;
    private enum Connected
    {
      None = 0,
      Single = 0x01,
      Multiple = 0x02
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Device"/> class.
    /// </summary>
    public Device()
    {
    }
	public bool SupportsConfiguration
	{
		get { return true; }
	}

	public bool SupportsTriggered
	{
		get
		{
			// Stays false with no driver; the extended reference is read last, so it decides the
			// result when both are set.
			bool supportsTriggered = false;
			if (_device != null)
			{
				supportsTriggered = _device.SupportsTriggered;
			}
			if (_deviceEx != null)
			{
				supportsTriggered = _deviceEx.SupportsTriggered;
			}
			return supportsTriggered;
		}
	}
    /// <summary>
    /// pluginName is either a driver path or "brand,path" as built in PluginScanner.ScanForPlugins.
    /// For example "JalroTra,C:\App\DevicePlugins.X.dl" gives brand "JalroTra" and path
    /// "C:\App\DevicePlugins.X.dl". With any other comma count the whole string is taken as the
    /// path.
    /// </summary>
    public void OpenSensorEx(string pluginName, Modality modality, string configuration)
    {
      var parts = pluginName.Split(new char[] {','});
      string brand = "";
      if (parts.Length == 2)
      {
        brand = parts[0];
        _pluginPath = parts[1];
      }
      else
      {
        _pluginPath = pluginName;
      }

      // This throws if the path cannot be loaded. A loaded driver replaces both references from
      // an earlier open.
      pluginObj = PluginScanner.OpenPlugin(_pluginPath);
      if (pluginObj != null)
      {
        Process curProcess = Process.GetCurrentProcess();
        // Cleared first so that a basic driver from an earlier open is no longer called alongside
        // a newly loaded extended one.
        _device = null;
        _deviceEx = pluginObj as IDigitalSensorEx;
        if (_deviceEx != null)
        {
          // The brand is reduced to the first brand constant it contains, tested in the order
          // written; with no match it passes unchanged, so the empty brand from a plain path stays
          // empty.
          if (brand.Contains(JalroTraBrand))
          {
            brand = JalroTraBrand;
          }
          else if (brand.Contains(SydaviaBrand))
          {
            brand = SydaviaBrand;
          }
          else if (brand.Contains(GendexBrand))
          {
            brand = GendexBrand;
          }
          // The driver is only opened when the host process is named SYDAVIA, in any letter case.
          // Otherwise it is loaded but left unopened.
          if (curProcess.ProcessName.ToUpper() == "SYDAVIA")
          {
            _deviceEx?.OpenSensorEx(brand, modality, configuration);
          }
          // Returning here keeps _device null, so after this open only the extended reference is
          // set.
          return;
        }

        // Reached only when the driver lacks the extended interface, so _deviceEx is already null
        // from the cast above.
        _device = pluginObj as IDigitalSensor;
        if (curProcess.ProcessName.ToUpper() == "SYDAVIA")
        {
          _device?.OpenSensor(modality, configuration);
        }
      }
    }

    public void OpenSensor(Modality modality, string configuration)
    {

      _device = pluginObj as IDigitalSensor;

      _device?.OpenSensor(modality, configuration);
    }

    public void InitializeSensor()
    {
    }

    /// <summary>
    /// Unlike most members, this one prefers the basic reference and calls only one of the two.
    /// </summary>
    public void WaitForImage()
    {
      try
      {
        if (_device != null)
        {
          _device.WaitForImage();
        }
        else if (_deviceEx != null)
        {
          _deviceEx.WaitForImage();
        }
        // The shared flags are reset only after the driver's wait returns; if the driver throws,
        // they keep their values.
        _hasSensorDetectedXray = false;
        _isImageReadyForTransfer = false;
        _hasHardwareErrorOccurred = false;
      }
      catch (Exception e)
      {
        // Only the message is carried over, so callers see a plain Exception without the original
        // type or stack trace.
        throw new System.Exception(e.Message);
      }
    }

    /// <summary>
    /// Static, so all instances share them; IsTriggered and IsSensorImageReady store the driver's
    /// answer here and return the stored value when no driver is loaded.
    /// </summary>
    private static bool _hasSensorDetectedXray;
    private static bool _isImageReadyForTransfer;

    public bool IsTriggered()
    {
      try
      {
        if (_device != null)
        {
          _hasSensorDetectedXray = _device.IsTriggered();
        }
        if (_deviceEx != null)
        {
          _hasSensorDetectedXray = _deviceEx.IsTriggered();
        }
      }
      catch (Exception e)
      {
        throw new Exception(e.Message);
      }

      return _hasSensorDetectedXray;
    }

    /// <summary>
    /// When set, IsSensorImageReady throws the hardware error resource text before it asks the
    /// driver; WaitForImage resets it.
    /// </summary>
    private static bool _hasHardwareErrorOccurred;

    public bool IsSensorImageReady()
    {
      try
      {
        if (_hasHardwareErrorOccurred)
        {
          throw new System.Exception(Resources.StringHardwareError);
        }

        if (_device != null)
        {
          _isImageReadyForTransfer = _device.IsSensorImageReady();
        }
        if (_deviceEx != null)
        {
          _isImageReadyForTransfer = _deviceEx.IsSensorImageReady();
        }
      }
      catch (Exception e)
      {  // for failed open/running of below driver function
        throw new System.Exception(e.Message);
      }
      return _isImageReadyForTransfer;
    }

    public ImageData GetSensorImage()
    {
      var result = default(ImageData);
      if (_device != null)
      {
        result = _device.GetSensorImage();
      }
      if (_deviceEx != null)
      {
        result = _deviceEx.GetSensorImage();
      }
      return result;
    }

    public void CancelAcquisition()
    {

      if (_device != null)
      {
        _device.CancelAcquisition();
      }
      if (_deviceEx != null)
      {
        _deviceEx.CancelAcquisition();
      }
    }

    public void CloseSensor()
    {
    }
	public bool ConfigureSensor(Modality modality, ref string configuration)
	{
		// Stays false with no driver, and configuration is then left unchanged.
		bool configured = false;

		if (_device != null)
		{
			configured = _device.ConfigureSensor(modality, ref configuration);
		}
		if (_deviceEx != null)
		{
			configured = _deviceEx.ConfigureSensor(modality, ref configuration);
		}
		return configured;
	}
	public bool SupportsMultipleModes
	{
		get { return true; }
	}

	public string[] AvailableModes
	{
		get
		{
			// Starts empty so that the length checks below pass safely when no driver is loaded.
			var modes = new System.String[] { };
			if (_device != null)
			{
				modes = _device.AvailableModes;
			}
			if (_deviceEx != null)
			{
				modes = _deviceEx.AvailableModes;
			}

			// Only lists of one or two modes whose first entry contains " - " are rewritten. Each
			// entry becomes the piece after its first separator: "A - B" gives "B", "A - B - C"
			// also gives "B", and an entry with no separator stays as it is.
			if (modes.Length <= 2 && modes.Length != 0 && modes[0].Contains(PluginScanner._modePattern))
			{
				var modeSplitterPattern = new System.Text.RegularExpressions.Regex(" - ");
				for (int i = 0; i < modes.Length; i++)
				{
					var splittedModes = modeSplitterPattern.Split(modes[i]);
					if (splittedModes.Length > 1)
					{
						modes[i] = splittedModes[1];
					}
				}
			}
			return modes;
		}
	}
	/// <summary>
	/// The getter prefers the basic reference and returns an empty string with no driver; the
	/// setter writes to every reference that is set.
	/// </summary>
	public string CurrentMode
	{
		get {

			if (_device != null)
			{
				return _device.CurrentMode;
			}
			if (_deviceEx != null)
			{
				return _deviceEx.CurrentMode;
			}
			return string.Empty;
		}
		set
		{
			if (_device != null)
			{
				_device.CurrentMode = value;
			}
			if (_deviceEx != null)
			{
				_deviceEx.CurrentMode = value;
			}
		}
	}

    public string Description
    {
      get
      {
        return "SYDAVIA Intraoral Sensors Hub";
      }
    }

    public PluginInformation[] PluginInformation
    {
      // Always throws; callers have to use PluginInformationEx.
      get { throw new NotImplementedException(Resources.StringUseIPluginEx); }
    }
    public PluginInformationEx[] PluginInformationEx
    {
      get
      {
        // Each read of this property loads every driver assembly in the startup folder again.
        var pluginsInfo = PluginScanner.ScanForPlugins(PluginType.Digitizer, Modality.Intraoral);
        var text = new System.Text.StringBuilder(1024);
        // This reads at most 1024 characters. The stored value looks like
        // "Name,DevicePlugins.MiriRex,DigitalSensor_v1, Intraoral", and only the part before the
        // first comma is compared.
        Kernel32.GetPrivateProfileString("X-ray Acquisition", "IntraoralXrayPlugin", string.Empty, text, (uint)text.Capacity, PluginScanner.UserIniFile);
        var findPlugin = false;
        try
        {
          // If the check throws, the entry is replaced with the "No Plugin" value, findPlugin
          // stays false, and the search below runs.
          findPlugin = PluginScanner.CheckDefaultPlugin(pluginsInfo, text.ToString().Split(new[] { ',' })[0]);
        }
        catch (Exception)
        {
          Kernel32.WritePrivateProfileString("X-ray Acquisition", "IntraoralXrayPlugin", "No Plugin,DevicePlugins.MiriRex,DigitalSensor_v1, Intraoral", PluginScanner.UserIniFile);
        }
        // Runs when the stored name is empty, matches no scanned driver, has a single match that
        // fails the mode check, or the check threw; any exception from the search is ignored.
        if (!findPlugin)
        {
          try
          {
            findPlugin = PluginScanner.CheckPlugins(pluginsInfo, text.ToString().Split(new[] { ',' })[0]);
          }
          catch (Exception) { }
        }
        var pluginList = new System.Collections.Generic.List<PluginInformationEx>();

        foreach (var item in pluginsInfo)
        {
          // LicenseType comes from PluginInfo.License, which is Unlicensed for drivers that offer
          // only the basic plugin interface.
          var pieItem = new PluginInformationEx
          {
            Assembly = item.Assembly,
            Modality = item.Modality,
            LicenseType = item.License,
            Name = item.Name,
            PluginType = item.PluginType,
            InternalID = item.InternalID
          };
          // Matching names are inserted at the front, so the last one scanned ends up first; all
          // other entries keep their scan order.
          if (item.Name.Contains("Titanium"))
          {
            pluginList.Insert(0, pieItem);
          }
          else
          {
            pluginList.Add(pieItem);
          }
        }
        return pluginList.ToArray();
      }
    }


    /// <summary>
    /// Get-only and never assigned, so it is always false.
    /// </summary>
    public bool SupportsPreview { get; }

    public PreviewType PreviewType
    {
      get { throw new NotImplementedException(); }
    }

    public bool IsPreviewReady()
    {
      throw new NotImplementedException();
    }

    public PreviewData GetPreviewData()
    {
      throw new NotImplementedException();
    }
  }
}
