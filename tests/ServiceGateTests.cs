/*
 * Checks DEPENDSONSERVICE: with a service name missing from the Services key, or empty, the run
 * stops before pre-registry values and the download.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace PostInstaller.Tests
{
    public class ServiceGateTests
    {
        [Theory]
        [InlineData("NoSuchSvc", false)]
        [InlineData("", false)]
        [InlineData("PostInstallerTestSvc", true)]
        public void DependsOnServiceGoesOnOnlyWhenTheServiceIsInstalled(string service, bool installed)
        {
            // Creating the service's key under Services is enough for it to count as installed.
            if (installed)
                PackageRun.WriteRegistry(@"SYSTEM\CurrentControlSet\Services\" + service, "DisplayName", "Test Service");

            using (PackageRun run = new PackageRun())
            {
                run.Execute(run.Info + "DEPENDSONSERVICE=true\nSERVICENAME=" + service + "\nREGISTRY_PRE_COUNT=1\n[PRE_REGISTRY]\nkey0=" + run.Key + "|Vorher|ja|STRING\n");

                Assert.Equal(installed ? "ja" : null, Registry.GetValue(run.Key, "Vorher", null));
                // The request count shows the download was skipped too, not only the registry
                // step.
                Assert.Equal(installed ? 1 : 0, run.Requests.Count);
            }
        }
    }
}
