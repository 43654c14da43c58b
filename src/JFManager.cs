/*
 * Drives a game launcher: it finds and starts the game executable, edits the game's display INI
 * file, asks a notice service whether the player may enter, posts signed event logs, reads the
 * server list and brings game files up to date. The update path runs in this order. First,
 * downloadScript_CRC and checkScriptINI fetch and verify script.ini. Next, checkAllFiles compares
 * script.ini with the installed files and fills two lists. Then downloadUpdateFile and
 * finishDownloadFile work through the queue one file at a time while a timer reports progress.
 * Finally, handleDownloadFileMerge joins the downloaded .bin pieces and moves everything into the
 * game folder. All of these steps share one lazily built instance, its config manager, the temp
 * download folder, and the current download and callback fields, and the asynchronous steps report
 * through JFManagerInterface or JFEnterGameInterface callbacks rather than return values.
 */
using MLLoginForPC;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Threading;

namespace MLLoginForPC
{
    /// <summary>
    /// Implements DownloadInterfaceDelegate, so the JFDownloadTool objects created here get this
    /// instance as their delegate. The constructor is private, so the only instance comes from
    /// shared.
    /// </summary>
    internal class JFManager : DownloadInterfaceDelegate
    {
        /// <summary>
        /// Public static flag. checkNotiFlag resets it to false when the notice request throws.
        /// </summary>
        public static bool enterGameFlag = false;

        /// <summary>
        /// The single instance. It stays null until shared is first read.
        /// </summary>
        private static JFManager shareObj;

        private JFManager()
        {
        }

        /// <summary>
        /// Builds the instance on first access in a fixed order: the object, its config manager,
        /// the config file initialisation, then the temp download folder.
        /// </summary>
        public static JFManager shared
        {
            get
            {
                if (shareObj == null)
                {
                    JFManager.shareObj = new JFManager();
                    JFManager.shareObj.configMgr = new JFConfigManager();
                    JFManager.shareObj.configMgr.InitConfigFile();
                    // This does not recurse. shareObj is already set at this point, so the getter
                    // just returns the same object.
                    JFManager.shared.createTempDownloadFile();
                }
                return JFManager.shareObj;
            }
        }

        /// <summary>
        /// Makes sure a tempdownloadFiles folder exists under the project path and stores it in
        /// tempBinPath. Every download and merge step below reads and writes pieces there.
        /// </summary>
        private void createTempDownloadFile()
        {
            string text = JFHelpTool.GetProjectPath() + "\\tempdownloadFiles";
            bool flag = !Directory.Exists(text);
            if (flag)
            {
                Directory.CreateDirectory(text);
            }
            this.tempBinPath = text;
        }

        /// <summary>
        /// Grants the current Windows user Modify rights on the folder. The rule is added to the
        /// folder's existing security descriptor before it is written back, so rules already on the
        /// folder are kept.
        /// </summary>
        private void setFileRole(string foldPath)
        {
            DirectorySecurity directorySecurity = Directory.GetAccessControl(foldPath);
            // ObjectInherit together with ContainerInherit makes the new rule also apply to files
            // and subfolders inside the folder.
            directorySecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.Modify, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(foldPath, directorySecurity);
        }

        /// <summary>
        /// Applies that rule to the game's data folder, where the display setting is written, and
        /// to its bin folder, where merged .bin files are installed.
        /// </summary>
        public void setGameFileRole()
        {
            string text = this.configMgr.getGamePath() + "\\data";
            string text2 = this.configMgr.getGamePath() + "\\bin";
            this.setFileRole(text);
            this.setFileRole(text2);
        }

        /// <summary>
        /// Maps the ScreenMode value under [DISPLAY] in data\CG-Setup.ini to 1 for NORMAL and 2 for
        /// FULLSCREEN. Any other value, including the empty default returned when the key is
        /// missing, also gives 1.
        /// </summary>
        public int getCurrentWindowSetting()
        {
            string text = this.configMgr.getGamePath() + "\\data\\CG-Setup.ini";
            string screenMode = this.getScreenMode(text);
            bool flag = screenMode == "NORMAL";
            int result;
            if (flag)
            {
                result = 1;
            }
            else
            {
                bool flag2 = screenMode == "FULLSCREEN";
                if (flag2)
                {
                    result = 2;
                }
                else
                {
                    result = 1;
                }
            }
            return result;
        }

        /// <summary>
        /// The reverse of getCurrentWindowSetting. Passing 2 writes FULLSCREEN, and any other
        /// number, such as 0 or 3, writes NORMAL.
        /// </summary>
        public bool setWindowSetting(int flag)
        {
            string text = this.configMgr.getGamePath() + "\\data\\CG-Setup.ini";
            string text2 = "NORMAL";
            bool flag2 = flag == 2;
            if (flag2)
            {
                text2 = "FULLSCREEN";
            }
            return this.saveScreenMode(text2, text);
        }

        /// <summary>
        /// Writes ScreenMode under [DISPLAY]. The result is true whenever INITool.Write returns a
        /// non-zero value.
        /// </summary>
        public bool saveScreenMode(string sm, string path)
        {
            return INITool.Write("DISPLAY", "ScreenMode", sm, path) != 0;
        }

        /// <summary>
        /// Reads ScreenMode under [DISPLAY], falling back to an empty string, which
        /// getCurrentWindowSetting treats as windowed.
        /// </summary>
        public string getScreenMode(string path)
        {
            return INITool.Read("DISPLAY", "ScreenMode", "", path);
        }

        /// <summary>
        /// True only when the configured start executable exists inside the configured game folder.
        /// </summary>
        public bool canOpenGame()
        {
            return File.Exists(this.configMgr.getGamePath() + "\\" + this.configMgr.getStartExeName());
        }

        /// <summary>
        /// Validates before saving. Because &amp;&amp; stops at the first false operand,
        /// setGamePath is called only if the start executable exists under the given folder.
        /// </summary>
        public bool saveGamePathAction(string path)
        {
            return File.Exists(path + "\\" + this.configMgr.getStartExeName()) && this.configMgr.setGamePath(path);
        }

        /// <summary>
        /// Returns the full path of the start executable, or null when that file does not exist.
        /// </summary>
        private string getGamePath()
        {
            string text = this.configMgr.getGamePath() + "\\" + this.configMgr.getStartExeName();
            bool flag = File.Exists(text);
            string result;
            if (flag)
            {
                result = text;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Checks the launcher's own project path with JFHelpTool.ContainChinese and shows a
        /// warning dialog when it reports a match. An exception is shown in a message box instead
        /// of propagating, and the method returns whatever flag held at that point.
        /// </summary>
        public bool judgeChinesePath()
        {
            bool flag = false;
            try
            {
                string projectPath = JFHelpTool.GetProjectPath();
                flag = JFHelpTool.ContainChinese(projectPath);
                if (flag)
                {
                    MessageBox.Show(new string(new char[]
                        {
                            '注',
                            '意',
                            '：',
                            '如',
                            '出',
                            '現',
                            '此',
                            '提',
                            '示',
                            '，',
                            '則',
                            '需',
                            '把',
                            '啟',
                            '動',
                            '器',
                            '關',
                            '閉',
                            '，',
                            '並',
                            '把',
                            '安',
                            '裝',
                            '文',
                            '件',
                            '夾',
                            '名',
                            '稱',
                            '改',
                            '為',
                            '英',
                            '文',
                            '或',
                            '繁',
                            '體',
                            '中',
                            '文',
                            '後',
                            '再',
                            '次',
                            '打',
                            '開',
                            '啟',
                            '動',
                            '器',
                            '即',
                            '可',
                            '修',
                            '復',
                            '。'
                        }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return flag;
        }

        /// <summary>
        /// Starts the executable directly, because UseShellExecute is false, with the argument
        /// CGstart. The working directory is the executable's own folder, so relative paths inside
        /// the game resolve against its install folder.
        /// </summary>
        public void openGame()
        {
            string gamePath = this.getGamePath();
            Process process = new Process();
            process.StartInfo.FileName = gamePath;
            process.StartInfo.Arguments = "CGstart";
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(gamePath);
            process.StartInfo.UseShellExecute = false;
            process.Start();
            // Close only frees this Process object. The started game keeps running.
            process.Close();
        }

        /// <summary>
        /// Counts running processes using the start executable's name with ".exe" removed; for a
        /// name like game.exe the count is taken for game.
        /// </summary>
        public int getGameAppOpenCount()
        {
            return JFHelpTool.GetProcessCount(this.configMgr.getStartExeName().Replace(".exe", ""));
        }

        /// <summary>
        /// Asks the notice service whether the player may enter the game and reports the answer
        /// through callback.enterGame(canEnter, noticeState, noticeData, noticeType). A null
        /// callback is accepted and simply receives nothing. An empty response, a non-1000 code or
        /// any exception all fall back to enterGame(true, false, null, "0"), so the player is let
        /// in whenever the service cannot be read.
        /// </summary>
        public void checkNotiFlag(JFEnterGameInterface callback)
        {
            string action = "https://pcgame.example/game/notice";
            string signKey = "<NOTICE_SIGNATURE_KEY>"; //请求的key
            string gameCode = "MLBB"; //请求的code
            string timeStampForMSeconds = JFHelpTool.GetTimeStampForMSeconds(); //取得当前时间
            string pcversion = this.configMgr.getPCVersion(); //当前启动器版本
            string serverVersion = this.configMgr.getServerVersion();
            // The MD5 input joins the game code, timestamp, server version, launcher version and
            // key in that order, which differs from the order of the query parameters. Only the
            // hash is sent, never the key. The server version is the one
            // updateServerNameListVersionValue copied from ServerNames.ini.
            string signature = JFHelpTool.Encrypt_MD5(gameCode + timeStampForMSeconds + serverVersion + pcversion + signKey);
            string param = string.Format("timestamp={0}&signature={1}&gamecode={2}&gameVersion={3}&startVersion={4}", new object[]
            {
                timeStampForMSeconds,
                signature,
                gameCode,
                serverVersion,
                pcversion
            });
            try
            {
                TcpClientHttpRequest tcpClientHttpRequest = new TcpClientHttpRequest
                {
                    Method = "POST",
                    Action = action
                };

                tcpClientHttpRequest.Send(param);
                // The response body is parsed as JSON. JavaScriptSerializer turns a JSON object
                // into a Dictionary<string, object>, so a body that is not an object, or one
                // missing the code, data, state or flag key, throws and ends in the catch
                // fallback.
                if (!string.IsNullOrEmpty(tcpClientHttpRequest.Response.Xml))
                {
                    //JSON 反序列化获取结果
                    JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                    var dictionary = (Dictionary<string, object>)javaScriptSerializer.DeserializeObject(tcpClientHttpRequest.Response.Xml);
                    var code = (string)dictionary["code"];
                    // Code "1000" is the normal answer. A state of "0" marks an active notice, and
                    // in that case the whole data dictionary is handed over as noticeData.
                    if ("1000".Equals(code))
                    {
                        bool canEnter = true;
                        bool noticeState = false;
                        Dictionary<string, object> noticeData = null;
                        var data = (Dictionary<string, object>)dictionary["data"];
                        noticeState = ((string)data["state"]).Equals("0");
                        if (noticeState)
                        {
                            noticeData = data;
                        }
                        // A flag of "2" blocks entry. noticeType defaults to "1" and becomes "2"
                        // only when data has gameInfo but no startInfo; data that contains both
                        // keys still gives "1".
                        if (((string)data["flag"]).Equals("2"))
                        {
                            if (callback != null)
                            {
                                string noticeType = "1";
                                if (!data.ContainsKey("startInfo") && data.ContainsKey("gameInfo"))
                                {
                                    noticeType = "2";
                                }
                                callback.enterGame(false, noticeState, noticeData, noticeType);
                            }
                        }
                        else
                        {
                            // Any other flag allows entry only when it is "0". A flag of "1", for
                            // example, gives canEnter false with noticeType "0".
                            canEnter = ((string)data["flag"]).Equals("0");
                            if (callback != null)
                            {
                                callback.enterGame(canEnter, noticeState, noticeData, "0");
                            }
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback.enterGame(true, false, null, "0");
                        }
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback.enterGame(true, false, null, "0");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the network call through a bad cast, resets enterGameFlag and
                // still lets the player in.
                Console.WriteLine(ex);
                JFManager.enterGameFlag = false;
                if (callback != null)
                {
                    callback.enterGame(true, false, null, "0");
                }
            }
        }

        /// <summary>
        /// Posts a start_game event and ignores the reply. The signature hashes the event name,
        /// source, machine id, timestamp and key in that order; gamecode is sent but not signed.
        /// Exceptions are only written to the console.
        /// </summary>
        public void sendStartGameEventToServer()
        {
            string action = "https://log.example/ads/eventlog";
            string signKey = "<EVENT_SIGNATURE_KEY>";
            string machineId = JFHelpTool.getPCIndentification();
            string eventName = "start_game";
            string timeStampForMSeconds = JFHelpTool.GetTimeStampForMSeconds();
            string comeFrom = "pc";
            string gameCode = "MLBB";
            string signature = JFHelpTool.Encrypt_MD5(eventName + comeFrom + machineId + timeStampForMSeconds + signKey);
            string param = string.Format("machineid={0}&event_name={1}&timestamp={2}&comefrom={3}&signature={4}&gamecode={5}", new object[]
            {
                machineId,
                eventName,
                timeStampForMSeconds,
                comeFrom,
                signature,
                gameCode
            });
            try
            {
                TcpClientHttpRequest tcpClientHttpRequest = new TcpClientHttpRequest
                {
                    Method = "POST",
                    Action = action
                };
                tcpClientHttpRequest.Send(param);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Posts an installation event until one attempt succeeds. It runs only while the config's
        /// marketing flag is unset, and a "1000" reply sets that flag so later calls skip the send.
        /// An empty reply or any other code retries by calling itself while the static
        /// markettingNumberFlag is below 2. Starting from 0, that allows at most three attempts in
        /// total, and each attempt uses a fresh timestamp and signature. An exception ends the
        /// attempts without a retry.
        /// </summary>
        public void sendMarkettingData()
        {
            bool markettingFlag = this.configMgr.getMarkettingFlag();
            if (!markettingFlag)
            {
                string action = "https://log.example/ads/eventlog";
                string signKey = "<EVENT_SIGNATURE_KEY>";
                string machineId = JFHelpTool.getPCIndentification();
                string eventName = "installation";
                string timeStampForMSeconds = JFHelpTool.GetTimeStampForMSeconds();
                string comeFrom = "pc";
                string gameCode = "MLBB";
                string signature = JFHelpTool.Encrypt_MD5(eventName + comeFrom + machineId + timeStampForMSeconds + signKey);
                string param = string.Format("machineid={0}&event_name={1}&timestamp={2}&comefrom={3}&signature={4}&gamecode={5}", new object[]
                {
                    machineId,
                    eventName,
                    timeStampForMSeconds,
                    comeFrom,
                    signature,
                    gameCode
                });
                try
                {
                    TcpClientHttpRequest tcpClientHttpRequest = new TcpClientHttpRequest
                    {
                        Method = "POST",
                        Action = action
                    };
                    tcpClientHttpRequest.Send(param);
                    Console.WriteLine(tcpClientHttpRequest.Response.Xml);
                    bool flag = !string.IsNullOrEmpty(tcpClientHttpRequest.Response.Xml);
                    if (flag)
                    {
                        JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                        string code = (string)((IDictionary<string, object>)javaScriptSerializer.DeserializeObject(tcpClientHttpRequest.Response.Xml))["code"];
                        bool flag2 = !"1000".Equals(code);
                        if (flag2)
                        {
                            // Example with the counter at 0: the first failure raises it to 1 and
                            // retries, the second raises it to 2 and retries, and a third failure
                            // stops because 2 is not below 2.
                            bool flag3 = JFManager.markettingNumberFlag < 2;
                            if (flag3)
                            {
                                JFManager.markettingNumberFlag++;
                                this.sendMarkettingData();
                            }
                        }
                        else
                        {
                            bool flag4 = "1000".Equals(code);
                            if (flag4)
                            {
                                this.configMgr.setMarkettingFlag();
                            }
                        }
                    }
                    else
                    {
                        bool flag5 = JFManager.markettingNumberFlag < 2;
                        if (flag5)
                        {
                            JFManager.markettingNumberFlag++;
                            this.sendMarkettingData();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        private static int SortCompare(ServerInfo AF1, ServerInfo AF2)
        {
            bool flag = !string.IsNullOrEmpty(AF1.numberId) || !string.IsNullOrEmpty(AF2.numberId);
            int result;
            if (flag)
            {
                result = -1;
            }
            else
            {
                bool flag2 = AF1.aryIndex == AF2.aryIndex;
                if (flag2)
                {
                    bool flag3 = int.Parse(AF1.numberId) <= int.Parse(AF2.numberId);
                    if (flag3)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 1;
                    }
                }
                else
                {
                    bool flag4 = AF1.aryIndex != AF2.aryIndex;
                    if (flag4)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the version field of ServerNames.ini into the config, and checkNotiFlag later
        /// signs and sends that value as gameVersion. Nothing is written when the file is missing
        /// or has no version key.
        /// </summary>
        public void updateServerNameListVersionValue()
        {
            Dictionary<string, object> textForServerNameFile = this.getServerNameList();
            bool flag = textForServerNameFile != null && textForServerNameFile.ContainsKey("version");
            if (flag)
            {
                string text = (string)textForServerNameFile["version"];
                this.configMgr.setServerVersion(text);
            }
        }

        /// <summary>
        /// Parses the whole of ServerNames.ini as JSON even though it has an .ini name. Returns
        /// null when the file is missing. The cast throws if the top level of the file is not a
        /// JSON object.
        /// </summary>
        public Dictionary<string, object> getServerNameList()
        {
            string text = this.configMgr.getGamePath() + "\\ServerNames.ini";
            bool flag = File.Exists(text);
            Dictionary<string, object> result;
            if (flag)
            {
                string value = this.configMgr.readINIAllContent(text);
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                result = (Dictionary<string, object>)javaScriptSerializer.DeserializeObject(value);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Reads data\argument.ini and returns its servers grouped by aryName, or null when that
        /// file is missing. Server names come from the data array of ServerNames.ini when present;
        /// otherwise ServerInfo.init receives null.
        /// </summary>
        public List<List<ServerInfo>> getServers()
        {
            string argumentPath = this.configMgr.getGamePath() + "\\data\\argument.ini";
            List<List<ServerInfo>> result;
            if (File.Exists(argumentPath))
            {
                Dictionary<string, object> serverNameList = this.getServerNameList();
                List<object> serverNames = null;
                if (serverNameList != null && serverNameList.ContainsKey("data"))
                {
                    serverNames = ((object[])serverNameList["data"]).ToList();
                }
                List<List<ServerInfo>> groups = new List<List<ServerInfo>>();
                List<ServerInfo> servers = new List<ServerInfo>();
                // Splits the file on each " IP:" marker, ignoring case. Element 0 is the text
                // before the first marker, which is why the loop starts at 1; for "head IP:a IP:b"
                // the records handled are "a" and "b".
                string[] records = Regex.Split(this.configMgr.readINIAllContent(argumentPath), " IP:", RegexOptions.IgnoreCase);
                for (int i = 1; i < records.Length; i++)
                {
                    string record = records[i];
                    // item starts as default(ServerInfo), and init fills it from one record and
                    // the server-name list.
                    ServerInfo item = default(ServerInfo);
                    item.init(record, serverNames);
                    servers.Add(item);
                }
                // Writes the parsed list as JSON to standard error.
                Console.Error.WriteLine(JsonConvert.SerializeObject(servers));

                // Groups only consecutive servers. A new group starts whenever aryName differs
                // from the first entry of the last group, so the names A, A, B, A give groups [A,
                // A], [B], [A] with aryIndex 0, 0, 1, 2.
                foreach (var server in servers)
                {
                    List<ServerInfo> group = null;
                    if (groups.Count <= 0 || !groups[groups.Count - 1][0].aryName.Equals(server.aryName))
                    {
                        group = new List<ServerInfo>();
                        groups.Add(group);
                    }
                    else
                    {
                        group = groups[groups.Count - 1];
                    }

                    // The index is set on the local item before it is added to the group, and
                    // aryIndex is that group's position in groups.
                    ServerInfo item = server;
                    item.aryIndex = groups.Count - 1;
                    group.Add(item);
                }

                result = groups;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the update plan from script.ini and returns true when at least one file needs
        /// downloading. It first records the highest-versioned installed .bin of each type, then
        /// walks every section of script.ini. Each needed file goes into both lists. allupdateFiles
        /// is kept whole so handleGameFileMerge can look up target paths, while tempAllupdateFiles
        /// is the queue the download methods consume from the front.
        /// </summary>
        public bool checkAllFiles()
        {
            // All three collections are cleared first, so a second call starts from an empty plan
            // instead of adding duplicates.
            this.allupdateFiles.Clear();
            this.tempAllupdateFiles.Clear();
            this.curBinInfoDic.Clear();
            string scriptPath = this.configMgr.getGamePath() + "\\script.ini";
            string binPath = this.configMgr.getGamePath() + "\\bin";
            List<string> sections = INITool.ReadAllSections(scriptPath);
            foreach (string binFile in Directory.GetFiles(binPath, "*.bin"))
            {
                string binName = binFile.Replace(binPath + "\\", "");
                // Only .bin files with one of the four Joy_EX2 prefixes and without _CH go into
                // the version table; other .bin files are ignored.
                bool flag = binName.Contains("Graphic_Joy_EX2_") || binName.Contains("GraphicInfo_Joy_EX2_") || binName.Contains("Anime_Joy_EX2_") || binName.Contains("AnimeInfo_Joy_EX2_");
                if (flag)
                {
                    bool flag2 = !binName.Contains("_CH");
                    if (flag2)
                    {
                        BinFileInfo item = default(BinFileInfo);
                        item.init(binName);
                        // When two installed files share a typeName, the higher versionNumber
                        // wins, so with versions 7 and 9 present the entry keeps 9.
                        bool flag3 = this.curBinInfoDic.ContainsKey(item.typeName);
                        if (flag3)
                        {
                            BinFileInfo binFileInfo = this.curBinInfoDic[item.typeName];
                            bool flag4 = item.versionNumber > binFileInfo.versionNumber;
                            if (flag4)
                            {
                                this.curBinInfoDic[item.typeName] = item;
                            }
                        }
                        else
                        {
                            this.curBinInfoDic.Add(item.typeName, item);
                        }
                    }
                }
            }
            for (int i = 0; i < sections.Count; i++)
            {
                string section = sections[i];
                string methodType = INITool.Read(section, "method", "", scriptPath);
                string crc = INITool.Read(section, "crc", "", scriptPath);
                string path = INITool.Read(section, "path", "", scriptPath);
                string filename = INITool.Read(section, "filename", "", scriptPath);
                string url = INITool.Read(section, "url", "", scriptPath);
                // The path value is joined directly to filename, so path needs its own trailing
                // backslash. For example, bin\ plus a.bin gives game folder\bin\a.bin.
                string gameFilePath = this.configMgr.getGamePath() + "\\" + path + filename;
                // A section is skipped entirely when its path plus filename would land outside the
                // game folder, or its filename outside the temp folder. For example, a path
                // starting with ..\ resolves above the game folder.
                if (!this.isInsideFolder(this.configMgr.getGamePath(), gameFilePath) || !this.isInsideFolder(this.tempBinPath, this.tempBinPath + "\\" + filename))
                {
                    continue;
                }
                // For replace sections, the file is queued when it is missing or when its CRC32
                // differs from the section's crc. A matching file is left alone.
                bool flag5 = "replace".Equals(methodType);
                if (flag5)
                {
                    // The CRC is read before the existence check, but it is only compared when the
                    // file exists.
                    string fileCRC = JFCRCTool.GetFileCRC32(gameFilePath);
                    bool flag6 = File.Exists(gameFilePath);
                    if (flag6)
                    {
                        bool flag7 = !fileCRC.Equals(crc);
                        if (flag7)
                        {
                            UpdateFileInfo updateFileInfo = new UpdateFileInfo();
                            updateFileInfo.originFileName = filename;
                            updateFileInfo.downloadFileName = filename;
                            updateFileInfo.path = gameFilePath;
                            updateFileInfo.crc = crc;
                            updateFileInfo.section = section;
                            updateFileInfo.downloadURL = url;
                            updateFileInfo.methodType = "replace";
                            this.allupdateFiles.Add(updateFileInfo);
                            this.tempAllupdateFiles.Add(updateFileInfo);
                        }
                    }
                    else
                    {
                        UpdateFileInfo updateFileInfo = new UpdateFileInfo();
                        updateFileInfo.originFileName = filename;
                        updateFileInfo.downloadFileName = filename;
                        updateFileInfo.path = gameFilePath;
                        updateFileInfo.crc = crc;
                        updateFileInfo.section = section;
                        updateFileInfo.downloadURL = url;
                        updateFileInfo.methodType = "replace";
                        this.allupdateFiles.Add(updateFileInfo);
                        this.tempAllupdateFiles.Add(updateFileInfo);
                    }
                }
                else
                {
                    // For append sections, the download name is the last /-separated segment of
                    // the URL, and that name must also stay inside the temp folder. Sections with
                    // any other method value add nothing to the plan.
                    bool flag8 = "append".Equals(methodType);
                    if (flag8)
                    {
                        string[] urlParts = url.Split(new char[]
                        {
                            '/'
                        });
                        string downloadName = urlParts[urlParts.Length - 1];
                        if (!this.isInsideFolder(this.tempBinPath, this.tempBinPath + "\\" + downloadName))
                        {
                            continue;
                        }
                        string binType = "";
                        // binType becomes the last installed type name, in dictionary enumeration
                        // order, that appears inside the section name. If none matches, the piece
                        // is always queued.
                        foreach (string typeName in this.curBinInfoDic.Keys)
                        {
                            bool flag9 = section.Contains(typeName);
                            if (flag9)
                            {
                                binType = typeName;
                            }
                        }
                        bool flag10 = "".Equals(binType);
                        if (flag10)
                        {
                            UpdateFileInfo updateFileInfo = new UpdateFileInfo();
                            updateFileInfo.originFileName = filename;
                            updateFileInfo.downloadFileName = downloadName;
                            updateFileInfo.path = gameFilePath;
                            updateFileInfo.crc = crc;
                            updateFileInfo.section = section;
                            updateFileInfo.downloadURL = url;
                            updateFileInfo.methodType = "append";
                            this.allupdateFiles.Add(updateFileInfo);
                            this.tempAllupdateFiles.Add(updateFileInfo);
                        }
                        else
                        {
                            string[] sectionParts = section.Split(new char[]
                            {
                                '_'
                            });
                            // With a matching type, the section's last _-separated part is parsed
                            // as its version, and the piece is queued only if it is not older than
                            // the installed file. A section ending _12 is queued when the
                            // installed version is 11 or 12 and skipped when it is 13. A
                            // non-numeric suffix makes int.Parse throw out of this method.
                            bool flag11 = int.Parse(sectionParts[sectionParts.Length - 1]) >= this.curBinInfoDic[binType].versionNumber;
                            if (flag11)
                            {
                                UpdateFileInfo updateFileInfo = new UpdateFileInfo();
                                updateFileInfo.originFileName = filename;
                                updateFileInfo.downloadFileName = downloadName;
                                updateFileInfo.path = gameFilePath;
                                updateFileInfo.crc = crc;
                                updateFileInfo.section = section;
                                updateFileInfo.downloadURL = url;
                                updateFileInfo.methodType = "append";
                                this.allupdateFiles.Add(updateFileInfo);
                                this.tempAllupdateFiles.Add(updateFileInfo);
                            }
                        }
                    }
                }
            }
            return this.allupdateFiles.Count > 0;
        }

        /// <summary>
        /// True only for a path strictly below baseFolder once both are normalised with
        /// Path.GetFullPath, which resolves . and .. segments. The appended backslash stops a
        /// sibling folder such as C:\GameX from matching C:\Game, and the length test excludes the
        /// folder itself. Any path that GetFullPath rejects gives false.
        /// </summary>
        private bool isInsideFolder(string baseFolder, string fullPath)
        {
            try
            {
                string root = Path.GetFullPath(baseFolder + "\\");
                string target = Path.GetFullPath(fullPath);
                return target.Length > root.Length && target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks script.ini against the crc in the [CRC] section of script_CRC.ini, the file that
        /// downloadScript_CRC fetches. Returns 0 when no crc is recorded. Returns 1 when script.ini
        /// matches, after calling downloadScriptFinish("success") right away. Returns 2 when
        /// script.ini is missing or differs and a new download was requested.
        /// </summary>
        public int checkScriptINI(JFManagerInterface callback)
        {
            string crcPath = this.configMgr.getGamePath() + "\\script_CRC.ini";
            string crc = INITool.Read("CRC", "crc", "", crcPath);
            string url = INITool.Read("CRC", "url", "", crcPath);
            int result;
            if ("".Equals(crc))
            {
                result = 0;
            }
            else
            {
                string scriptPath = this.configMgr.getGamePath() + "\\script.ini";
                if (File.Exists(scriptPath))
                {
                    if (JFCRCTool.GetFileCRC32(scriptPath).Equals(crc))
                    {
                        callback.downloadScriptFinish("success");
                        result = 1;
                    }
                    else
                    {
                        this.downloadScript(callback, url);
                        result = 2;
                    }
                }
                else
                {
                    this.downloadScript(callback, url);
                    result = 2;
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing for an empty url. Otherwise it stores the callback for the completion
        /// handlers and deletes the existing script.ini, only logging a delete that fails. It then
        /// starts a JFDownloadTool tagged script, downloading into the game folder with this object
        /// as its delegate.
        /// </summary>
        private void downloadScript(JFManagerInterface callback, string url)
        {
            bool flag = url != "";
            if (flag)
            {
                this._downloadUpdateFileCallback = callback;
                string text = this.configMgr.getGamePath() + "\\script.ini";
                bool flag2 = File.Exists(text);
                if (flag2)
                {
                    try
                    {
                        File.Delete(text);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                this.curDownload = new JFDownloadTool(url, this, "script", this.configMgr.getGamePath());
            }
        }

        /// <summary>
        /// Completion handler for the script and script_CRC downloads. Each handler clears
        /// curDownload, so timer ticks stop reporting it, then passes "success" or "fail" to the
        /// callback stored by the last request, if there is one.
        /// </summary>
        public void finishScriptCRCFile()
        {
            this.curDownload = null;
            bool flag = this._downloadUpdateFileCallback != null;
            if (flag)
            {
                this._downloadUpdateFileCallback.downloadscript_CRCFinish("success");
            }
        }

        public void finishScriptFile()
        {
            this.curDownload = null;
            bool flag = this._downloadUpdateFileCallback != null;
            if (flag)
            {
                this._downloadUpdateFileCallback.downloadScriptFinish("success");
            }
        }

        /// <summary>
        /// The failure handlers send "fail" through the same callback methods their success
        /// counterparts use.
        /// </summary>
        public void failedScriptCRCFile()
        {
            this.curDownload = null;
            bool flag = this._downloadUpdateFileCallback != null;
            if (flag)
            {
                this._downloadUpdateFileCallback.downloadscript_CRCFinish("fail");
            }
        }

        public void failedScriptFile()
        {
            this.curDownload = null;
            bool flag = this._downloadUpdateFileCallback != null;
            if (flag)
            {
                this._downloadUpdateFileCallback.downloadScriptFinish("fail");
            }
        }

        /// <summary>
        /// Stores the callback first. Only when the config has a non-empty script_CRC.ini URL and
        /// requestScript_CRCINIFlag is 0 does it delete the old script_CRC.ini and start
        /// downloading it into the game folder. When that condition fails, nothing is reported to
        /// the callback.
        /// </summary>
        public void downloadScript_CRC(JFManagerInterface callback)
        {
            this._downloadUpdateFileCallback = callback;
            string sricptsCRCINIDownloadURL = this.configMgr.getSricptsCRCINIDownloadURL();
            bool flag = sricptsCRCINIDownloadURL != "" && this.requestScript_CRCINIFlag == 0;
            if (flag)
            {
                string text = this.configMgr.getGamePath() + "\\script_CRC.ini";
                bool flag2 = File.Exists(text);
                if (flag2)
                {
                    try
                    {
                        File.Delete(text);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                this.curDownload = new JFDownloadTool(sricptsCRCINIDownloadURL, this, "scriptCRC", this.configMgr.getGamePath());
            }
        }

        /// <summary>
        /// Collapses the downloaded pieces of each Joy_EX2 family into a single file before
        /// installing. The pieces are split into four lists by prefix, and each list is sorted by
        /// the number after the prefix. Each list is then merged pairwise from the bottom up, so
        /// the highest-numbered file ends up holding all of its pieces.
        /// </summary>
        public void handleDownloadFileMerge(JFManagerInterface callback)
        {
            string text = this.tempBinPath;
            string[] files = Directory.GetFiles(text, "*.bin");
            List<string> list = new List<string>();
            foreach (string text2 in files)
            {
                string in_filename = text2.Replace(text + "\\", "");
                bool flag = in_filename.Contains("Graphic_Joy_EX2_") || in_filename.Contains("GraphicInfo_Joy_EX2_") || in_filename.Contains("Anime_Joy_EX2_") || in_filename.Contains("AnimeInfo_Joy_EX2_");
                if (flag)
                {
                    bool flag2 = !in_filename.Contains("_CH");
                    if (flag2)
                    {
                        list.Add(in_filename);
                    }
                }
            }
            List<string> list2 = new List<string>();
            List<string> list3 = new List<string>();
            List<string> list4 = new List<string>();
            List<string> list5 = new List<string>();
            foreach (string text3 in list)
            {
                // Graphic_ is tested before GraphicInfo_, and Anime_ before AnimeInfo_. Neither
                // shorter prefix occurs inside the longer one, so the order does not misfile
                // names, and anything left over goes to the AnimeInfo list.
                bool flag3 = text3.Contains("Graphic_Joy_EX2_");
                if (flag3)
                {
                    list2.Add(text3);
                }
                else
                {
                    bool flag4 = text3.Contains("GraphicInfo_Joy_EX2_");
                    if (flag4)
                    {
                        list3.Add(text3);
                    }
                    else
                    {
                        bool flag5 = text3.Contains("Anime_Joy_EX2_");
                        if (flag5)
                        {
                            list4.Add(text3);
                        }
                        else
                        {
                            list5.Add(text3);
                        }
                    }
                }
            }
            // Sorts numerically on the suffix, so Graphic_Joy_EX2_10.bin parses to 10 and sorts
            // after 9, where a string sort would put it first. A suffix that is not a plain
            // integer makes int.Parse throw.
            list2.Sort((string left, string right) =>
            {
                int num = int.Parse(left.Replace("Graphic_Joy_EX2_", "").Replace(".bin", ""));
                int num2 = int.Parse(right.Replace("Graphic_Joy_EX2_", "").Replace(".bin", ""));
                bool isGreater = num > num2;
                int result;
                if (isGreater)
                {
                    result = 1;
                }
                else
                {
                    bool isLess = num < num2;
                    if (isLess)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                return result;
            });
            list3.Sort((string left, string right) =>
            {
                int num = int.Parse(left.Replace("GraphicInfo_Joy_EX2_", "").Replace(".bin", ""));
                int num2 = int.Parse(right.Replace("GraphicInfo_Joy_EX2_", "").Replace(".bin", ""));
                bool isGreater = num > num2;
                int result;
                if (isGreater)
                {
                    result = 1;
                }
                else
                {
                    bool isLess = num < num2;
                    if (isLess)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                return result;
            });
            list4.Sort((string left, string right) =>
            {
                int num = int.Parse(left.Replace("Anime_Joy_EX2_", "").Replace(".bin", ""));
                int num2 = int.Parse(right.Replace("Anime_Joy_EX2_", "").Replace(".bin", ""));
                bool isGreater = num > num2;
                int result;
                if (isGreater)
                {
                    result = 1;
                }
                else
                {
                    bool isLess = num < num2;
                    if (isLess)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                return result;
            });
            list5.Sort((string left, string right) =>
            {
                int num = int.Parse(left.Replace("AnimeInfo_Joy_EX2_", "").Replace(".bin", ""));
                int num2 = int.Parse(right.Replace("AnimeInfo_Joy_EX2_", "").Replace(".bin", ""));
                bool isGreater = num > num2;
                int result;
                if (isGreater)
                {
                    result = 1;
                }
                else
                {
                    bool isLess = num < num2;
                    if (isLess)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                return result;
            });
            // Chain merge: step j merges piece j with piece j+1 into a file named _temp plus the
            // name of j+1, deletes both inputs and renames the temp file to j+1's name. For pieces
            // 3, 4 and 5, the first step folds 3 into 4 and the second folds that 4 into 5,
            // leaving only 5. If a merge returns false, both inputs stay and the next step merges
            // j+1 as it was.
            bool flag6 = list2.Count > 1;
            if (flag6)
            {
                for (int j = 0; j < list2.Count - 1; j++)
                {
                    string text4 = text + "\\" + list2[j];
                    string text5 = text + "\\" + list2[j + 1];
                    string text6 = "_temp" + list2[j + 1];
                    bool flag7 = BinTool.mergeBinFile(text4, text5, text, text6);
                    if (flag7)
                    {
                        File.Delete(text4);
                        File.Delete(text5);
                        File.Move(text + "\\_temp" + list2[j + 1], text5);
                    }
                }
            }
            bool flag8 = list3.Count > 1;
            if (flag8)
            {
                for (int k = 0; k < list3.Count - 1; k++)
                {
                    string text7 = text + "\\" + list3[k];
                    string text8 = text + "\\" + list3[k + 1];
                    string text9 = "_temp" + list3[k + 1];
                    bool flag9 = BinTool.mergeBinFile(text7, text8, text, text9);
                    if (flag9)
                    {
                        File.Delete(text7);
                        File.Delete(text8);
                        File.Move(text + "\\_temp" + list3[k + 1], text8);
                    }
                }
            }
            bool flag10 = list4.Count > 1;
            if (flag10)
            {
                for (int l = 0; l < list4.Count - 1; l++)
                {
                    string text10 = text + "\\" + list4[l];
                    string text11 = text + "\\" + list4[l + 1];
                    string text12 = "_temp" + list4[l + 1];
                    bool flag11 = BinTool.mergeBinFile(text10, text11, text, text12);
                    if (flag11)
                    {
                        File.Delete(text10);
                        File.Delete(text11);
                        File.Move(text + "\\_temp" + list4[l + 1], text11);
                    }
                }
            }
            bool flag12 = list5.Count > 1;
            if (flag12)
            {
                for (int m = 0; m < list5.Count - 1; m++)
                {
                    string text13 = text + "\\" + list5[m];
                    string text14 = text + "\\" + list5[m + 1];
                    string text15 = "_temp" + list5[m + 1];
                    bool flag13 = BinTool.mergeBinFile(text13, text14, text, text15);
                    if (flag13)
                    {
                        File.Delete(text13);
                        File.Delete(text14);
                        File.Move(text + "\\_temp" + list5[m + 1], text14);
                    }
                }
            }
            // Runs after the pieces are collapsed, so each family normally contributes one file to
            // the install step.
            this.handleGameFileMerge(callback);
        }

        /// <summary>
        /// Installs everything left in the temp folder and reports progress as a total count and a
        /// done count, before and after each file. With three files the calls run (3,0) (3,1),
        /// (3,1) (3,2), (3,2) (3,3), followed by finishMerge.
        /// </summary>
        private void handleGameFileMerge(JFManagerInterface callback)
        {
            string tempPath = this.tempBinPath;
            string[] files = Directory.GetFiles(tempPath);
            string fileCount = files.Length.ToString();
            for (int i = 0; i < files.Length; i++)
            {
                callback.mergeProgress(fileCount, i.ToString());
                string fileName = files[i].Replace(tempPath + "\\", "");
                // A Joy_EX2 piece is merged with the installed file of its type from
                // curBinInfoDic, which checkAllFiles fills, and the output goes into the bin
                // folder under the piece's name. Both inputs are then deleted, so the installed
                // file takes the newer name. A type key missing from the dictionary throws
                // KeyNotFoundException.
                if (fileName.Contains("Graphic_Joy_EX2_"))
                {
                    BinFileInfo binInfo = this.curBinInfoDic["Graphic_Joy_EX2_"];
                    string binFilePath = this.configMgr.getGamePath() + "\\bin\\" + binInfo.filename;
                    string piecePath = tempPath + "\\" + fileName;
                    if (BinTool.mergeBinFile(binFilePath, piecePath, this.configMgr.getGamePath() + "\\bin", fileName))
                    {
                        File.Delete(binFilePath);
                        File.Delete(piecePath);
                    }
                }
                else
                {
                    if (fileName.Contains("GraphicInfo_Joy_EX2_"))
                    {
                        BinFileInfo binInfo = this.curBinInfoDic["GraphicInfo_Joy_EX2_"];
                        string binFilePath = this.configMgr.getGamePath() + "\\bin\\" + binInfo.filename;
                        string piecePath = tempPath + "\\" + fileName;
                        if (BinTool.mergeBinFile(binFilePath, piecePath, this.configMgr.getGamePath() + "\\bin", fileName))
                        {
                            File.Delete(binFilePath);
                            File.Delete(piecePath);
                        }
                    }
                    else
                    {
                        if (fileName.Contains("Anime_Joy_EX2_"))
                        {
                            BinFileInfo binInfo = this.curBinInfoDic["Anime_Joy_EX2_"];
                            string binFilePath = this.configMgr.getGamePath() + "\\bin\\" + binInfo.filename;
                            string piecePath = tempPath + "\\" + fileName;
                            if (BinTool.mergeBinFile(binFilePath, piecePath, this.configMgr.getGamePath() + "\\bin", fileName))
                            {
                                File.Delete(binFilePath);
                                File.Delete(piecePath);
                            }
                        }
                        else
                        {
                            if (fileName.Contains("AnimeInfo_Joy_EX2_"))
                            {
                                BinFileInfo binInfo = this.curBinInfoDic["AnimeInfo_Joy_EX2_"];
                                string binFilePath = this.configMgr.getGamePath() + "\\bin\\" + binInfo.filename;
                                string piecePath = tempPath + "\\" + fileName;
                                if (BinTool.mergeBinFile(binFilePath, piecePath, this.configMgr.getGamePath() + "\\bin", fileName))
                                {
                                    File.Delete(binFilePath);
                                    File.Delete(piecePath);
                                }
                            }
                            else
                            {
                                // Any other file is matched to allupdateFiles by originFileName
                                // and moved onto its target path, replacing an existing file
                                // there. A file with no match stays in the temp folder.
                                UpdateFileInfo updateFileInfo = null;
                                foreach (UpdateFileInfo fileInfo in this.allupdateFiles)
                                {
                                    if (fileInfo.originFileName.Equals(fileName))
                                    {
                                        updateFileInfo = fileInfo;
                                        break;
                                    }
                                }
                                if (updateFileInfo != null)
                                {
                                    string path = updateFileInfo.path;
                                    if (File.Exists(path))
                                    {
                                        File.Delete(path);
                                    }
                                    File.Move(tempPath + "\\" + fileName, path);
                                }
                            }
                        }
                    }
                }
                callback.mergeProgress(fileCount, (i + 1).ToString());
            }
            callback.finishMerge();
        }

        /// <summary>
        /// Creates the progress timer if needed and starts it; each tick reports on curDownload.
        /// </summary>
        public void startDownloadFile()
        {
            this.createTimer();
            this.timer.Start();
        }

        /// <summary>
        /// Called when one queued file has finished downloading. It stops the timer and drops the
        /// head of tempAllupdateFiles. It then starts the next file, or, when the queue is empty,
        /// discards the timer and calls finishDownload on the stored callback.
        /// </summary>
        public void finishDownloadFile()
        {
            this.timer.Stop();
            bool flag = this.tempAllupdateFiles.Count > 0;
            if (flag)
            {
                // The head is the file that just finished, so removing it advances the queue.
                this.tempAllupdateFiles.RemoveAt(0);
            }
            bool flag2 = this.tempAllupdateFiles.Count > 0;
            if (flag2)
            {
                this.downloadUpdateFile(this._downloadUpdateFileCallback);
            }
            else
            {
                this.timer = null;
                this._downloadUpdateFileCallback.finishDownload();
            }
        }

        /// <summary>
        /// Creates the DispatcherTimer only once, firing every interval milliseconds. A
        /// DispatcherTimer raises Tick on the dispatcher of the thread that created it.
        /// </summary>
        private void createTimer()
        {
            bool flag = this.timer == null;
            if (flag)
            {
                this.timer = new DispatcherTimer();
                this.timer.Interval = TimeSpan.FromMilliseconds(this.interval);
                this.timer.Tick += this.timer_Tick;
            }
        }

        /// <summary>
        /// On each tick, curDownload updates its speed for the interval. The tick then reports the
        /// percentage, the formatted speed, the downloaded and total sizes in whole megabytes, and
        /// the name of the queue head. The sizes use integer division, so 5,767,168 bytes shows as
        /// 5.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            bool flag = this.curDownload != null;
            if (flag)
            {
                this.curDownload.InitSpeed(this.interval);
                bool flag2 = this._downloadUpdateFileCallback != null;
                if (flag2)
                {
                    this._downloadUpdateFileCallback.downloadProgress(this.curDownload.Progress.ToString(), this.showSpeedFormat(this.curDownload.Speed), (this.curDownload.DownloadBytes / 1024L / 1024L).ToString(), (this.curDownload.TotalBytes / 1024L / 1024L).ToString() + " M", this.tempAllupdateFiles[0].downloadFileName);
                }
            }
        }

        /// <summary>
        /// Turns a bytes-per-second value into text with two decimals, and null or unparsable input
        /// counts as 0. The thresholds are strict: 2,097,152 gives 2.00 MB/s, 1,536 gives 1.50
        /// KB/s, and exactly 1,024 stays 1024.00 B/s.
        /// </summary>
        private string showSpeedFormat(object value)
        {
            bool flag = value == null;
            double num;
            if (flag)
            {
                num = 0.0;
            }
            else
            {
                bool flag2 = !double.TryParse(value.ToString(), out num);
                if (flag2)
                {
                    num = 0.0;
                }
            }
            bool flag3 = num > 1048576.0;
            string result;
            if (flag3)
            {
                num /= 1048576.0;
                result = string.Format("{0} MB/s", num.ToString("0.00"));
            }
            else
            {
                bool flag4 = num > 1024.0;
                if (flag4)
                {
                    num /= 1024.0;
                    result = string.Format("{0} KB/s", num.ToString("0.00"));
                }
                else
                {
                    result = string.Format("{0} B/s", num.ToString("0.00"));
                }
            }
            return result;
        }

        /// <summary>
        /// Handles the head of tempAllupdateFiles. If a file with its download name is already in
        /// the temp folder and has the expected CRC32, it is skipped and the method moves on to the
        /// next entry, or calls finishDownload when none remain; a copy with the wrong CRC is
        /// deleted. Otherwise startDownloadUpdateFile is reported, and if the entry has a URL, a
        /// JFDownloadTool tagged update downloads into the temp folder. An empty queue does
        /// nothing, and exceptions are only printed.
        /// </summary>
        public void downloadUpdateFile(JFManagerInterface callback)
        {
            this._downloadUpdateFileCallback = callback;
            string downloadFilesPath = this.tempBinPath;
            try
            {
                bool flag = this.tempAllupdateFiles.Count > 0;
                if (flag)
                {
                    UpdateFileInfo updateFileInfo = this.tempAllupdateFiles[0];
                    bool flag2 = File.Exists(downloadFilesPath + "\\" + updateFileInfo.downloadFileName);
                    if (flag2)
                    {
                        bool flag3 = JFCRCTool.GetFileCRC32(downloadFilesPath + "\\" + updateFileInfo.downloadFileName).Equals(updateFileInfo.crc);
                        if (flag3)
                        {
                            // Removing the head before recursing keeps tempAllupdateFiles[0]
                            // pointing at the file being handled.
                            this.tempAllupdateFiles.RemoveAt(0);
                            bool flag4 = this.tempAllupdateFiles.Count > 0;
                            if (flag4)
                            {
                                this.downloadUpdateFile(callback);
                            }
                            else
                            {
                                callback.finishDownload();
                            }
                            return;
                        }
                        File.Delete(downloadFilesPath + "\\" + updateFileInfo.downloadFileName);
                    }
                    callback.startDownloadUpdateFile(updateFileInfo.downloadFileName);
                    string downloadURL = updateFileInfo.downloadURL;
                    bool flag5 = !string.IsNullOrEmpty(downloadURL);
                    if (flag5)
                    {
                        this.curDownload = new JFDownloadTool(downloadURL, this, "update", this.tempBinPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Config manager created with the instance. It supplies the game path, executable name,
        /// versions, download URLs and the marketing flag.
        /// </summary>
        private JFConfigManager configMgr;

        /// <summary>
        /// downloadScript_CRC starts its download only while this is 0.
        /// </summary>
        private int requestScript_CRCINIFlag = 0;

        /// <summary>
        /// Progress timer. createTimer builds it, finishDownloadFile stops it after each file and
        /// clears it once the queue is empty.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Every file checkAllFiles found outdated. It is left intact during downloading so
        /// handleGameFileMerge can map a file name back to its target path.
        /// </summary>
        private List<UpdateFileInfo> allupdateFiles = new List<UpdateFileInfo>();

        /// <summary>
        /// The download in progress. timer_Tick reads it, and the script completion handlers clear
        /// it.
        /// </summary>
        private JFDownloadTool curDownload;

        /// <summary>
        /// Download queue. Its head is the file being fetched and shown in progress, and it shrinks
        /// from the front.
        /// </summary>
        private List<UpdateFileInfo> tempAllupdateFiles = new List<UpdateFileInfo>();

        /// <summary>
        /// Retry counter for sendMarkettingData, shared by all calls and not reset anywhere in this
        /// class.
        /// </summary>
        public static int markettingNumberFlag = 0;

        /// <summary>
        /// The highest-versioned installed Joy_EX2 file for each type name. checkAllFiles builds
        /// it, and it is read when judging append sections and when merging.
        /// </summary>
        private Dictionary<string, BinFileInfo> curBinInfoDic = new Dictionary<string, BinFileInfo>();

        /// <summary>
        /// Callback of the latest script, script_CRC or update request. The completion handlers and
        /// the timer report to it.
        /// </summary>
        private JFManagerInterface _downloadUpdateFileCallback;

        /// <summary>
        /// The tempdownloadFiles folder, set when the instance is created.
        /// </summary>
        private string tempBinPath = "";

        /// <summary>
        /// Timer period in milliseconds, also passed to curDownload.InitSpeed on every tick.
        /// </summary>
        private int interval = 1000;
    }
}
