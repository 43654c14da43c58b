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

        private string configPath = JFHelpTool.GetProjectPath() + "\\config.ini";

        public void InitConfigFile()
        {
            if (!File.Exists(configPath))
            {
                INITool.Write(section, "GamePath", "", configPath);
                INITool.Write(section, "StartExeName", "cg.exe", configPath);
                INITool.Write(section, "PCVersion", "1.0.0", configPath);
                INITool.Write(section, "ServerVersion", "0", configPath);
                INITool.Write(section, "MarkettingFlag", "0", configPath);
                INITool.Write(section, "ScriptsCRCURL", "https://pcgame.example/update/script_CRC.ini", configPath);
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
            return INITool.Read(section, "StartExeName", "cg.exe", configPath);
        }

        public string getPCVersion()
        {
            return INITool.Read(section, "PCVersion", "1.0.0", configPath);
        }

        public string getServerVersion()
        {
            return INITool.Read(section, "ServerVersion", "0", configPath);
        }

        public void setServerVersion(string version)
        {
            INITool.Write(section, "ServerVersion", version, configPath);
        }

        //安裝事件已成功發送
        public bool getMarkettingFlag()
        {
            return "1".Equals(INITool.Read(section, "MarkettingFlag", "0", configPath));
        }

        public void setMarkettingFlag()
        {
            INITool.Write(section, "MarkettingFlag", "1", configPath);
        }

        public string getSricptsCRCINIDownloadURL()
        {
            return INITool.Read(section, "ScriptsCRCURL", "https://pcgame.example/update/script_CRC.ini", configPath);
        }

        public string readINIAllContent(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
