/*
 * Plain carrier of one download entry's values, with no logic or validation.
 */
namespace MLLoginForPC
{
    /// <summary>
    /// script.ini 中需要下載的一個文件
    /// </summary>
    public class UpdateFileInfo
    {
        public string originFileName;
        public string downloadFileName;
        public string path;
        public string crc;
        public string section;
        public string downloadURL;
        public string methodType;
    }
}
