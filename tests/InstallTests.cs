/*
 * Runs the program through PackageRun against a package INI and checks what it leaves behind: exit
 * code, the argument log the served setup writes beside its download, removal of the download and
 * the request count; a second test reads an INI with IniFile directly.
 */
using System;
using System.IO;
using Xunit;

namespace PostInstaller.Tests
{
    public class InstallTests
    {
        [Fact]
        public void WholeInstallRunsTheSilentInstallerAndEndsWithItsExitCode()
        {
            using (PackageRun run = new PackageRun())
            {
                // INNO2 puts /VERYSILENT before ARGS, and /EXITCODE=7 makes the setup end with 7,
                // which the program passes on as its own exit code.
                int code = run.Execute(run.Info + "INSTALLER=INNO2\nARGS=/NORESTART /EXITCODE=7\n");

                Assert.Equal(7, code);
                Assert.Equal("/VERYSILENT /NORESTART /EXITCODE=7", File.ReadAllText(run.Target + ".log").Trim());
                Assert.False(File.Exists(run.Target));
                Assert.Single(run.Requests);
                // ##UNIXTIME## in Info's URL must become ten digits.
                Assert.Matches(@"^/setup\.exe\?t=\d{10}", run.Requests[0]);
            }
        }

        [Fact]
        public void IniFileIgnoresCaseAndGivesEmptyForWhatIsMissing()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            // Spaces around key and value are trimmed, while the ';' inside the value stays.
            File.WriteAllText(path, "[Info]\n  Url =  http://host/a;b  \n[FW]\n");

            try
            {
                IniFile ini = new IniFile(path);

                Assert.Equal("http://host/a;b", ini.WertLesen("INFO", "URL"));
                Assert.Equal(String.Empty, ini.WertLesen("INFO", "ARGS"));
                Assert.Equal(String.Empty, ini.WertLesen("QOS", "policy0"));
                Assert.Equal(String.Empty, new IniFile(path + ".missing").WertLesen("INFO", "URL"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
