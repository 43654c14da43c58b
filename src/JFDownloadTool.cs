/*
 * Starts one asynchronous WebClient download as soon as it is constructed and reports the outcome
 * through DownloadInterfaceDelegate according to the type string. The progress fields are written
 * from WebClient's progress event and are meant to be polled; InitSpeed turns successive polls
 * into a rate. The instance is observed only through these public fields and the delegate.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace MLLoginForPC
{
    /// <summary>
    /// 下載一個文件到指定資料夾：scriptCRC 存為 script_CRC.ini，script 存為 script.ini，update 以網址最後一段命名
    /// </summary>
    internal class JFDownloadTool
    {
        public int Progress;
        public long DownloadBytes;
        public long TotalBytes;
        public long Speed;

        private long lastBytes;
        private string type;
        private string filePath;
        private DownloadInterfaceDelegate downloadDelegate;

        public JFDownloadTool(string url, DownloadInterfaceDelegate downloadDelegate, string type, string folder)
        {
            this.downloadDelegate = downloadDelegate;
            this.type = type;
            string fileName;
            if (type == "scriptCRC")
            {
                fileName = "script_CRC.ini";
            }
            else if (type == "script")
            {
                fileName = "script.ini";
            }
            else
            {
                string[] segments = url.Split('/');
                fileName = segments[segments.Length - 1];
            }
            filePath = folder + "\\" + fileName;
            if (type == "update")
            {
                // startDownloadFile fires only for update, before the transfer begins.
                downloadDelegate.startDownloadFile();
            }

            WebClient client = new WebClient();
            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            client.DownloadFileCompleted += Client_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(url), filePath);
        }

        //Speed：距上次調用以來每秒下載的字節數
        public void InitSpeed(int interval)
        {
            long bytes = DownloadBytes;
            // Interval is in milliseconds: 200000 new bytes over an interval of 500 give 400000
            // bytes per second; a zero or negative interval gives 0 and still moves the baseline.
            Speed = interval > 0 ? (bytes - lastBytes) * 1000 / interval : 0;
            lastBytes = bytes;
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
            DownloadBytes = e.BytesReceived;
            TotalBytes = e.TotalBytesToReceive;
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // On error or cancel the partial file is deleted, so nothing stays under the target
            // name; only script and scriptCRC have failure callbacks, any other type reports the
            // failure to the console only.
            if (e.Error != null || e.Cancelled)
            {
                Console.WriteLine("下載失敗：" + filePath + " " + e.Error);
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                if (type == "script")
                {
                    downloadDelegate.failedScriptFile();
                }
                else if (type == "scriptCRC")
                {
                    downloadDelegate.failedScriptCRCFile();
                }
                return;
            }
            // Success callbacks mirror the failure ones, with update ending in finishDownloadFile.
            if (type == "update")
            {
                downloadDelegate.finishDownloadFile();
            }
            else if (type == "script")
            {
                downloadDelegate.finishScriptFile();
            }
            else if (type == "scriptCRC")
            {
                downloadDelegate.finishScriptCRCFile();
            }
        }
    }
}
