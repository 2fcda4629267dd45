// Stand-in for the third-party Windows setup program that PostInstaller downloads and runs.
// It installs nothing: it appends the arguments it was started with to "<its own path>.log"
// and exits with 0, or with N when one of its arguments is /EXITCODE=N.
using System;
using System.IO;
using System.Reflection;

namespace SetupStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            File.AppendAllText(Assembly.GetEntryAssembly().Location + ".log", String.Join(" ", args) + Environment.NewLine);

            foreach (string arg in args)
            {
                if (arg.StartsWith("/EXITCODE=", StringComparison.OrdinalIgnoreCase))
                    return int.Parse(arg.Substring(10));
            }

            return 0;
        }
    }
}
