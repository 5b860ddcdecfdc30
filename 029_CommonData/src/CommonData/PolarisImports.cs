/*
 * Declares the managed side of two native sensor libraries: Polaris.dll for the main API and
 * Direct.dll for extended image, register and file-transfer calls. It also declares the Kernel32
 * calls that change where those DLLs are looked up, plus the structs, enums-in-use and callback
 * delegates that cross that boundary. The struct layouts must line up field by field with the
 * native side. APIInitialize is the call that registers the four callback delegates and takes a
 * licensee and license pair, which the License table supplies. The nested Settings class reads
 * configuration from polaris.xml, or else an encoded polaris.dat, under the common application
 * data folder, and reads a JSON lock file. SensorList, License and ModelId are static, so one copy
 * is shared by the whole process.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml;

namespace CommonData
{
    /// <summary>
    /// Holds only static members, constants and nested types, apart from the per-instance Reserved
    /// buffer.
    /// </summary>
    public class PolarisImports
    {

        /// <summary>
        /// Sets the inline character count for every ByValTStr string in PolarisSensor,
        /// PolarisSensorInfo and ImageInfoRes. The marshaller keeps one slot for the terminator, so
        /// at most 255 characters cross. Changing the value changes those struct sizes, and they
        /// would no longer match the native layout.
        /// </summary>
        public const int MaxKKS_StringLength = 256;
        /// <summary>
        /// Relative folder fragments that are joined onto other roots; each ends in a backslash
        /// because some joins are plain string concatenation.
        /// </summary>
        public const string PolarisPath = @"JalroTra\Polaris\";
        public const string PolarisAgentPath = @"JalroTra\PolarisAgent\";
        /// <summary>
        /// Joined under CommonApplicationData by GetLockInfo to locate the PolarisLock file.
        /// </summary>
        public const string PolarisDataPath = @"JalroTra Jallador\Polaris\";
        /// <summary>
        /// The base for DefaultCalibrationPath and DefaultPolarisConfigPath. Its trailing backslash
        /// is what keeps the segments apart when "Polaris\" is concatenated onto it.
        /// </summary>
        public const string CompanyDataPath = @"JalroTra Jallador\";

        /// <summary>
        /// Inline size of each AuthenticateLicense string field, so each field carries at most 10
        /// characters plus the terminator.
        /// </summary>
        public const int _authenticationKKS_StringLength = 11;

        /// <summary>
        /// These brand strings are what the _brand array is built from.
        /// </summary>
        public static readonly string JalroTraBrand = "JalroTra";
        public static readonly string SydaviaBrand = "SYDAVIA";
        /// <summary>
        /// Brand order here is Sydavia first, then JalroTra.
        /// </summary>
        public static string[] _brand = { PolarisImports.SydaviaBrand, PolarisImports.JalroTraBrand };
        /// <summary>
        /// Starts as an empty array rather than null, so Length and foreach work before any
        /// enumeration has stored sensors. Any code can replace it through the public setter.
        /// </summary>
        public static PolarisSensor[] SensorList { get; set; } = new PolarisSensor[0];
        public byte[] Reserved = new byte[256];

        /// <summary>
        /// DllImport resolves these names through the process DLL search path at the first call
        /// into each library. That path is what the AddDllDirectory, SetDllDirectory and
        /// SetDefaultDllDirectories imports below can alter, so those must run before the first
        /// sensor call.
        /// </summary>
        private const string APIDirect = "Direct.dll";
        private const string API = "Polaris.dll";

        //作用：添加DLL搜索路径。目的：自动搜索依赖项
        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern IntPtr AddDllDirectory([MarshalAs(UnmanagedType.LPWStr)] string path);

        //作用：设置DLL搜索路径。目的：自动搜索依赖项
        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int SetDllDirectory([MarshalAs(UnmanagedType.LPWStr)] string path);

        //作用：设置进程默认的DLL搜索路径
        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetDefaultDllDirectories(uint dirFlag);

        //作用：初始化API库，创建内部数据结构，并发现连接的传感器
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode APIInitialize([MarshalAs(UnmanagedType.FunctionPtr)]DetectorEventCallback statusEventCb, StateChangeCallback stateEventCb, ErrorEventCallback errorEventCb, LogCallback logEventCb, string calibrationPath, string licensee, string license);

        //作用：释放API库所使用的资源
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode APIRelease();

        //作用：枚举传感器
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode EnumerateSensors([Out] PolarisSensor[] sensorList, out int count);

        //作用：检索连接的传感器数量
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorCount(out int count);

        //作用：检索将由传感器生成的图像的维度和预计大小
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetImageDimension(ulong deviceId, ref int width, ref int height, BinningMode binningMode);

        //作用：获取传感器状态
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorState(ulong deviceId, out DetectorState state);

        //作用：关闭传感器
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode DisarmSensor(ulong deviceId);

        //作用：中止命令（软件交换）。尤其可以将传感器放入空闲状态
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode AbortCommand(ulong deviceId);

        //作用：终止API并释放其所有资源
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode APIExit();

        //作用：清除传感器的错误状态
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode ErrorRecover(ulong deviceId);

        //作用：获取传感器的详细信息
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorInfo(ulong deviceId, out PolarisSensorInfo sensorInfo);

        //作用：获取传感器的详细信息
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorInfoRes(ulong deviceId, out PolarisSensorInfoRes sensorInfoRes);

        //作用：获取最后喜爱策那个传感器图像所需的全面信息
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetImageInfoRes(ulong deviceId, out ImageInfoRes imageInfoRes);

        //作用：采集图像
        //参数：正常工作流程就是采集图像，采集前先闪烁传感器LED
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode ArmSensor(ulong deviceId);

        //作用：从缓冲区获取图像
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetImage16(ulong deviceId, ushort[] image, out ImageInfo imageInfo, BinningMode binningMode, double gammaFactor, uint[] histogram);

        /// <summary>
        /// Strings here marshal with the DllImport default character set, which is ANSI, not
        /// UTF-16.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode CreateSimulator(ushort productId, string serialNumber);

        /// <summary>
        /// Takes the same product id and serial number pair that CreateSimulator was given.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode RemoveSimulator(ushort productId, string serialNumber);

        /// <summary>
        /// A bool out parameter marshals by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode IsSimulator(ulong deviceId, out bool simulator);

        /// <summary>
        /// Returns the last error as plain ints. The ErrorEventCallback delegate receives the same
        /// kind of event typed as ExceptionType and ErrorCode.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetLastErrorEvent(ulong deviceId, out int exceptionType, out int exceptionCode);

        /// <summary>
        /// Returns the event and its parameter as plain ints. DetectorEventCallback types the event
        /// as DetectorEvent.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetLastStatusEvent(ulong deviceId, out int detectorEvent, out int param);

        /// <summary>
        /// Fills the same nine-short PositionInfo block that ImageInfoEx embeds.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetPosition(ulong deviceId, out PositionInfo pos);

        /// <summary>
        /// Uses 32-bit ints for current, voltage, temperature and the three three-axis readings,
        /// whereas ImageSmartInfo carries the motion axes as shorts and the rest as uints.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorHealthInformation(ulong deviceId, out PolarisSensorHealthInfo healthInfo);

        /// <summary>
        /// Fills ImageSmartInfo, which combines counters, dose, electrical readings, defect counts
        /// and motion values in one block.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetImageSmartInformation(ulong deviceId, out ImageSmartInfo imageSmartInfo);

        /// <summary>
        /// Goes to Direct.dll. The parameter is ref, not out, so the current value is passed in as
        /// well as read back; give it a defined value before the call.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorTemperature(ulong deviceId, ref int temperature);

        /// <summary>
        /// Same ref in-out convention as GetSensorTemperature.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorCurrent(ulong deviceId, ref int current);

        /// <summary>
        /// Same ref in-out convention as GetSensorTemperature.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetSensorVoltage(ulong deviceId, ref int voltage);

        //作用：采集图像
        //参数：正常工作流程就是采集图像，采集前先闪烁传感器LED
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode ArmSensorEx(ulong deviceId, SensorSignal pattern = SensorSignal.SENSOR);

        //作用：从缓冲区获取图像
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetImageEx16(ulong deviceId, ushort[] image, out ImageInfoEx imageInfo, RequestedImage requestedImage, BinningMode binningMode, double gammaFactor, uint[] histogram, string[] fileNames = null, int size = 0);

        //作用：检索将由传感器生成的图像的维度和预计大小
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetImageDimensionEx(ulong deviceId, ref int width, ref int height, BinningMode binningMode, RequestedImage reqImage);

        /// <summary>
        /// The length is passed separately from the array as a 64-bit value, so it has to agree
        /// with the number of bytes actually supplied in data.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode SetReg(ulong deviceId, RegisterTarget registerTarget, byte address, byte[] data, ulong length);

        /// <summary>
        /// [Out] marks data as a buffer the native side fills. The caller allocates it with at
        /// least length bytes before the call.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetReg(ulong deviceId, RegisterTarget registerTarget, byte address, [Out] byte[] data, ulong length);

        /// <summary>
        /// Reports a 16-bit CRC for one FileType stored on the sensor.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode GetCRC(ulong deviceId, FileType fileType, out ushort crc);

        /// <summary>
        /// Takes the file type as a plain int rather than the FileType enum that GetCRC uses. The
        /// CRC values travel as a ushort array.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode Upload(ulong deviceId, int fileType, byte[] data, ulong length, ushort[] crc);

        /// <summary>
        /// Same parameter shape as Upload: an int file type, a byte buffer with an explicit length,
        /// and a ushort CRC array.
        /// </summary>
        [DllImport(APIDirect, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode Download(ulong deviceId, int fileType, byte[] data, ulong length, ushort[] crc);

        /// <summary>
        /// Lives in Polaris.dll but has the same parameter shape as GetImageDimension.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode NIMF_GetImageSize(ulong deviceId, ref int width, ref int height, BinningMode binningMode);

        /// <summary>
        /// Unlike GetImage16, this takes a RequestedImage selector, as the Ex calls in Direct.dll
        /// do, and has no gamma or histogram arguments.
        /// </summary>
        [DllImport(API, CallingConvention = CallingConvention.StdCall)]
        public static extern ErrorCode NIMF_GetImage(ulong deviceId, RequestedImage requestedImage, ushort[] image, out ImageInfo imageInfo, BinningMode binningMode);

        /// <summary>
        /// A plain pair of licensee and license text, the two strings APIInitialize expects.
        /// </summary>
        public class LicenseInfo
        {
            public string Licensee;
            public string License;
        }

        /// <summary>
        /// The setter swaps the whole table for every user in the process; it does not merge
        /// entries.
        /// </summary>
        public static IDictionary<string, LicenseInfo> License
        {
            get { return _license; }
            set { _license = value; }
        }

        /// <summary>
        /// Licensee and license strings that the _license table pairs up. Each pair is meant to be
        /// passed together to APIInitialize.
        /// </summary>
        public static readonly string LicenseeSydavia = "SYDAVIASensors";
        public static readonly string LicenseSydaviaOnly = "<LICENSE_SYDAVIA_ONLY>";

        public static readonly string LicenseSydavia = "<LICENSE_SYDAVIA>";

        public static readonly string LicenseeJalrotra = "JalroTraSensors";
        public static readonly string LicenseJalrotra = "<LICENSE_JALROTRA>";

        public static readonly string LicenseeMaintenance = "MAINTENANCE";
        public static readonly string LicenseMaintenance = "<LICENSE_MAINTENANCE>";

        public static readonly string LicenseeAll = "ALLSensors";

        public static readonly string LicenseAll = "<LICENSE_ALL>";

        /// <summary>
        /// Keys are display names, not brand strings. "All Sensors" pairs the Sydavia licensee
        /// with LicenseSydavia, while "Sydavia" uses LicenseSydaviaOnly.
        /// </summary>
        static IDictionary<string, LicenseInfo> _license = new Dictionary<string, LicenseInfo>() { { "Sydavia", new LicenseInfo() { Licensee = LicenseeSydavia, License = LicenseSydaviaOnly } }, { "JalroTra", new LicenseInfo() { Licensee = LicenseeJalrotra, License = LicenseJalrotra } }, { "All Sensors", new LicenseInfo() { Licensee = LicenseeSydavia, License = LicenseSydavia } }, { "Maintenance", new LicenseInfo() { Licensee = LicenseeMaintenance, License = LicenseMaintenance } } };


        /// <summary>
        /// Evaluated once, during type initialization. With common application data at
        /// C:\ProgramData, the result is C:\ProgramData\ followed by CompanyDataPath.
        /// </summary>
        public static readonly string DefaultCalibrationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyDataPath);

        /// <summary>
        /// The folder that Settings searches for polaris.xml and polaris.dat. It is built by string
        /// concatenation onto CompanyDataPath, which is why that constant keeps its trailing
        /// backslash.
        /// </summary>
        public static readonly string DefaultPolarisConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyDataPath + @"Polaris\");

        /// <summary>
        /// Maps three ProductId values to fixed identifier strings. Indexing with any other
        /// ProductId throws KeyNotFoundException, so use TryGetValue for ids that are not known
        /// ahead of time.
        /// </summary>
        public static IDictionary<ProductId, string> ModelId = new Dictionary<ProductId, string>() { { ProductId.SYDAVIA, "f3c1ee19-6b08-4ec2-9a09-0f02b5776487" }, { ProductId.KAVOS1, "7bd704bb-0d16-4121-94c9-c85953f3840c" }, { ProductId.KAVOS2, "fca387f7-ec16-4a27-8c43-6af4a693038a" } };

        /// <summary>
        /// Each getter reloads and parses the configuration file through GetXMLDoc on every call;
        /// nothing is cached between calls.
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// xmlNode is an XPath expression evaluated from the root element, so a path such as
            /// "Section/Param" also works. Returns the InnerText of the first match. Returns an
            /// empty string when no file loads, when the node is missing, or when the XPath throws;
            /// the exception is only printed.
            /// </summary>
            public static string GetSetting(string xmlNode)
            {
                string text = string.Empty;
                try
                {
                    text = GetXMLDoc()?.DocumentElement?.SelectSingleNode(xmlNode)?.InnerText ?? string.Empty;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                return text;
            }

            /// <summary>
            /// The second lookup runs relative to the node found by the first, so paramName is
            /// resolved inside xmlNode. When either node is missing, the null-conditional chain
            /// leaves text as null; when no document loads, the result stays the empty string.
            /// </summary>
            public static string GetSetting(string xmlNode, string paramName)
            {
                string text = string.Empty;
                try
                {
                    XmlDocument xMLDoc = GetXMLDoc();
                    if (xMLDoc != null)
                    {
                        XmlElement documentElement = xMLDoc.DocumentElement;
                        if (documentElement != null)
                        {
                            text = documentElement?.SelectSingleNode(xmlNode)?.SelectSingleNode(paramName)?.InnerText;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                return text;
            }

            /// <summary>
            /// Reads only under HKEY_LOCAL_MACHINE. The as-string cast turns a missing value, or a
            /// non-string value such as a DWORD, into null, and defaultValue is returned in that
            /// case. The key is closed on both the success path and the exception path.
            /// </summary>
            public static string GetRegKeyValue(string keyName, string valueName, string defaultValue)
            {
                Microsoft.Win32.RegistryKey registryKey = null;
                try
                {
                    registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
                    if (registryKey == null)
                    {
                        return defaultValue;
                    }
                    string text = registryKey.GetValue(valueName) as string;
                    registryKey.Close();
                    return text ?? defaultValue;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    registryKey?.Close();
                    return defaultValue;
                }
            }

            /// <summary>
            /// Matches element names directly instead of using XPath. It scans only the root's
            /// direct children and stops at the first section whose name matches, even if that
            /// section lacks paramName. For example, with two A sections where only the second has
            /// p, GetSettings("A","p") returns an empty string. Exceptions are swallowed without
            /// output.
            /// </summary>
            public static string GetSettings(string xmlNode, string paramName)
            {
                XmlDocument xmlDocument = new XmlDocument();
                string text = string.Empty;
                try
                {
                    xmlDocument = GetXMLDoc();
                    if (xmlDocument != null)
                    {
                        foreach (XmlNode sectionNode in xmlDocument.DocumentElement)
                        {
                            if (sectionNode.Name == xmlNode)
                            {
                                foreach (XmlNode paramNode in sectionNode.ChildNodes)
                                {
                                    if (paramNode.Name == paramName)
                                    {
                                        text = paramNode.InnerText;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                return text;
            }
            /// <summary>
            /// Prefers polaris.xml as plain XML, and falls back to polaris.dat only when the XML
            /// file is absent. When neither file exists it returns an empty XmlDocument, not null,
            /// so DocumentElement is null and callers guard against that. It returns null only when
            /// reading or parsing throws.
            /// </summary>
            public static XmlDocument GetXMLDoc()
            {
                XmlDocument xmlDocument = null;
                try
                {
                    xmlDocument = new XmlDocument();
                    string path = Path.Combine(DefaultPolarisConfigPath, "polaris.xml");
                    string text = Path.Combine(DefaultPolarisConfigPath, "polaris.dat");
                    if (System.IO.File.Exists(path))
                    {
                        xmlDocument.Load(path);
                    }
                    else if (System.IO.File.Exists(text))
                    {
                        byte[] bytes = System.IO.File.ReadAllBytes(text);
                        // Transforms the bytes in place. SaveXMLDoc applies the same call to
                        // encode, so the code relies on this transform being its own inverse.
                        new Authentication.Authentication().DataEncryptDecrypt(bytes);
                        System.Text.Encoding.Default.GetString(bytes, 0, bytes.Length);
                        MemoryStream memoryStream = new MemoryStream(bytes);
                        memoryStream.Flush();
                        memoryStream.Position = 0L;
                        xmlDocument.Load(memoryStream);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    xmlDocument = null;
                }
                return xmlDocument;
            }

            /// <summary>
            /// Writes back to whichever file GetXMLDoc would read, with the same preference for the
            /// XML file. If neither file exists, nothing is written and the document is dropped
            /// without an error.
            /// </summary>
            public static void SaveXMLDoc(XmlDocument doc)
            {
                try
                {
                    string path = Path.Combine(DefaultPolarisConfigPath, "polaris.xml");
                    string text = Path.Combine(DefaultPolarisConfigPath, "polaris.dat");
                    if (System.IO.File.Exists(path))
                    {
                        doc.Save(path);
                    }
                    else if (System.IO.File.Exists(text))
                    {
                        // The .dat form stores InnerXml encoded with the system default code page
                        // before the byte transform is applied.
                        byte[] array = System.Text.Encoding.Default.GetBytes(doc.InnerXml);
                        new Authentication.Authentication().DataEncryptDecrypt(array);
                        System.IO.File.WriteAllBytes(Path.Combine(DefaultPolarisConfigPath, "polaris.dat"), array);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }

            /// <summary>
            /// Reads only the first line of the lock file and parses it as a flat JSON object of
            /// string keys and values. For example, {"a":"1","b":"2"} gives two entries. Returns
            /// null when the file is missing or empty, or when the JSON fails to parse.
            /// </summary>
            public static IDictionary<string, string> GetLockInfo()
            {
                IDictionary<string, string> result = null;

                string lockFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PolarisDataPath, "PolarisLock");
                try
                {
                    // FileShare.ReadWrite lets the file open while another handle still holds it
                    // open for writing.
                    using (FileStream stream = new FileStream(lockFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            if (!reader.EndOfStream)
                            {
                                result = Newtonsoft.Json.JsonConvert.DeserializeObject<IDictionary<string, string>>(reader.ReadLine());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// A managed record with a settable property for each PolarisSensor field. It is not
        /// marshalled itself.
        /// </summary>
        public class Sensor
        {
            public ulong SensorID { get; set; }
            public string Name { get; set; }
            public string SerialNumber { get; set; }
            public ProductId ProductID { get; set; }
            public DetectorState State { get; set; }
        }

        /// <summary>
        /// Its strings carry no ByValTStr attribute. If the class were marshalled, they would go as
        /// pointers rather than inline buffers, unlike those in PolarisSensorInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]

        public class VersionInfo
        {
            public string ManufacturerName;
            public string ModelName;
            public string SerialNumber;
            public string HardwareVersion;
            public string FirmwareVersion;
            public string DriverVersion;
            public string LibraryVersion;
            public string APIVersion;
            public bool GestureCap;
        }

        /// <summary>
        /// Five inline 11-character fields laid out back to back, each truncated to 10 characters
        /// on the way to native code.
        /// </summary>
        public struct AuthenticateLicense
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _authenticationKKS_StringLength)]
            public string licensee;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _authenticationKKS_StringLength)]
            public string applicationChallenge;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _authenticationKKS_StringLength)]
            public string reply;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _authenticationKKS_StringLength)]
            public string challenge;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = _authenticationKKS_StringLength)]
            public string applicationReply;
        }

        /// <summary>
        /// Native code keeps the function pointer made from this delegate. The managed delegate
        /// instance therefore has to stay referenced for as long as callbacks can arrive; otherwise
        /// the garbage collector may collect it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DetectorEventCallback(ulong deviceId, DetectorEvent statusEvent, int param);

        /// <summary>
        /// Delivers the error already typed as ExceptionType and ErrorCode, which GetLastErrorEvent
        /// returns as ints.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ErrorEventCallback(ulong deviceId, ExceptionType errorEvent, ErrorCode errorCode);

        /// <summary>
        /// Pairs a pixel buffer with its metadata for use on the managed side.
        /// </summary>
        public struct Image
        {
            [MarshalAs(UnmanagedType.LPStruct)] public ImageInfo info;
            public ushort[] data;
        }


        /// <summary>
        /// C# structs default to sequential layout, so field order is the native order. An image
        /// with Width 1000 and Height 1500 holds 1,500,000 ushort pixels, which is 3,000,000 bytes.
        /// </summary>
        public struct ImageInfo
        {
            public BinningMode BinMode;
            public int PixelSpacingX;
            public int PixelSpacingY;
            public int Width;
            public int Height;
            public int IntegrationTime;
            public int Dose;
        }

        /// <summary>
        /// Embeds ImageInfo first, so an ImageInfoEx starts with the same bytes as a plain
        /// ImageInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ImageInfoEx
        {
            [MarshalAs(UnmanagedType.Struct)] public ImageInfo imageInfo;
            /// <summary>
            /// Private and unread here, but it occupies its slot in the layout; removing it would
            /// shift positionInfo and the three ushort fields.
            /// </summary>
            private readonly TriggerMode triggerMode;
            [MarshalAs(UnmanagedType.Struct)] public PositionInfo positionInfo;
            public ushort kV;
            public ushort mA;
            public ushort ms;
        }

        /// <summary>
        /// The result struct of GetImageInfoRes. It uses the same 256-character string limit as the
        /// sensor structs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ImageInfoRes
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)]
            public string SerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)]
            public string DateTime_it;
            public TriggerMode TriggerMode;
            /// <summary>
            /// U1 makes each bool one byte. The default 4-byte BOOL marshalling would move
            /// CRC_exposedimage to a different offset.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool FFCApplied;
            [MarshalAs(UnmanagedType.U1)]
            public bool DPCApplied;
            public uint CRC_exposedimage;
        }

        /// <summary>
        /// Default packing aligns TotalDose to 8 bytes. The three uints before it end at offset 12,
        /// so 4 padding bytes follow and TotalDose starts at offset 16.
        /// </summary>
        public struct ImageSmartInfo
        {
            public uint ExposuresSinceCalibration;
            public uint ExposuresSinceManufacture;
            public uint ConnectionCycles;
            public ulong TotalDose;
            public uint Dose;
            public uint Current;
            public uint Voltage;
            public uint Temperature;
            public uint DefectPixelCount;
            public uint DefectColumnCount;
            public uint DefectRowCount;
            public short Acceleration_x;
            public short Acceleration_y;
            public short Acceleration_z;
            public short Gyro_x;
            public short Gyro_y;
            public short Gyro_z;
            public short MagneticField_x;
            public short MagneticField_y;
            public short MagneticField_z;
        }

        /// <summary>
        /// Both strings arrive as ANSI char pointers and are converted to managed strings for the
        /// duration of the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LogCallback(ulong deviceId, [MarshalAs(UnmanagedType.LPStr)] string timeStamp, [MarshalAs(UnmanagedType.LPStr)] string logMessage);

        /// <summary>
        /// Default struct marshalling is ANSI, so each ByValTStr field is 256 inline bytes after
        /// the 8-byte SensorId. EnumerateSensors fills a caller-allocated array of these structs;
        /// GetSensorCount gives a count that can size it.
        /// </summary>
        public struct PolarisSensor
        {
            public ulong SensorId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string ModelName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string SerialNumber;
            public ProductId ProductId;
            public DetectorState DetectorState;
        }

        /// <summary>
        /// Twelve 32-bit fields in sequence, 48 bytes in total, filled by
        /// GetSensorHealthInformation.
        /// </summary>
        public struct PolarisSensorHealthInfo
        {
            public int Current;
            public int Voltage;
            public int Temperature;
            public int Acceleration_x;
            public int Acceleration_y;
            public int Acceleration_z;
            public int Gyro_x;
            public int Gyro_y;
            public int Gyro_z;
            public int MagneticField_x;
            public int MagneticField_y;
            public int MagneticField_z;
        }

        /// <summary>
        /// Versions and dates come back as fixed 256-character strings, not as numeric or date
        /// types. The ints between the strings fix the offsets of every field after them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PolarisSensorInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string HardwareVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string FirmwareVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string DriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string LibraryVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string APIVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string ManufacturerName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string ModelName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string SerialNumber;
            public int VendorID;
            public int ProductID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string ManufactureDate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string CalibrationDate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string CalibrationSite;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string CalibrationSystem;
            public int CalibrationCounter;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxKKS_StringLength)] public string ActivationDate;
            public int ExposuresSinceCalibration;
            public int ExposuresSinceManufacture;
            public int PixelSpacingX;
            public int PixelSpacingY;
            public int Width;
            public int Height;
        }

        /// <summary>
        /// Following default alignment, the three uints occupy offsets 0 to 11, TotalDose starts at
        /// 16, and ConnectionCycles at 24. The struct pads out to 32 bytes.
        /// </summary>
        public struct PolarisSensorInfoRes
        {
            public uint DefectPixelCount;
            public uint DefectColumnCount;
            public uint DefectRowCount;
            public ulong TotalDose;
            public uint ConnectionCycles;
        }

        /// <summary>
        /// Nine 16-bit fields, 18 bytes in total. ImageInfoEx embeds this struct, and GetPosition
        /// also returns it.
        /// </summary>
        public struct PositionInfo
        {
            public short ax;
            public short ay;
            public short az;
            public short gx;
            public short gy;
            public short gz;
            public short mx;
            public short my;
            public short mz;
        }

        /// <summary>
        /// Like the other callback delegates, this must stay referenced while the native library
        /// can still call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void StateChangeCallback(ulong deviceId, DetectorState stateEvent);
    }
}
