/*
 * Runs an installer's commands one at a time in ascending ExecutionOrder, waiting for each to exit
 * before starting the next. Only InstallCommandRun commands start a process; other command types
 * are passed over. Each process is started through the shell with elevation requested. Its working
 * directory is the folder of the installer file, built from the configured installer directory and
 * the relative path.
 */
using fennoren.asdu.common;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using fennoren.asdu.db.productmatrix.model;
using System.Threading;
using fennoren.asdu.common.Interfaces;
using fennoren.cloud.common;

namespace fennoren.asdu.installation
{
    public class Installer : SoftwareService, IInstaller
    {
        private readonly List<InstallCommand> _commands;
        private readonly InstallConfiguration _config;
        private readonly string _relativeFilePath;

        public Installer(IEnumerable<InstallCommand> commands, InstallConfiguration config, string relativeFilePath)
        {
            // OrderBy is a stable sort, so commands with equal ExecutionOrder keep their input
            // order.
            _commands = commands.OrderBy(i => i.ExecutionOrder).ToList();
            _config = config;
            _relativeFilePath = relativeFilePath;
        }
        public void Install()
        {
            foreach (var command in _commands)
            {
                var filePath = Path.Combine(_config.InstallerDirectory, _relativeFilePath);
                var fi = new FileInfo(filePath);
                if (command is InstallCommandRun commandRun)
                {
                    // The "runas" verb together with UseShellExecute asks the OS to elevate. The
                    // silent arguments are used only when AutoExecute is on and CommandSilent is
                    // not blank.
                    var proc = new Process
                    {
                        StartInfo =
                        {
                            UseShellExecute = true,
                            Verb = "runas",
                            Arguments = _config.AutoExecute && !string.IsNullOrWhiteSpace(commandRun.CommandSilent) ? commandRun.CommandSilent : commandRun.Command,
                            WorkingDirectory = fi.DirectoryName ?? "",
                            FileName = commandRun.File
                        },
                        EnableRaisingEvents = true
                    };
                    proc.Start();

                    // Polls once per second. The exit code is not read, so a failing command does
                    // not stop the ones after it.
                    while (!proc.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
        }
    }
}
