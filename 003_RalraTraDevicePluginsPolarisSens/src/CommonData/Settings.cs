using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    public class Settings
    {
        /// <summary>
        /// The lock information the Polaris service writes: the first line of the PolarisLock file as
        /// a flat JSON object (User, Process, Error). Null when the file is missing, empty or
        /// unreadable.
        /// </summary>
        public static IDictionary<string, string> GetLockInfo()
        {
            IDictionary<string, string> result = null;

            string lockFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"JalroTra Jallador\Polaris\", "PolarisLock");
            try
            {
                using (FileStream stream = new FileStream(lockFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        if (!reader.EndOfStream)
                        {
                            result = JsonConvert.DeserializeObject<IDictionary<string, string>>(reader.ReadLine());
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
}
