/*
 * Loads the vendor library by full path the first time any member of the class is touched, then
 * turns each named export into a typed delegate field. The work runs in the static constructor, so
 * a failed load reaches callers as a TypeInitializationException wrapping the
 * DllNotFoundException. After that the class stays unusable for the rest of the process. Callers
 * must check a delegate for null before invoking it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    /// <summary>
    /// The vendor's Polaris API, bound once from the library installed under
    /// %ProgramFiles%\JalroTra\Polaris. An export the library lacks stays null.
    /// </summary>
    public static class PolarisImports
    {
        /// <summary>
        /// Relative folder that is joined under Program Files.
        /// </summary>
        public const string PolarisPath = @"JalroTra\Polaris\";
        public const string Library = "PolarisRemote.dll";

        /// <summary>
        /// Resolves under the machine-wide application data folder, not under Program Files.
        /// </summary>
        public static readonly string DefaultCalibrationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"JalroTra Jallador\");

        public static readonly PolarisAPI.ApiInitialize ApiInitialize;
        public static readonly PolarisAPI.APIExit ApiExit;
        public static readonly PolarisAPI.ArmSensor ArmSensor;
        public static readonly PolarisAPI.AbortCommand AbortCommand;
        public static readonly PolarisAPI.GetSensorInfo GetSensorInfo;
        public static readonly PolarisAPI.GetImageDimension GetImageDimension;
        public static readonly PolarisAPI.GetImage16 GetImage16;
        public static readonly PolarisAPI.GetSensorCount GetSensorCount;
        public static readonly PolarisAPI.EnumerateSensors EnumerateSensors;
        public static readonly PolarisAPI.GetLastErrorEvent GetLastErrorEvent;

        static PolarisImports()
        {
            // The Program Files folder returned here follows the process bitness, so a 32-bit
            // process looks under the x86 folder.
            var module = LoadLibrary(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), PolarisPath, Library));
            // SetLastError is set, so Marshal.GetLastWin32Error holds the Windows reason for a
            // zero handle, but the exception carries only the library name.
            if (module == IntPtr.Zero)
            {
                throw new DllNotFoundException(Library);
            }

            ApiInitialize = Bind<PolarisAPI.ApiInitialize>(module, "APIInitialize");
            ApiExit = Bind<PolarisAPI.APIExit>(module, "APIExit");
            ArmSensor = Bind<PolarisAPI.ArmSensor>(module, "ArmSensor");
            AbortCommand = Bind<PolarisAPI.AbortCommand>(module, "AbortCommand");
            GetSensorInfo = Bind<PolarisAPI.GetSensorInfo>(module, "GetSensorInfo");
            GetImageDimension = Bind<PolarisAPI.GetImageDimension>(module, "GetImageDimension");
            GetImage16 = Bind<PolarisAPI.GetImage16>(module, "GetImage16");
            GetSensorCount = Bind<PolarisAPI.GetSensorCount>(module, "GetSensorCount");
            EnumerateSensors = Bind<PolarisAPI.EnumerateSensors>(module, "EnumerateSensors");
            GetLastErrorEvent = Bind<PolarisAPI.GetLastErrorEvent>(module, "GetLastErrorEvent");
        }

        /// <summary>
        /// GetDelegateForFunctionPointer needs T to be a delegate type, and the class constraint
        /// cannot express that, hence the cast through object.
        /// </summary>
        private static T Bind<T>(IntPtr module, string name) where T : class
        {
            var address = GetProcAddress(module, name);
            return address == IntPtr.Zero ? null : (T)(object)Marshal.GetDelegateForFunctionPointer(address, typeof(T));
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// ANSI because Win32 export names are byte strings and GetProcAddress has no
        /// wide-character form.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);
    }
}
