/*
 * Computes the standard CRC-32 of a file, streaming it in 80 KB blocks through a 256-entry lookup
 * table built once; the result is eight uppercase hex digits, so the text "123456789" gives
 * CBF43926.
 */
using System.IO;

namespace MLLoginForPC
{
    /// <summary>
    /// 文件的 CRC-32（zip 多項式），8 位大寫十六進位
    /// </summary>
    internal static class JFCRCTool
    {
        private static readonly uint[] table = createTable();

        private static uint[] createTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint value = i;
                for (int j = 0; j < 8; j++)
                {
                    // 0xEDB88320 is the bit-reversed zip polynomial, matching this right-shifting,
                    // least-significant-bit-first loop.
                    value = (value & 1) != 0 ? 0xEDB88320u ^ (value >> 1) : value >> 1;
                }
                result[i] = value;
            }
            return result;
        }

        //文件不存在時返回 ""
        public static string GetFileCRC32(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            // Starting at all ones and inverting at the end are part of the standard; without them
            // the digits would not match other CRC-32 tools.
            uint crc = 0xFFFFFFFFu;
            byte[] buffer = new byte[81920];
            using (FileStream stream = File.OpenRead(path))
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                    }
                }
            }
            return (crc ^ 0xFFFFFFFFu).ToString("X8");
        }
    }
}
