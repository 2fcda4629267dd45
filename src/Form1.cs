/*
 * Runs an unattended install described by an INI file whose path is the first command-line
 * argument. Load reads the settings into fields, and Shown writes the pre-install registry values
 * and starts a worker that begins the download. Download events are marshalled to the UI thread,
 * where completion either exits or starts a second worker that runs the installer and waits for
 * it. When that worker completes, its handler clears destDir, writes post-install registry values,
 * copies files, adds QoS policies and firewall rules, then exits. The fields carry the INI
 * settings from stage to stage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PostInstaller
{
    public partial class Form1 : Form
    {
        private BackgroundWorker dl_bgw;
        private BackgroundWorker prc_bgw;
        /// <summary>
        /// Loop bounds for the PRE_REGISTRY, POST_REGISTRY and FILECOPY sections; each stays 0
        /// unless the INI gives a number.
        /// </summary>
        private int pre_reg_count = 0;
        private int post_reg_count = 0;
        private int files_to_copy = 0;
        private IniFile ini;
        private process prc;
        private string file = null;
        private string args = null;
        private string destDir = null;
        private string serviceName = null;
        private string apptype = null;
        private string targetDir = null;
        private string password = null;
        private string serialnumber = null;
        private string url = null;
        private string mirror = null;
        private string installer = null;
        private bool dependsOnService;
        private bool haveservice;
        private bool execute;
        private bool delete;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            progressBar1.Visible = false;

            // Index 0 holds the executable itself, so the INI path is at index 1.
            String[] clargs = Environment.GetCommandLineArgs();

            destDir = @"C:\SFTWARE";

            if (clargs.Length > 1)
            {
                if (!File.Exists(clargs[1]))
                    Application.Exit();

                ini = new IniFile(clargs[1]);

                if (!Directory.Exists(destDir))
                    Directory.CreateDirectory(destDir);

                this.Text = "Preparing...";
                label2.Text = this.Text;

                mirror = ini.WertLesen("INFO", "MIRROR");

                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0);

                TimeSpan diff = DateTime.UtcNow - date;
                Double unixtime = diff.TotalSeconds;

                // ##MIRROR## takes the MIRROR setting and ##UNIXTIME## takes the current Unix time
                // in seconds, a double that can carry a fractional part, which makes each URL
                // differ from the last.
                url = ini.WertLesen("INFO", "URL").Replace("##MIRROR##", mirror).Replace("##UNIXTIME##", Exts.F("{0}", unixtime));

                String temp_filename = ini.WertLesen("INFO", "DL_TARGET");

                // Example: "#REG:HKEY_LOCAL_MACHINE\SOFTWARE\X|Path" loses its first five
                // characters, splits into key and value name, and the stored registry value
                // becomes the download target. If there is no '|' or the cast fails, the raw text,
                // prefix included, is used instead.
                if (temp_filename.Contains("#REG:"))
                {
                    try
                    {
                        String reg_path = temp_filename.Remove(0, 5);

                        String[] split = reg_path.Split('|');

                        file = (String)registry.Read(split[0], split[1]);
                    }
                    catch (Exception)
                    {
                        file = temp_filename;
                    }
                }
                else
                    file = temp_filename;

                args = ini.WertLesen("INFO", "ARGS");
                apptype = ini.WertLesen("INFO", "TYPE");
                installer = ini.WertLesen("INFO", "INSTALLER");
                serviceName = ini.WertLesen("INFO", "SERVICENAME");
                targetDir = ini.WertLesen("INFO", "INSTALLDIR");
                password = ini.WertLesen("INFO", "PASSWORD");
                serialnumber = ini.WertLesen("INFO", "SERIALNUMBER");

                // Set values

                try
                {
                    // int.Parse throws on missing or non-numeric text, and the count falls back to
                    // 0, so that section's loop does nothing.
                    pre_reg_count = int.Parse(ini.WertLesen("INFO", "REGISTRY_PRE_COUNT"));
                }
                catch (Exception)
                {
                    pre_reg_count = 0;
                }

                try
                {
                    apptype = ini.WertLesen("INFO", "TYPE");
                }
                catch (Exception)
                {
                    apptype = "PROGRAM";
                }

                try
                {
                    post_reg_count = int.Parse(ini.WertLesen("INFO", "REGISTRY_POST_COUNT"));
                }
                catch (Exception)
                {
                    post_reg_count = 0;
                }

                try
                {
                    files_to_copy = int.Parse(ini.WertLesen("INFO", "FILES_TO_COPY"));
                }
                catch (Exception)
                {
                    files_to_copy = 0;
                }

                try
                {
                    // bool.Parse accepts only true or false text. Anything else leaves the
                    // defaults: execute true, dependsOnService false, delete true.
                    execute = bool.Parse(ini.WertLesen("INFO", "EXECUTE").ToLowerInvariant());
                }
                catch (Exception)
                {
                    execute = true;
                }

                try
                {
                    dependsOnService = bool.Parse(ini.WertLesen("INFO", "DEPENDSONSERVICE").ToLowerInvariant());
                }
                catch (Exception)
                {
                    dependsOnService = false;
                }

                try
                {
                    delete = bool.Parse(ini.WertLesen("INFO", "DELETE").ToLowerInvariant());
                }
                catch (Exception)
                {
                    delete = true;
                }

                // Progressbar
                progressBar1.Minimum = 0;
                // The 0–100 range matches the ProgressPercentage that WebClient reports, so the
                // download percent can be assigned directly.
                progressBar1.Maximum = 100;
                progressBar1.Value = 0;
                progressBar1.MarqueeAnimationSpeed = 30;

                // A required service must be named and present; otherwise Load calls
                // Application.Exit.
                if (dependsOnService)
                {
                    if (serviceName == String.Empty)
                        Application.Exit();

                    haveservice = Services.HaveService(serviceName);

                    if (!haveservice)
                        Application.Exit();
                }
            }
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // Repeats Load's service check so that nothing is written to the registry when the
            // required service is missing.
            if (dependsOnService && !haveservice)
                return;

            progressBar1.Visible = true;

            // Each key{i} entry reads "key|name|value|type". Example:
            // "HKEY_CURRENT_USER\Software\X|Mode|<NONE>|STRING" writes an empty string to Mode.
            // Entries with fewer than four fields are skipped, and an unknown type text stays
            // String.
            for (int i = 0; i < pre_reg_count; i++)
            {
                String[] values = ini.WertLesen("PRE_REGISTRY", Exts.F("key{0}", i)).Split('|');

                if (values.Length < 4)
                    continue;

                String key = values[0];
                String name = values[1];
                String value = values[2].Replace("<NONE>", "");
                Microsoft.Win32.RegistryValueKind type = Microsoft.Win32.RegistryValueKind.String;

                if (values[3] == "STRING")
                {
                    type = Microsoft.Win32.RegistryValueKind.String;
                }

                if (values[3] == "DWORD")
                {
                    type = Microsoft.Win32.RegistryValueKind.DWord;
                }

                if (values[3] == "QWORD")
                {
                    type = Microsoft.Win32.RegistryValueKind.QWord;
                }

                label2.Text = Exts.F("Schreibe Wert {0} für \"{1}\" schreiben... ", value, name);
                registry.Write(key, name, value, type);
            }

            // With an empty URL, nothing past the pre-install registry writes takes place: no
            // download, no installer and no post-install steps.
            if (url == String.Empty)
                return;

            // The download is started from a worker so the form's UI thread keeps handling the
            // marshalled progress updates.
            dl_bgw = new BackgroundWorker();
            dl_bgw.WorkerReportsProgress = true;

            dl_bgw.ProgressChanged += Dl_bgw_ProgressChanged;
            dl_bgw.RunWorkerCompleted += Dl_bgw_RunWorkerCompleted;
            dl_bgw.DoWork += Dl_bgw_DoWork;

            dl_bgw.RunWorkerAsync();
        }

        /// <summary>
        /// DownloadFileAsync returns at once, so this DoWork ends while the download is still
        /// running. The Download instance is kept alive only through the handlers attached here.
        /// </summary>
        private void Dl_bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            Download dl = new Download(file, url);

            // Die Ereignisse kommen aus einem Thread des Pools: im UI-Thread ausführen
            dl.DownloadFinish += (s, a) => BeginInvoke(new Download.DownloadFinishEventHandler(Dl_DownloadFinish), s, a);
            dl.DownloadProgress += (s, a) => BeginInvoke(new Download.DownloadProgressEventHandler(Dl_DownloadProgress), s, a);

            dl.Start();
        }

        private void Dl_bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void Dl_bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
            label2.Text = (String)e.UserState;
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. The percent lands in the bar's 0–100 range,
        /// and the message shows file name and kilobytes received.
        /// </summary>
        private void Dl_DownloadProgress(object source, Download.DownloadProgressEventArgs e)
        {
            progressBar1.Value = e.percent;
            label2.Text = e.Message;
            this.Text = e.Message;
        }

        /// <summary>
        /// When EXECUTE is false the app exits right after the download and skips the installer,
        /// cleanup, post-registry writes, file copies, QoS policies and firewall rules.
        /// </summary>
        private void Dl_DownloadFinish(object source, Download.DownloadFinishEventArgs e)
        {
            label2.Text = e.Message;
            this.Text = e.Message;

            if (!execute)
            {
                Application.Exit();
            }
            else
            {
                // The installer waits in process.Start, so it runs on this worker rather than on
                // the UI thread. The worker is created here on the UI thread, so its
                // RunWorkerCompleted runs back on the UI thread and can update the labels.
                prc_bgw = new BackgroundWorker();
                prc_bgw.WorkerReportsProgress = true;

                prc_bgw.ProgressChanged += Prc_bgw_ProgressChanged;
                prc_bgw.RunWorkerCompleted += Prc_bgw_RunWorkerCompleted;
                prc_bgw.DoWork += Prc_bgw_DoWork;

                prc_bgw.RunWorkerAsync();
            }
        }

        private void Prc_bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // A ".msi" extension wins over INSTALLER. Otherwise each exact, case-sensitive
            // INSTALLER match sets the type and switches. Example: INSTALLER "INNO2" with ARGS
            // "/NORESTART" gives "/VERYSILENT /NORESTART". Names that match nothing keep Unknown
            // and pass ARGS unchanged.
            Exts.Installer setuptype = Exts.Installer.Unknown;
            String arguments = args;

            // Detect Msi packages
            if (file.ToLowerInvariant().EndsWith(".msi"))
            {
                setuptype = Exts.Installer.WindowsInstaller;

                if (args == null)
                    arguments = "/quiet /norestart";
                else
                    arguments = Exts.F("/quiet /norestart {0}", args);
            }
            else
            {
                if (installer == "NULLSOFT")
                {
                    setuptype = Exts.Installer.Nullsoft;

                    if (args == null)
                        arguments = "/S";
                    else
                        arguments = Exts.F("/S {0}", args);
                }

                if (installer == "INSTALLAWARE")
                {
                    setuptype = Exts.Installer.InstallAware;

                    if (args == null)
                        arguments = "/quiet";
                    else
                    {
                        if (!String.IsNullOrEmpty(targetDir))
                            arguments = Exts.F("/quiet {0} \"TARGETDIR={1}\"", args, targetDir);
                        else arguments = Exts.F("/quiet {0}", args);
                    }
                }

                if (installer == "ISEXE")
                {
                    setuptype = Exts.Installer.InstallshieldEXE;

                    // This type ignores ARGS and always passes "/s" alone.
                    arguments = "/s";
                }

                if (installer == "ISMSI")
                {
                    setuptype = Exts.Installer.InstallshieldMSI;

                    // ISMSI and ISMSI2 differ only in the case of the /v switch; ARGS goes inside
                    // the quoted inner command line.
                    arguments = Exts.F("/s /v\"/quiet /norestart {0}\"", args);
                }

                if (installer == "ISMSI2")
                {
                    setuptype = Exts.Installer.InstallshieldMSI;

                    arguments = Exts.F("/s /V\"/quiet /norestart {0}\"", args);
                }

                if (installer == "INNO")
                {
                    setuptype = Exts.Installer.Innosetup;

                    if (args == null)
                        arguments = "/silent";
                    else
                        arguments = Exts.F("/silent {0}", args);
                }

                if (installer == "INNO3")
                {
                    setuptype = Exts.Installer.Innosetup3;

                    if (args == null)
                        arguments = "/SILENT";
                    else
                        arguments = Exts.F("/SILENT {0}", args);
                }

                if (installer == "INNO2")
                {
                    setuptype = Exts.Installer.Innosetup2;

                    if (args == null)
                        arguments = "/VERYSILENT";
                    else
                        arguments = Exts.F("/VERYSILENT {0}", args);
                }

                if (installer == "MSPACKAGE")
                {
                    setuptype = Exts.Installer.MicrosoftSFX;

                    if (args == null)
                        arguments = "/Q";
                    else
                        arguments = Exts.F("/Q {0}", args);
                }

                if (installer == "MSIEXEC")
                {
                    setuptype = Exts.Installer.WindowsInstaller;

                    if (args == null)
                        arguments = "/quiet /norestart";
                    else
                        arguments = Exts.F("/quiet /norestart {0}", args);
                }

                // WINRARSFX and WINZIP set only the type and pass ARGS unchanged.
                if (installer == "WINRARSFX")
                {
                    setuptype = Exts.Installer.WinrarSFX;
                }

                if (installer == "UNKNOWN")
                {
                    setuptype = Exts.Installer.Unknown;
                    arguments = args;
                }

                if (installer == "WINZIP")
                {
                    setuptype = Exts.Installer.WinZIPSFX;
                }

                if (installer == null)
                {
                    setuptype = Exts.Installer.Unknown;
                    arguments = args;
                }
            }

            // process lowercases the path, only prepares .exe or .msi files that exist, and in
            // Start blocks until the installer exits. It then copies the exit code to
            // Environment.ExitCode and deletes the file when delete is true.
            prc = new process(file, arguments, delete, setuptype);
            prc.Start();
        }

        private void Prc_bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Each file in destDir is deleted on its own, and failures are ignored.
            // Directory.Delete is not recursive, so the folder stays if anything is left inside;
            // that error is swallowed too.
            DirectoryInfo di = new DirectoryInfo(destDir);

            foreach (FileInfo sub in di.GetFiles())
            {
                try
                {
                    label2.Text = Exts.F("Lösche: {0}", sub.FullName);
                    File.Delete(sub.FullName);
                }
                catch (Exception)
                {
                
                }
            }

            try
            {
                Directory.Delete(destDir);
            }
            catch (Exception)
            {
                
            }

            // Set registries
            for (int i = 0; i < post_reg_count; i++)
            {
                // Uses the same "key|name|value|type" format and rules as the pre-install loop.
                String[] values = ini.WertLesen("POST_REGISTRY", Exts.F("key{0}", i)).Split('|');

                if (values.Length < 4)
                    continue;

                String key = values[0];
                String name = values[1];
                String value = values[2].Replace("<NONE>", "");
                Microsoft.Win32.RegistryValueKind type = Microsoft.Win32.RegistryValueKind.String;

                if (values[3] == "STRING")
                {
                    type = Microsoft.Win32.RegistryValueKind.String;
                }

                if (values[3] == "DWORD")
                {
                    type = Microsoft.Win32.RegistryValueKind.DWord;
                }

                if (values[3] == "QWORD")
                {
                    type = Microsoft.Win32.RegistryValueKind.QWord;
                }

                label2.Text = Exts.F("Schreibe Wert {0} für \"{1}\" schreiben... ", value, name);
                registry.Write(key, name, value, type);
            }

            for (int i = 0; i < files_to_copy; i++)
            {
                // Each FILE{i} entry reads "source|destination", and the destination is
                // overwritten. An entry without '|' throws at values[1], and that exception is
                // swallowed with any copy error.
                String[] values = ini.WertLesen("FILECOPY", Exts.F("FILE{0}", i)).Split('|');

                try
                {
                    label2.Text = Exts.F("Kopiere: {0}", values[0]);

                    File.Copy(values[0], values[1], true);
                }
                catch (Exception)
                {
                    
                }
            }

            // Firewall & QoS Policies
            // QoS

            for (int i = 0; i < 255; i++)
            {
                // The section is scanned for policy0 to policy254. An entry is used only when it
                // splits into at least five ';' fields; the first three give name, application
                // path and DSCP value, and AddPolicy's other parameters keep their wildcard
                // defaults.
                string[] values = ini.WertLesen("QOS", Exts.F("policy{0}", i)).Split(';');

                if (values.Length > 4)
                {
                    Qos.AddPolicy(values[0], values[1], values[2]);
                }
            }

            for (int i = 0; i < 255; i++)
            {
                // Each rule{i} reads "name;app;action;direction". Any action text except Allow
                // becomes Block, and any direction except Out or In becomes Both. Example:
                // "Web;C:\w.exe;Allow;Both" adds an inbound and an outbound rule.
                string[] values = ini.WertLesen("FW", Exts.F("rule{0}", i)).Split(';');

                if (values.Length > 3)
                {
                    Firewall.Direction direction = Firewall.Direction.Outbound;
                    Firewall.Action action = Firewall.Action.Allow;

                    if (values[2] == "Allow")
                        action = Firewall.Action.Allow;
                    else if (values[2] == "Block")
                        action = Firewall.Action.Block;
                    else
                        action = Firewall.Action.Block;

                    if (values[3] == "Out")
                        direction = Firewall.Direction.Outbound;
                    else if (values[3] == "In")
                        direction = Firewall.Direction.Inbound;
                    else
                        direction = Firewall.Direction.Both;

                    label2.Text = "Schreibe Firewall Regeln... ";
                    Firewall.AddRule(values[0], values[1], direction, action);
                }
            }

            label2.Text = "Done...";

            // Pauses one second on the UI thread before the application exits.
            System.Threading.Thread.Sleep(1000);

            Application.Exit();
        }

        private void Prc_bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
    }
}
