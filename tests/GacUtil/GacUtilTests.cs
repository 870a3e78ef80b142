using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SysaVo.GacUtil.Tests
{
    public class GacUtilTests : IDisposable
    {
        readonly string m_root = Path.Combine(Path.GetTempPath(), "gac-" + Guid.NewGuid().ToString("N"));

        public GacUtilTests()
        {
            Directory.CreateDirectory(m_root);
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        string Run(params string[] args)
        {
            int exitCode;
            return Run(out exitCode, args);
        }

        string Run(out int exitCode, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysaVo.GacUtil.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["SYSAVO_GAC_ROOT"] = m_root;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }

        [Fact]
        public void InstallsAndRemovesSignedAssembly()
        {
            // xunit.abstractions is strong-named and lies beside the tests.
            string dll = typeof(Xunit.Abstractions.ITest).Assembly.Location;

            Assert.Equal("", Run("/i", "\"" + dll + "\""));
            Assert.Single(Directory.GetFiles(m_root, "xunit.abstractions.dll", SearchOption.AllDirectories));

            Assert.Equal("", Run("/u", "xunit.abstractions"));
            Assert.Empty(Directory.GetFiles(m_root, "xunit.abstractions.dll", SearchOption.AllDirectories));

            int exitCode;
            Assert.StartsWith("Error trying to remove the assembly from the GAC: ", Run(out exitCode, "/u", "xunit.abstractions"));
            Assert.Equal(1, exitCode);
        }

        [Fact]
        public void InstallOfUnsignedAssemblyFails()
        {
            string dll = typeof(ValnoVo.Data.IconSelector).Assembly.Location;
            int exitCode;
            Assert.StartsWith("Error trying to install the assembly into the GAC: ", Run(out exitCode, "/i", "\"" + dll + "\""));
            Assert.Equal(1, exitCode);
        }

        [Fact]
        public void BadArgumentPrintsUsage()
        {
            string usage = "Invalid use. You need to specify either /i (install) or /u (uninstall) and an assembly name";
            Assert.Equal(usage, Run("/x", "a"));
            Assert.Equal(usage, Run("/i"));
        }
    }
}
