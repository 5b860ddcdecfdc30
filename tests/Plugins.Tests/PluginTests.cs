using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RalraTra.Unified_Device_Interface;
using RalraTra.Unified_Device_Interface.v1;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The plug-ins as the imaging host loads them, from the folder that holds the hub and its
    /// drivers (the console runner's folder). They share the user INI file, so they run one by one.
    /// </summary>
    [Collection("user ini")]
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// This is the folder of the running executable, where the hub and its driver assemblies
        /// sit beside it.
        /// </summary>
        static readonly string Folder = Application.StartupPath;
        static readonly string UserIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalraTra", "SYDAVIA_User.ini");
        /// <summary>
        /// xUnit builds a new instance per test, so each test saves the INI first. Null means there
        /// was none, and Dispose then deletes the file.
        /// </summary>
        readonly string _savedIni = File.Exists(UserIni) ? File.ReadAllText(UserIni) : null;

        public void Dispose()
        {
            if (_savedIni == null) File.Delete(UserIni); else File.WriteAllText(UserIni, _savedIni);
        }

        static IDigitalSensorEx LoadHub()
        {
            var assembly = Assembly.LoadFrom(Path.Combine(Folder, "DevicePlugins.MiriRex.dll"));
            return (IDigitalSensorEx)Activator.CreateInstance(assembly.GetType("RalraTra.DevicePlugins.MiriRex.Device"));
        }

        static void WriteDefault(string driverName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UserIni));
            // The entry is the driver name, then the plug-in assembly, the interface version and
            // the modality.
            File.WriteAllText(UserIni, "[X-ray Acquisition]\r\nIntraoralXrayPlugin=" + driverName + ",DevicePlugins.MiriRex,DigitalSensor_v1, Intraoral\r\n");
        }

        [Fact]
        public void HubListsDriversBesideItAndKeepsTheUserDefault()
        {
            WriteDefault("GXS-700 Sensor");
            var before = File.ReadAllText(UserIni);

            var drivers = LoadHub().PluginInformationEx;

            // The first entry is the same whichever driver the user default names. The full list
            // is compared without regard to order.
            Assert.Equal("SYDAVIA Titanium Sensor", drivers[0].Name);
            var polaris = Path.Combine(Folder, "DevicePlugins.PolarisSensors.dl");
            // An InternalID is a prefix, a comma and the driver assembly's path. The JalsaRen
            // driver has an empty prefix.
            var expected = new[]
            {
                "SYDAVIA Titanium Sensor|SYDAVIA," + polaris,
                "JalroTra IXS Sensor|JalroTra," + polaris,
                "GXS-700 Sensor|," + Path.Combine(Folder, "DevicePlugins.JalsaRen.dl")
            };
            Assert.Equal(expected.OrderBy(s => s), drivers.Select(d => d.Name + "|" + d.InternalID).OrderBy(s => s));
            Assert.All(drivers, d => Assert.Equal("DevicePlugins.MiriRex", d.Assembly));
            Assert.All(drivers, d => Assert.Equal(Modality.Intraoral, d.Modality));
            // Listing drivers must not rewrite the user's INI.
            Assert.Equal(before, File.ReadAllText(UserIni));
        }

        [Fact]
        public void HubWithAnUnknownDefaultStillListsAndLeavesTheIniWhenNoSensorAnswers()
        {
            WriteDefault("Retired Sensor");
            var before = File.ReadAllText(UserIni);

            var drivers = LoadHub().PluginInformationEx;

            // A default naming no listed driver neither removes nor adds an entry.
            Assert.Equal(3, drivers.Length);
            Assert.Equal(before, File.ReadAllText(UserIni));
        }

        [Fact]
        public void PluginsSendTheHostToPluginInformationEx()
        {
            var hub = LoadHub();
            var polaris = (IPlugin)Activator.CreateInstance(Assembly.LoadFrom(Path.Combine(Folder, "DevicePlugins.PolarisSensors.dl"))
                .GetType("RalraTra.DevicePlugins.PolarisSensors.Device"));

            foreach (var plugin in new IPlugin[] { hub, polaris })
            {
                // Both plug-ins reject the old property with the same message, which directs the
                // host to PluginInformationEx.
                var e = Assert.Throws<NotImplementedException>(() => plugin.PluginInformation);
                Assert.Equal("This plug-in lists its devices through IPluginEx.PluginInformationEx.", e.Message);
            }
        }

        [Fact]
        public void JalsaRenModeCanBeChosenBeforeSensorsAreListed()
        {
            WriteDefault("GXS-700 Sensor");
            var hub = LoadHub();
            hub.OpenSensorEx(hub.PluginInformationEx.Single(d => d.Name == "GXS-700 Sensor").InternalID, Modality.Intraoral, string.Empty);

            // A mode can be set and read back with no sensor attached. The missing sensor is only
            // reported when an image is awaited.
            hub.CurrentMode = "High Resolution Mode";

            Assert.Equal("High Resolution Mode", hub.CurrentMode);
            var e = Assert.Throws<Exception>(() => hub.WaitForImage());
            Assert.Equal("No Sensors Found.", e.Message);
        }

        [Fact]
        public void HostOpensTheUserDefaultAndJalsaRenConfigurationReturnsTheChosenFolder()
        {
            WriteDefault("GXS-700 Sensor");
            var folder = Path.Combine(Path.GetTempPath(), "GXS700_CorrectionFiles");

            Assert.Contains("Configuration: " + folder, RunHostExample(folder, accept: true));
            Assert.Contains("Configuration cancelled.", RunHostExample(folder, accept: false));
        }

        /// <summary>
        /// Runs the host example with --configure, so that it opens the user's default driver, and
        /// answers the configuration dialog: types the folder, then presses OK or Cancel. Any
        /// window still open after 30 s is closed.
        /// </summary>
        static string RunHostExample(string folder, bool accept)
        {
            var output = new StringWriter();
            var console = Console.Out;
            var deadline = DateTime.UtcNow.AddSeconds(30);
            // This is a Windows Forms timer. Its ticks are pumped by the modal loop of the dialog
            // the host opens on this thread, so the handler can reach that dialog while Main is
            // still running.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The dialog is matched by type name and counts only once it is visible.
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ConfigurationDialog" && f.Visible);
                if (dialog != null)
                {
                    // The timer is stopped before clicking, so the dialog is answered only once.
                    timer.Stop();
                    dialog.Controls.OfType<TextBox>().Single().Text = folder;
                    ((Button)(accept ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
                }
                else if (DateTime.UtcNow > deadline)
                {
                    timer.Stop();
                    // OpenForms is copied first, because closing a form removes it from that
                    // collection.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
                }
            };
            timer.Start();
            // Output is captured only after the timer has started. It is restored in finally, so a
            // failed assertion does not leave the console redirected.
            Console.SetOut(output);
            try
            {
                // Main returns 0 whether the dialog is accepted or cancelled.
                Assert.Equal(0, DeviceHostExample.Program.Main(new[] { "--configure" }));
            }
            finally
            {
                Console.SetOut(console);
                timer.Dispose();
            }
            return output.ToString();
        }
    }
}
