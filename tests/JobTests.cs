/*
 * Drives single features of the program through PackageRun and checks their effects from outside:
 * registry values before and after the install, the download path, silent switches per installer
 * kind, keeping or deleting the download, file copies, QoS policies, firewall rules and the stops
 * after a failed download or a missing INI.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace PostInstaller.Tests
{
    public class JobTests
    {
        [Fact]
        public void PreRegistryWritesEachValueWithItsKind()
        {
            using (PackageRun run = new PackageRun())
            {
                // Entries are key|name|value|kind, as many as REGISTRY_PRE_COUNT; 5000000000 is
                // beyond the DWORD range and so needs QWORD, and <NONE> is expected to become an
                // empty string.
                run.Execute(run.Info + "REGISTRY_PRE_COUNT=4\n[PRE_REGISTRY]\nkey0=" + run.Key + "|Text|hallo|STRING\nkey1=" + run.Key + "|Zahl|42|DWORD\nkey2="
                    + run.Key + "|Gross|5000000000|QWORD\nkey3=" + run.Key + "|Leer|<NONE>|STRING\n");

                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(run.SubKey))
                {
                    Assert.Equal("hallo", key.GetValue("Text"));
                    Assert.Equal(RegistryValueKind.String, key.GetValueKind("Text"));
                    // A DWORD reads back as int 42 and a QWORD as long, so the literal types in
                    // these asserts matter.
                    Assert.Equal(42, key.GetValue("Zahl"));
                    Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Zahl"));
                    Assert.Equal(5000000000L, key.GetValue("Gross"));
                    Assert.Equal(RegistryValueKind.QWord, key.GetValueKind("Gross"));
                    Assert.Equal(String.Empty, key.GetValue("Leer"));
                }
            }
        }

        [Fact]
        public void DownloadTargetIsReadFromTheRegistry()
        {
            using (PackageRun run = new PackageRun())
            {
                string target = Path.Combine(run.Dir, "ausregistry.exe");
                // Written and flushed before the run so the program's process sees it;
                // DL_TARGET=#REG:key|name takes the download path from this value.
                PackageRun.WriteRegistry(run.SubKey, "Ziel", target);

                run.Execute("[INFO]\nURL=http://" + run.Mirror + "/setup.exe\nDL_TARGET=#REG:" + run.Key + "|Ziel\nARGS=/EINS\n");

                Assert.Equal("/EINS", File.ReadAllText(target + ".log").Trim());
            }
        }

        /// <summary>
        /// With no INSTALLER a .msi target gets /quiet /norestart; among these cases only
        /// InstallAware appends INSTALLDIR as TARGETDIR, and UNKNOWN passes ARGS alone.
        /// </summary>
        [Theory]
        [InlineData("setup.msi", "", "/quiet /norestart /EINS")]
        [InlineData("setup.exe", "NULLSOFT", "/S /EINS")]
        [InlineData("setup.exe", "INSTALLAWARE", @"/quiet /EINS TARGETDIR=c:\app")]
        [InlineData("setup.exe", "ISMSI", "/s /v/quiet /norestart /EINS")]
        [InlineData("setup.exe", "UNKNOWN", "/EINS")]
        public void InstallerKindChoosesTheSilentSwitches(string file, string installer, string expected)
        {
            using (PackageRun run = new PackageRun())
            {
                string target = Path.Combine(run.Dir, file);

                // The file name in DL_TARGET decides the extension, which is what picks the MSI
                // switches in the empty-INSTALLER case.
                run.Execute("[INFO]\nURL=http://" + run.Mirror + "/setup\nDL_TARGET=" + target + "\nINSTALLER=" + installer + "\nINSTALLDIR=c:\\app\nARGS=/EINS\n");

                Assert.Equal(expected, File.ReadAllText(target + ".log").Trim());
            }
        }

        /// <summary>
        /// EXECUTE=false leaves the download present and unrun; DELETE=false runs it but keeps the
        /// file that would otherwise be removed.
        /// </summary>
        [Theory]
        [InlineData("EXECUTE=false", false)]
        [InlineData("DELETE=false", true)]
        public void DownloadedFileStaysWhenNotExecutedOrNotDeleted(string setting, bool executed)
        {
            using (PackageRun run = new PackageRun())
            {
                run.Execute(run.Info + setting + "\n");

                Assert.True(File.Exists(run.Target));
                Assert.Equal(executed, File.Exists(run.Target + ".log"));
            }
        }

        [Fact]
        public void AfterTheInstallRegistryFilesQosAndFirewallAreWritten()
        {
            using (PackageRun run = new PackageRun())
            {
                // Name unique to this run for the QoS policy and firewall rules, so entries left
                // in the shared registry by other runs don't match.
                string name = Path.GetFileName(run.SubKey);
                string source = Path.Combine(run.Dir, "quelle.txt");
                File.WriteAllText(source, "Inhalt");

                // QoS entries are name;application;DSCP;…, firewall entries
                // name;path;action;direction.
                run.Execute(run.Info + "REGISTRY_POST_COUNT=2\nFILES_TO_COPY=1\n[POST_REGISTRY]\nkey0=" + run.Key + "|Nachher|fertig|STRING\nkey1=" + run.Key
                    + "|Gross|5000000000|QWORD\n[FILECOPY]\nFILE0=" + source + "|" + source + ".kopie\n[QOS]\npolicy0=" + name + ";app.exe;46;*;*\n[FW]\nrule0="
                    + name + ";c:\\app\\app.exe;Block;In\nrule1=" + name + "-beide;c:\\app\\app.exe;Allow;Both\n");

                Assert.Equal("fertig", Registry.GetValue(run.Key, "Nachher", null));
                Assert.Equal(5000000000L, Registry.GetValue(run.Key, "Gross", null));
                Assert.Equal("Inhalt", File.ReadAllText(source + ".kopie"));

                // The policy is expected under the QoS policy key by its name, with the DSCP value
                // stored as the string "46".
                string qos = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\QoS\" + name;
                Assert.Equal("app.exe", Registry.GetValue(qos, "Application Name", null));
                Assert.Equal("46", Registry.GetValue(qos, "DSCP Value", null));

                using (RegistryKey rules = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\FirewallRules"))
                {
                    string[] all = rules.GetValueNames().Select(value => (string)rules.GetValue(value)).ToArray();
                    // Single also fails when the same rule was written twice.
                    string rule = all.Single(value => value.EndsWith("|Name=" + name + "|"));
                    Assert.Equal(@"v2.25|Action=Block|Active=TRUE|Dir=In|App=c:\app\app.exe|Name=" + name + "|", rule);
                    // Direction Both yields two rules, one In and one Out; index 3 after splitting
                    // on '|' is the Dir field, as in the v2.25 string above.
                    Assert.Equal(new[] { "Dir=In", "Dir=Out" }, all.Where(value => value.EndsWith("|Name=" + name + "-beide|")).Select(value => value.Split('|')[3]).OrderBy(value => value));
                }
            }
        }

        [Fact]
        public void FailedDownloadInstallsNothingAndEnds()
        {
            using (PackageRun run = new PackageRun())
            {
                // The mirror answers 404 for /fehlt paths; one request means no retry, and the
                // missing post-registry value shows the run ended there.
                run.Execute("[INFO]\nURL=http://" + run.Mirror + "/fehlt.exe\nDL_TARGET=" + run.Target + "\nREGISTRY_POST_COUNT=1\n[POST_REGISTRY]\nkey0="
                    + run.Key + "|Nachher|fertig|STRING\n");

                Assert.Single(run.Requests);
                Assert.False(File.Exists(run.Target + ".log"));
                Assert.Null(Registry.GetValue(run.Key, "Nachher", null));
            }
        }

        [Fact]
        public void MissingIniEndsQuietly()
        {
            using (PackageRun run = new PackageRun())
            {
                // A missing INI ends with 0 before any download request.
                Assert.Equal(0, run.ExecuteWith(Path.Combine(run.Dir, "fehlt.ini")));
                Assert.Empty(run.Requests);
            }
        }
    }
}
