/*
 * Concatenates two files into a new one, first then second, so bytes [1,2] and [3] give [1,2,3];
 * any IO error is printed and returned as false.
 */
using System;
using System.IO;

namespace MLLoginForPC
{
    internal static class BinTool
    {
        //把 first 與 second 依次寫入 folder\name
        public static bool mergeBinFile(string first, string second, string folder, string name)
        {
            try
            {
                // Both inputs open before the output is created, so a missing input leaves no
                // output file; an existing output file is overwritten.
                using (FileStream firstStream = File.OpenRead(first))
                using (FileStream secondStream = File.OpenRead(second))
                using (FileStream output = File.Create(folder + "\\" + name))
                {
                    firstStream.CopyTo(output);
                    secondStream.CopyTo(output);
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }
    }
}
