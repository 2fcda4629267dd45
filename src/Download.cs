using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;

namespace PostInstaller
{
    /// <summary>
    /// Wraps one WebClient file download and raises its progress and completion as this class's own
    /// events. They arrive on whatever thread WebClient uses for callbacks, so UI subscribers must
    /// marshal them themselves.
    /// </summary>
    public class Download : IDisposable
    {
        /// <summary>
        /// All necessary conmponents for downloading new files
        /// </summary>
        private WebClient wc;
        private Uri url;
        private string target;

        /// <summary>
        /// Download Event when finish the download
        /// </summary>
        public class DownloadFinishEventArgs : EventArgs
        {
            public  ProgressBarStyle Style { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Run on call event
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public delegate void DownloadFinishEventHandler(Object source, DownloadFinishEventArgs e);

        /// <summary>
        /// Call Download finisheed
        /// </summary>
        public event DownloadFinishEventHandler DownloadFinish;


        /// <summary>
        /// Download Event when the download progress changes
        /// </summary>
        public class DownloadProgressEventArgs : EventArgs
        {
            public int percent { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Run on call event
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public delegate void DownloadProgressEventHandler(Object source, DownloadProgressEventArgs e);

        /// <summary>
        /// Call Download changed
        /// </summary>
        public event DownloadProgressEventHandler DownloadProgress;

        /// <summary>
        /// Construct an new class
        /// </summary>
        /// <param name="filename">Target filename to download</param>
        /// <param name="url">Url to download from</param>
        public Download(string filename, string url)
        {
            // A null url leaves every field unset. Start then fails on the null client and exits
            // the application.
            if (url != null)
            {
                target = filename;
                // A malformed url throws UriFormatException here in the constructor, not in Start.
                this.url = new Uri(url);
                wc = new WebClient();
                wc.DownloadProgressChanged += Wc_DownloadProgressChanged;
                wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
            }
        }

        /// <summary>
        /// Download File on finish
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Failure and cancellation end the application instead of raising DownloadFinish, so
            // subscribers only ever see a successful download.
            if (e.Error != null || e.Cancelled)
                Application.Exit();
            else
                OnDownloadFinish();
        }

        /// <summary>
        /// Downloading on download changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadProgress(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive);
        }

        /// <summary>
        /// Dispose variables
        /// </summary>
        public void Dispose()
        {
            wc?.Dispose();
        }

        /// <summary>
        /// Download now
        /// </summary>
        public void Start()
        {
            try
            {
                // Returns as soon as the transfer is queued, and completion arrives later through
                // Wc_DownloadFileCompleted. Only errors thrown synchronously reach the catch
                // below.
                wc.DownloadFileAsync(url, target);
            }
            catch (Exception)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Call DownloadFinish
        /// </summary>
        protected virtual void OnDownloadFinish()
        {
            DownloadFinishEventArgs e = new DownloadFinishEventArgs();

            e.Style = ProgressBarStyle.Marquee;
            e.Message = "Installieren...";

            DownloadFinish?.Invoke(this, e);
        }

        /// <summary>
        /// Call DownloadProgress
        /// </summary>
        protected virtual void OnDownloadProgress(int percent, long haveBytes, long toLoad)
        {
            DownloadProgressEventArgs e = new DownloadProgressEventArgs();

            e.percent = percent;
            double haveKb, toLoadKb;

            // Bytes become KB rounded to two decimals, e.g. 1536 bytes shows as 1.5 KB. An unknown
            // length is reported as -1 and shows as about zero.
            haveKb = haveBytes / 1024.0;
            toLoadKb = toLoad / 1024.0;

            e.Message = Exts.F("Download: {0} ({1} KB/ {2} KB)", target, Math.Round(haveKb, 2), Math.Round(toLoadKb, 2));

            DownloadProgress?.Invoke(this, e);
        }
    }
}
