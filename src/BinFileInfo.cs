/*
 * Splits a bin filename into one of four known type prefixes and the number after it; a name with
 * none of the prefixes keeps only filename, with typeName null and versionNumber 0.
 */
namespace MLLoginForPC
{
    /// <summary>
    /// 遊戲 bin 文件：bin\&lt;type&gt;&lt;version&gt;.bin
    /// </summary>
    public struct BinFileInfo
    {
        private static readonly string[] binTypes = { "Graphic_Joy_EX2_", "GraphicInfo_Joy_EX2_", "Anime_Joy_EX2_", "AnimeInfo_Joy_EX2_" };

        public string typeName;
        public int versionNumber;
        public string filename;

        public void init(string filename)
        {
            this.filename = filename;
            foreach (string type in binTypes)
            {
                int index = filename.LastIndexOf(type);
                if (index >= 0)
                {
                    typeName = type;
                    // E.g. bin\Graphic_Joy_EX2_13.bin yields 13; a suffix that is not a plain
                    // number makes int.Parse throw.
                    versionNumber = int.Parse(filename.Substring(index + type.Length).Replace(".bin", ""));
                    return;
                }
            }
        }
    }
}
