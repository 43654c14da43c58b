/*
 * Stateless helpers for paths, process counts, timestamps, hashing, encoding and machine identity;
 * each method stands on its own.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace MLLoginForPC
{
    internal static class JFHelpTool
    {
        //啟動器所在資料夾，結尾不帶分隔符
        public static string GetProjectPath()
        {
            // Trailing separators are trimmed so callers can append "\\name", as JFConfigManager
            // does.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        public static bool ContainChinese(string text)
        {
            // Matches only the CJK Unified Ideographs block, so kana or Hangul alone give false.
            return Regex.IsMatch(text, @"\p{IsCJKUnifiedIdeographs}");
        }

        //同名進程數量
        public static int GetProcessCount(string processName)
        {
            // The name is given without ".exe", as Process.GetProcessesByName expects.
            return Process.GetProcessesByName(processName).Length;
        }

        public static string GetTimeStampForMSeconds()
        {
            // Milliseconds since the Unix epoch in UTC, as a decimal string.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        public static string Encrypt_MD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                // 32 lowercase hex characters of the hash of the UTF-8 bytes.
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        //第一個已啟用、非回環網卡的實體位址
        public static string getPCIndentification()
        {
            // Takes the first adapter in enumeration order that is up and not loopback; its
            // address is written without separators, and "" means no adapter qualified.
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return adapter == null ? "" : adapter.GetPhysicalAddress().ToString();
        }

        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string GetAPPVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
