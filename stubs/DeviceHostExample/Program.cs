// Short example of the imaging host (the host program is not in this repository). It loads the
// device plug-ins as the host does: it creates RalraTra.<name>.Device from each DevicePlugins.*.dll
// beside it and uses the intraoral sensor hub among them. It lists the hub's drivers, opens the
// user's default driver (or the one named on the command line) and, with --configure, shows that
// driver's configuration. The process is not named SYDAVIA, so the drivers load but do not open
// their sensors.
//   usage: DeviceHostExample.exe [driver name] [--configure]
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using RalraTra.Unified_Device_Interface;
using RalraTra.Unified_Device_Interface.v1;

namespace DeviceHostExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var hub = Directory.GetFiles(Application.StartupPath, "DevicePlugins.*.dll")
                .Select(path => Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(path)
                    .GetType($"RalraTra.{Path.GetFileNameWithoutExtension(path)}.Device")))
                .OfType<IDigitalSensorEx>().FirstOrDefault();
            if (hub == null)
            {
                Console.Error.WriteLine("No sensor hub in " + Application.StartupPath);
                return 1;
            }

            Console.WriteLine(hub.Description);
            var drivers = hub.PluginInformationEx;
            foreach (var driver in drivers)
            {
                var idParts = driver.InternalID.Split(',');
                Console.WriteLine($"  {driver.Name} | brand: {idParts[0]} | {idParts[idParts.Length - 1]}");
            }

            var name = args.FirstOrDefault(a => !a.StartsWith("--")) ?? UserDefault();
            Console.WriteLine("Default: " + UserDefault());
            var chosen = drivers.FirstOrDefault(d => d.Name == name);
            if (chosen == null)
            {
                Console.WriteLine("No driver chosen.");
                return 0;
            }

            hub.OpenSensorEx(chosen.InternalID, Modality.Intraoral, string.Empty);
            Console.WriteLine("Opened: " + chosen.Name);
            if (args.Contains("--configure"))
            {
                var configuration = string.Empty;
                Console.WriteLine(hub.ConfigureSensor(Modality.Intraoral, ref configuration)
                    ? "Configuration: " + configuration
                    : "Configuration cancelled.");
            }
            return 0;
        }

        /// <summary>
        /// The driver the user chose last, as the host keeps it in its user INI file.
        /// </summary>
        static string UserDefault()
        {
            var iniFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalraTra", "SYDAVIA_User.ini");
            var text = new StringBuilder(1024);
            GetPrivateProfileString("X-ray Acquisition", "IntraoralXrayPlugin", string.Empty, text, (uint)text.Capacity, iniFile);
            return text.ToString().Split(',')[0];
        }

        [DllImport("kernel32.dll")]
        static extern uint GetPrivateProfileString(string appName, string keyName, string defString, StringBuilder retString, uint nSize, string fileName);
    }
}
