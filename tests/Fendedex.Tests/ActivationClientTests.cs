/*
 * Runs the command-line licence activator, and in one test the activation service, as separate
 * mono processes, and checks their exit codes and console output. Start launches an executable
 * from the test output folder with standard output redirected. Run waits for the activator to
 * finish and returns its exit code together with everything it printed. The refusal test starts
 * the service on a free loopback port and waits for it to report that it is listening. It then
 * checks that a refused activation saves no licence and that the service received this machine's
 * serial number and hardware id. The argument test walks a table of command lines, each paired
 * with the exit code and message it must produce.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Fendedex.Common.Licensing;
using Xunit;

namespace Fendedex.Tests
{
    public class ActivationClientTests
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        private static Process Start(string exe, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, exe) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private static int Run(string arguments, out string output)
        {
            Process client = Start("LicenseActivatorCmd.exe", arguments);
            // Output is read to the end before WaitForExit. Waiting first could block forever once
            // the child fills the pipe buffer and stalls on its next write.
            output = client.StandardOutput.ReadToEnd();
            client.WaitForExit();
            return client.ExitCode;
        }

        [Fact]
        public void ActivationRefusedByTheServiceSavesNoLicence()
        {
            // Binding port 0 makes the system pick an unused port. The listener is stopped again
            // at once so the service can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Process service = Start("ActivationService.exe", "http://127.0.0.1:" + port + "/");
            try
            {
                // ReadLine blocks until the service prints its first line. This keeps the
                // activator from being started before the service is listening.
                Assert.Contains("listening", service.StandardOutput.ReadLine());
                string licence = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
                Guid serial = Guid.NewGuid();
                string output;
                int exitCode = Run(serial + " /l=" + licence + " /s=http://127.0.0.1:" + port + "/ActivationService.asmx", out output);

                Assert.Equal(253, exitCode);
                Assert.Contains("ERROR: Activation was unsuccesful", output);
                Assert.False(File.Exists(licence));
                // The service echoes what it received, first the serial number and then the
                // encrypted hardware id. Decrypting that id and finding zero differences from a
                // fresh HardwareIdentifier shows the activator sent this machine's own identifier.
                Assert.Equal("SerialNumber: " + serial, service.StandardOutput.ReadLine());
                string hardwareId = service.StandardOutput.ReadLine().Substring("HardwareId: ".Length);
                Assert.Equal(0, HardwareIdentifier.DecryptAndDeserialise(hardwareId).GetDifferenceCount(new HardwareIdentifier()));
            }
            finally
            {
                // Kill runs in finally so the service process is ended even when an assertion
                // fails.
                service.Kill();
            }
        }

        [Fact]
        public void ArgumentErrorsAndUsage()
        {
            string folder = Path.GetTempPath();
            string serial = Guid.NewGuid().ToString();
            // Each row holds the arguments, the expected exit code and text the output must
            // contain. 255 is expected with no arguments, 254 for rejected arguments and 253 when
            // activation fails. The relative-path row passes argument checks and gets 253, because
            // nothing answers on port 1.
            string[,] cases = {
                { "", "255", "Command line options:" },
                { "not-a-guid /l=" + folder + "a.lic", "254", "ERROR: The serial number supplied was in a incorrect format" },
                { serial + " /x=1", "254", "ERROR: Unknown command line option: x" },
                { serial + " l=" + folder + "a.lic", "254", "ERROR: Invalid argument: l=" },
                { serial + " /l", "254", "ERROR: You must include a path" },
                { serial + " /l=" + folder + "a.lic /s", "254", "ERROR: You must include the address of the activation service" },
                { serial + " /l=" + folder + "a.lic /s=no-address", "254", "ERROR: The address of the activation service was in an incorrect format" },
                { serial + " /l=a.lic /s=http://127.0.0.1:1/", "253", "ERROR: Activation was unsuccesful" },
                { serial + " /l=/no/such/folder/a.lic", "254", "ERROR: The directory you specified does not exist" },
                { serial + " /l=/proc/a.lic", "254", "ERROR: You do not have sufficient rights to destination specified" },
                { serial + " /s=http://127.0.0.1:1/", "254", "ERROR: You must supply a license path location" },
            };
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                string output;
                Assert.Equal(int.Parse(cases[i, 1]), Run(cases[i, 0], out output));
                // Every run, whatever its result, must print the utility's banner.
                Assert.Contains("License Activation Utility version 1.0.0.0", output);
                Assert.Contains(cases[i, 2], output);
            }
        }
    }
}
