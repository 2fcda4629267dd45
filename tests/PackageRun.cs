using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;

// The runs share Mono's registry and write to some of the same keys.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PostInstaller.Tests
{
    /// <summary>
    /// Runs PostInstaller.exe under mono as a user would: a package INI in a new temporary folder
    /// (lower case, the working folder too), and the stand-in installer served from 127.0.0.1 (404 for /fehlt…).
    /// </summary>
    public sealed class PackageRun : IDisposable
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pi" + Guid.NewGuid().ToString("N"));
        public readonly string Mirror;
        public readonly string Target;
        public readonly string SubKey = @"SOFTWARE\PostInstallerTests\" + Guid.NewGuid().ToString("N");
        public readonly List<string> Requests = new List<string>();
        readonly HttpListener listener = new HttpListener();

        public PackageRun()
        {
            Directory.CreateDirectory(Dir);
            Target = Path.Combine(Dir, "setup.exe");

            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Mirror = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            listener.Prefixes.Add("http://" + Mirror + "/");
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        /// <summary>Registry key of this run, as the INI names it.</summary>
        public string Key
        {
            get { return @"HKEY_LOCAL_MACHINE\" + SubKey; }
        }

        /// <summary>An [INFO] section that downloads the stand-in to Target; more INFO keys may follow.</summary>
        public string Info
        {
            get { return "[INFO]\nMIRROR=" + Mirror + "\nURL=http://##MIRROR##/setup.exe?t=##UNIXTIME##\nDL_TARGET=" + Target + "\n"; }
        }

        /// <summary>Writes a string value to HKEY_LOCAL_MACHINE at once, so that the program sees it.</summary>
        public static void WriteRegistry(string subKey, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        void Serve(IAsyncResult ar)
        {
            HttpListenerContext context;

            try
            {
                context = listener.EndGetContext(ar);
            }
            catch (Exception)
            {
                return;
            }

            lock (Requests)
                Requests.Add(context.Request.RawUrl);

            if (context.Request.RawUrl.StartsWith("/fehlt"))
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                byte[] stub = File.ReadAllBytes(Path.Combine(Bin, "SetupStub.exe"));
                context.Response.ContentLength64 = stub.Length;
                context.Response.OutputStream.Write(stub, 0, stub.Length);
            }

            context.Response.Close();
            listener.BeginGetContext(Serve, null);
        }

        /// <summary>Writes the INI as package.ini and runs the program with it.</summary>
        public int Execute(string ini)
        {
            File.WriteAllText(Path.Combine(Dir, "package.ini"), ini);
            return ExecuteWith(Path.Combine(Dir, "package.ini"));
        }

        /// <summary>Runs the program with the given INI path, waits for its end and returns its exit code.</summary>
        public int ExecuteWith(string iniPath)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "PostInstaller.exe") + "\" \"" + iniPath + "\"");
            info.WorkingDirectory = Dir;
            info.UseShellExecute = false;

            using (Process program = Process.Start(info))
            {
                if (!program.WaitForExit(60000))
                {
                    program.Kill();
                    Assert.Fail("PostInstaller did not end within 60 s");
                }

                return program.ExitCode;
            }
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(Dir, true);
        }
    }
}
