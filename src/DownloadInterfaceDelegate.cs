/*
 * Callbacks from JFDownloadTool: the start and finish pair serve update downloads, the other four
 * the script and script CRC downloads.
 */
namespace MLLoginForPC
{
    /// <summary>
    /// JFDownloadTool 下載開始、完成、失敗時的回調
    /// </summary>
    public interface DownloadInterfaceDelegate
    {
        void startDownloadFile();
        void finishDownloadFile();
        void finishScriptCRCFile();
        void finishScriptFile();
        void failedScriptCRCFile();
        void failedScriptFile();
    }
}
