/*
 * Keeps launcher settings in one [CONFIG] section of config.ini beside the executable; most
 * accessors are a single INITool call with a built-in default, so the file is reread on every
 * access and a missing key falls back to that default. InitConfigFile seeds all six keys only when
 * the file is absent, leaving an existing file untouched even if some keys are missing.
 */
using System.IO;
using System.Text;

namespace MLLoginForPC
{
    /// <summary>
    /// 啟動器設定：啟動器資料夾下的 config.ini，[CONFIG]
    /// </summary>
    internal class JFConfigManager
    {
        private const string section = "CONFIG";
        private const string defaultStartExeName = "cg.exe";
        private const string defaultPCVersion = "1.0.0";
        private const string defaultServerVersion = "0";
        private const string defaultScriptsCRCURL = "https://pcgame.example/update/script_CRC.ini";

        /// <summary>
        /// Fixed when the instance is created, from the launcher folder.
        /// </summary>
        private string configPath = JFHelpTool.GetProjectPath() + "\\config.ini";

        public void InitConfigFile()
        {
            // Each Write below rereads and rewrites the file; the first one creates it with the
            // [CONFIG] header.
            if (!File.Exists(configPath))
            {
                INITool.Write(section, "GamePath", "", configPath);
                INITool.Write(section, "StartExeName", defaultStartExeName, configPath);
                INITool.Write(section, "PCVersion", defaultPCVersion, configPath);
                INITool.Write(section, "ServerVersion", defaultServerVersion, configPath);
                INITool.Write(section, "MarkettingFlag", "0", configPath);
                INITool.Write(section, "ScriptsCRCURL", defaultScriptsCRCURL, configPath);
            }
        }

        public string getGamePath()
        {
            return INITool.Read(section, "GamePath", "", configPath);
        }

        public bool setGamePath(string path)
        {
            return INITool.Write(section, "GamePath", path, configPath) != 0;
        }

        public string getStartExeName()
        {
            return INITool.Read(section, "StartExeName", defaultStartExeName, configPath);
        }

        public string getPCVersion()
        {
            return INITool.Read(section, "PCVersion", defaultPCVersion, configPath);
        }

        public string getServerVersion()
        {
            return INITool.Read(section, "ServerVersion", defaultServerVersion, configPath);
        }

        public void setServerVersion(string version)
        {
            INITool.Write(section, "ServerVersion", version, configPath);
        }

        //安裝事件已成功發送
        public bool getMarkettingFlag()
        {
            // Only the exact text "1" counts as set; any other value or a missing key reads as
            // false.
            return "1".Equals(INITool.Read(section, "MarkettingFlag", "0", configPath));
        }

        public void setMarkettingFlag()
        {
            INITool.Write(section, "MarkettingFlag", "1", configPath);
        }

        public string getSricptsCRCINIDownloadURL()
        {
            return INITool.Read(section, "ScriptsCRCURL", defaultScriptsCRCURL, configPath);
        }

        public string readINIAllContent(string path)
        {
            // Reads the given path, not configPath, and as UTF-8, while INITool uses the system
            // default encoding.
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
