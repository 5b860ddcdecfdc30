/*
 * Writes opt-in contact data as compact JSON to DorbefenOptIn.json in each shared folder that
 * ProgramData reports. Save checks the message and returns at once, while serialisation and writes
 * run on a background task. Failures are only logged, so true means the writing was started, not
 * that it succeeded. Each folder is created if needed and the file is overwritten, with up to
 * three attempts per folder.
 */
using IotMessages;
using fennoren.common;
using fennoren.sydavia.common;
using GarreNo.Interface;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GarreNo.Services
{
    public class SharedInformationManager : IOptInInformationManager
    {
        readonly ILogger _logger;

        public SharedInformationManager(ILogger logger)
        {
            _logger = logger;
        }

        private const string FileName = "DorbefenOptIn.json";

        public bool Save(OptInMessage optInMessage)
        {
            // A message without a legal representative name is rejected, and nothing is written.
            if (string.IsNullOrWhiteSpace(optInMessage.LegalRepName))
            {
                return false;
            }

            // Fire-and-forget: an exception from serialising or from listing the folders stays
            // inside the task and is never seen by the caller.
            Task.Run(() =>
            {
                var serializedText = JsonConvert.SerializeObject(optInMessage, Formatting.None, IotJsonSerialization.Settings);
                _logger.Info("Attempting to share contact info.");
                foreach (var sharedFolder in ProgramData.GetAllSharedFolders())
                {
                    _logger.Info($"Sharing contact info @ {sharedFolder}");
                    Save(sharedFolder, serializedText);
                }
            });

            return true;
        }

        private void Save(string sharedFolder, string serializedText)
        {
            try
            {
                _logger.Info($"Attempting to save {FileName} in shared folder[{sharedFolder}]...");
                // A blank folder name is skipped after the log line.
                if (string.IsNullOrWhiteSpace(sharedFolder))
                {
                    return;
                }

                if (!Directory.Exists(sharedFolder))
                {
                    _logger.Info($"Attempting to create shared folder[{sharedFolder}]...");
                    Directory.CreateDirectory(sharedFolder);
                }

                var fileName = Path.Combine(sharedFolder, FileName);
                // Retry schedule: the first failure waits 1 s, the second waits 2 s, and the third
                // logs the exception and gives up.
                var retry = 3;
                while (true)
                {
                    try
                    {
                        // FileMode.Create truncates an existing file, so the latest message
                        // replaces the previous one.
                        using (var sw = new StreamWriter(File.Open(fileName, FileMode.Create, FileAccess.Write)))
                        {
                            sw.WriteLine(serializedText);
                        }

                        break;
                    }
                    catch (Exception ex)
                    {
                        if (--retry == 0)
                        {
                            _logger.Error(ex.ToString());
                            break;
                        }

                        _logger.Error($"Retrying({3 - retry}) file write: {fileName}");
                        Thread.Sleep((3 - retry) * 1000);
                    }
                }
            }
            catch (Exception e)
            {
                // Catches errors such as a failed directory creation, so one bad folder does not
                // stop the loop over the others.
                _logger.Error(e.ToString());
            }
        }
    }
}
