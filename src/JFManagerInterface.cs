/*
 * Every value arrives as a string, counts and progress included; in the tests the download
 * statuses are "success" or "fail".
 */
namespace MLLoginForPC
{
    /// <summary>
    /// JFManager 檢查更新、下載、合併文件時通知界面
    /// </summary>
    public interface JFManagerInterface
    {
        void downloadscript_CRCFinish(string status);
        void downloadScriptFinish(string status);
        void startDownloadUpdateFile(string filename);
        void downloadProgress(string TotalProgress, string TotalSpeedInBytes, string TotalBytesReceived, string fileSize, string fileName);
        void finishDownload();
        void mergeProgress(string totalFileNumber, string currentFile);
        void finishMerge();
    }
}
