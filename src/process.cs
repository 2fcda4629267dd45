using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PostInstaller
{
    /// <summary>
    /// Process-Klasse to start programs
    /// </summary>
    public class process : IDisposable
    {
        private string filename;
        private string arguments;
        private bool delete;
        private Exts.Installer setuptype;
        private Process prc;

        /// <summary>
        /// Construct an new class
        /// </summary>
        /// <param name="file">String path of the file, if not exist, the programm will exit</param>
        public process(string file, string args, bool delete = true, Exts.Installer setuptype = Exts.Installer.Unknown)
        {
            // An empty path, a missing .exe/.msi, or any other extension leaves prc null, so Start
            // does nothing. The first two cases also ask the application to exit.
            if (String.IsNullOrEmpty(file))
            {
                Application.Exit();
                return;
            }

            String tpfile = file.ToLowerInvariant();

            if (tpfile.EndsWith(".exe") || tpfile.EndsWith(".msi"))
            {
                if (!File.Exists(tpfile))
                {
                    Application.Exit();
                    return;
                }

                filename = tpfile;
                arguments = args;
                this.delete = delete;
                this.setuptype = setuptype;

                prc = new Process();
                prc.StartInfo.FileName = filename;
                prc.StartInfo.Arguments = arguments;
            }
        }

        /// <summary>
        /// Start the process, wait for finish and delete file
        /// </summary>
        public void Start()
        {
            if (prc == null)
                return;

            prc.Start();
            prc.WaitForExit();

            if (delete)
                File.Delete(prc.StartInfo.FileName);

            // The installer's exit code becomes this program's exit code. It must be read before
            // Dispose, and it is never set if File.Delete throws.
            Environment.ExitCode = prc.ExitCode;

            Dispose();
        }

        /// <summary>
        /// Close and Dispose all resources
        /// </summary>
        public void Dispose()
        {
            prc?.Dispose();
        }
    }
}
