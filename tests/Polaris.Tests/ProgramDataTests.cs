using System;
using System.Diagnostics;
using System.IO;
using CommonData;
using Xunit;

namespace Polaris.Tests
{
    // Files under %ProgramData% (the code's own paths); each test puts back what it found.
    [Collection("ProgramData")]
    public class ProgramDataTests
    {
        private static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// Runs the built PolarisConfig.dll through the dotnet host, so the test covers the real
        /// argument parsing and console output.
        /// </summary>
        private static string RunPolarisConfig(params string[] args)
        {
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PolarisConfig.dll"));
            foreach (var a in args) psi.ArgumentList.Add(a);
            using (var p = Process.Start(psi))
            {
                // Input is closed at once, so anything the tool reads from the console gets
                // end-of-stream instead of blocking the test.
                p.StandardInput.Close();
                // Output is read to the end before waiting, so a child that fills the pipe cannot
                // deadlock against WaitForExit.
                var output = p.StandardOutput.ReadToEnd();
                // A tool that never exits fails the test after 30 s instead of hanging it.
                Assert.True(p.WaitForExit(30000));
                return output;
            }
        }

        [Fact]
        public void PolarisConfig_DisableEnableAndStatus_UseTheFlagPolarisAdminReads()
        {
            // PolarisAdmin's own flag path (029 PolarisAdmin.cs).
            var flag = Path.Combine(ProgramData, "Jalrotra Jallador", "Polaris", "NoService", "Noservice");
            // Remembered so the finally block leaves the flag as it was found.
            bool existed = File.Exists(flag);
            try
            {
                // -disable must print nothing.
                Assert.Equal("", RunPolarisConfig("-disable"));
                Assert.True(File.Exists(flag));
                Assert.StartsWith("Polaris Services are not enabled.", RunPolarisConfig());

                RunPolarisConfig("-enable");
                Assert.False(File.Exists(flag));
                Assert.StartsWith("Polaris Services are enabled.", RunPolarisConfig());

                // -enable wins when both switches are given; an unknown switch prints the usage.
                RunPolarisConfig("-disable", "-enable");
                Assert.False(File.Exists(flag));
                Assert.StartsWith("PolarisConfig.exe <-enable|-disable>", RunPolarisConfig("-x"));
            }
            finally
            {
                // The folder is recreated first, so the flag can be put back even if the folder is
                // gone by then.
                if (existed) { Directory.CreateDirectory(Path.GetDirectoryName(flag)); File.WriteAllText(flag, ""); }
                else if (File.Exists(flag)) File.Delete(flag);
            }
        }

        private static void WithFile(string path, string content, Action test)
        {
            // A null backup means the file was absent, and the finally block then deletes whatever
            // the test left there.
            string backup = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                // A null content means "run with the file absent".
                if (content == null)
                {
                    if (File.Exists(path)) File.Delete(path);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, content);
                }
                test();
            }
            finally
            {
                if (backup != null) File.WriteAllText(path, backup);
                else if (File.Exists(path)) File.Delete(path);
            }
        }

        [Fact]
        public void Settings_ReadFromPolarisXml()
        {
            var xml = Path.Combine(PolarisImports.DefaultPolarisConfigPath, "polaris.xml");
            // There are two TCP elements, and every lookup must return the first one's port
            // (9200), not 1.
            WithFile(xml, "<Polaris><BasePath><Calibration>/cal</Calibration></BasePath><TCP><Port>9200</Port></TCP><TCP><Port>1</Port></TCP></Polaris>", () =>
            {
                Assert.Equal("9200", PolarisImports.Settings.GetSetting("TCP/Port"));
                Assert.Equal("/cal", PolarisImports.Settings.GetSetting("BasePath", "Calibration"));
                Assert.Equal("9200", PolarisImports.Settings.GetSettings("TCP", "Port"));
                // A missing path gives empty through the one-argument overload but null through
                // the two-argument one.
                Assert.Equal(string.Empty, PolarisImports.Settings.GetSetting("TCP/Missing"));
                Assert.Null(PolarisImports.Settings.GetSetting("TCP", "Missing"));
            });
            // Unclosed XML must give an empty value, not an exception.
            WithFile(xml, "<Polaris><TCP>", () => Assert.Equal(string.Empty, PolarisImports.Settings.GetSetting("TCP/Port")));
        }

        [Fact]
        public void LockInfo_ReadsFirstLineOfPolarisLock()
        {
            var lockFile = Path.Combine(ProgramData, PolarisImports.PolarisDataPath, "PolarisLock");
            // Only the first line is parsed, so the trailing "not json" is ignored and exactly two
            // keys come back.
            WithFile(lockFile, "{\"Owner\":\"MileDex\",\"Since\":\"today\"}\nnot json", () =>
            {
                var info = PolarisImports.Settings.GetLockInfo();
                Assert.Equal("MileDex", info["Owner"]);
                Assert.Equal(2, info.Count);
            });
            // Both an absent file and an empty file give null.
            WithFile(lockFile, null, () => Assert.Null(PolarisImports.Settings.GetLockInfo()));
            WithFile(lockFile, "", () => Assert.Null(PolarisImports.Settings.GetLockInfo()));
        }
    }
}
