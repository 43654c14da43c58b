/*
 * xUnit tests that drive the shared JFManager singleton, INITool, TcpClientHttpRequest and BinTool
 * against real files: each test gets a fresh temporary game folder, while config.ini beside the
 * test binary is shared and changed by several tests. Downloads are served by LoopbackServer,
 * whose Files map request paths to bytes, and asynchronous results are watched through Recorder.
 * xUnit runs the tests of one class one at a time, so they do not race on that shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace MLLoginForPC.Tests
{
    // What MainWindow hears from JFManager, kept in order.
    internal sealed class Recorder : JFManagerInterface
    {
        /// <summary>
        /// Guarded by a lock in add and WaitFor because callbacks may come from another thread;
        /// tests read it directly only after WaitFor or a synchronous call.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Set on every add so WaitFor wakes at once; its 200 ms timeout covers a signal that came
        /// before the check.
        /// </summary>
        private readonly AutoResetEvent called = new AutoResetEvent(false);

        private void add(string call)
        {
            lock (Calls) { Calls.Add(call); }
            called.Set();
        }

        public void WaitFor(string call)
        {
            // Polls for up to 20 seconds; on timeout the assertion message lists every call
            // recorded so far.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (true)
            {
                lock (Calls) { if (Calls.Contains(call)) return; }
                Assert.True(DateTime.Now < end, "no " + call + " in: " + string.Join(", ", Calls));
                called.WaitOne(200);
            }
        }

        public void downloadscript_CRCFinish(string status) { add("CRC " + status); }
        public void downloadScriptFinish(string status) { add("script " + status); }
        public void startDownloadUpdateFile(string filename) { add("start " + filename); }
        /// <summary>
        /// Progress callbacks are ignored, so order assertions see only starts, finishes and
        /// statuses.
        /// </summary>
        public void downloadProgress(string a, string b, string c, string d, string e) { }
        public void finishDownload() { add("finishDownload"); }
        public void mergeProgress(string total, string current) { }
        public void finishMerge() { add("finishMerge"); }
    }

    public class JFManagerTests
    {
        /// <summary>
        /// The same path JFConfigManager uses, so tests can read and plant settings directly.
        /// </summary>
        private static readonly string configPath = JFHelpTool.GetProjectPath() + "\\config.ini";
        private readonly JFManager manager = JFManager.shared;
        private readonly string game;

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder with cg.exe (the
        /// default StartExeName), data and bin, saved as the game path.
        /// </summary>
        public JFManagerTests()
        {
            game = newFolder();
            File.WriteAllText(Path.Combine(game, "cg.exe"), "exe");
            Directory.CreateDirectory(Path.Combine(game, "data"));
            Directory.CreateDirectory(Path.Combine(game, "bin"));
            Assert.True(manager.saveGamePathAction(game));
        }

        private static string newFolder()
        {
            // A GUID name keeps the folders of different tests and runs apart.
            string folder = Path.Combine(Path.GetTempPath(), "mllogin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void GameFolderIsSavedOnlyWhenItHoldsTheExe()
        {
            string empty = newFolder();
            // A folder without cg.exe is refused, and the path set by the constructor stays in
            // config.ini.
            Assert.False(manager.saveGamePathAction(empty));
            Assert.Equal(game, INITool.Read("CONFIG", "GamePath", "", configPath));
            Assert.True(manager.canOpenGame());

            // canOpenGame follows the file on disk, not the saved setting: deleting the exe turns
            // it false.
            File.Delete(Path.Combine(game, "cg.exe"));
            Assert.False(manager.canOpenGame());
        }

        [Fact]
        public void ConfigFileIsWrittenWithItsDefaultsWhenAbsent()
        {
            // With the file gone, InitConfigFile writes its defaults under a single CONFIG
            // section.
            File.Delete(configPath);
            new JFConfigManager().InitConfigFile();
            Assert.Equal(new List<string> { "CONFIG" }, INITool.ReadAllSections(configPath));
            Assert.Equal("cg.exe", INITool.Read("CONFIG", "StartExeName", "", configPath));
            Assert.Equal("https://pcgame.example/update/script_CRC.ini", INITool.Read("CONFIG", "ScriptsCRCURL", "", configPath));
            Assert.Equal("0", INITool.Read("CONFIG", "MarkettingFlag", "", configPath));
        }

        [Fact]
        public void WindowModeIsWrittenToCGSetupAndReadBack()
        {
            string setup = Path.Combine(game, "data", "CG-Setup.ini");
            // Before CG-Setup.ini exists, the current setting reads as 1.
            Assert.Equal(1, manager.getCurrentWindowSetting());
            File.WriteAllText(setup, "[DISPLAY]\r\nWidth=800\r\n\r\n[SOUND]\r\nScreenMode=keep\r\n");

            Assert.True(manager.setWindowSetting(2));
            Assert.Equal(2, manager.getCurrentWindowSetting());
            // ScreenMode lands in DISPLAY after its last non-blank line, before the blank
            // separator, and the ScreenMode under SOUND is left alone because keys match per
            // section.
            Assert.Equal(new[] { "[DISPLAY]", "Width=800", "ScreenMode=FULLSCREEN", "", "[SOUND]", "ScreenMode=keep" }, File.ReadAllLines(setup));

            Assert.True(manager.setWindowSetting(1));
            Assert.Equal(1, manager.getCurrentWindowSetting());
            // Setting 1 is stored as NORMAL, as setting 2 was stored as FULLSCREEN.
            Assert.Equal("NORMAL", manager.getScreenMode(setup));
        }

        [Fact]
        public void ScriptIniIsDownloadedOnlyWhenItsCrcDiffers()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                server.Files["/script.ini"] = Encoding.ASCII.GetBytes("[new]\r\n");
                string crcFile = Path.Combine(game, "script_CRC.ini");
                // "123456789" has the standard CRC-32 check value CBF43926, so the crc lines below
                // either match the local script.ini or, with 00000000, do not.
                File.WriteAllText(Path.Combine(game, "script.ini"), "123456789");
                Recorder recorder = new Recorder();

                File.WriteAllText(crcFile, "[CRC]\r\nurl=" + server.Url + "script.ini\r\n");
                // No crc key in script_CRC.ini gives 0.
                Assert.Equal(0, manager.checkScriptINI(recorder));

                File.WriteAllText(crcFile, "[CRC]\r\ncrc=CBF43926\r\nurl=" + server.Url + "script.ini\r\n");
                // A matching crc gives 1 and reports success at once, with nothing to wait for.
                Assert.Equal(1, manager.checkScriptINI(recorder));
                Assert.Equal(new List<string> { "script success" }, recorder.Calls);

                File.WriteAllText(crcFile, "[CRC]\r\ncrc=00000000\r\nurl=" + server.Url + "script.ini\r\n");
                recorder.Calls.Clear();
                // A differing crc gives 2 and starts a download whose success arrives later and
                // replaces script.ini.
                Assert.Equal(2, manager.checkScriptINI(recorder));
                recorder.WaitFor("script success");
                Assert.Equal("[new]\r\n", File.ReadAllText(Path.Combine(game, "script.ini")));

                server.Files.Remove("/script.ini");
                // With the file gone from the server the download fails and reports "script fail".
                Assert.Equal(2, manager.checkScriptINI(recorder));
                recorder.WaitFor("script fail");
            }
        }

        [Fact]
        public void ScriptCrcIsDownloadedFromTheConfiguredUrl()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                server.Files["/update/script_CRC.ini"] = Encoding.ASCII.GetBytes("[CRC]\r\ncrc=ABCDEF01\r\n");
                // The URL is read from config.ini, so writing ScriptsCRCURL redirects the
                // download; the new value stays for later tests.
                INITool.Write("CONFIG", "ScriptsCRCURL", server.Url + "update/script_CRC.ini", configPath);
                Recorder recorder = new Recorder();

                manager.downloadScript_CRC(recorder);
                recorder.WaitFor("CRC success");
                // The file is saved as script_CRC.ini in the game folder.
                Assert.Equal("ABCDEF01", INITool.Read("CRC", "crc", "", Path.Combine(game, "script_CRC.ini")));

                server.Files.Clear();
                manager.downloadScript_CRC(recorder);
                recorder.WaitFor("CRC fail");
                // The failed download deletes the target, so the file fetched by the first call is
                // gone as well.
                Assert.False(File.Exists(Path.Combine(game, "script_CRC.ini")));
            }
        }

        [Fact]
        public void UpdateDownloadsTheChangedMissingAndNewerFiles()
        {
            // Downloads go to tempdownloadFiles in the launcher folder, emptied first so only this
            // test's files are checked; the folder must already exist.
            string temp = JFHelpTool.GetProjectPath() + "\\tempdownloadFiles";
            foreach (string file in Directory.GetFiles(temp))
            {
                File.Delete(file);
            }
            File.WriteAllText(Path.Combine(game, "data", "same.txt"), "123456789");
            File.WriteAllText(Path.Combine(game, "data", "changed.txt"), "old");
            File.WriteAllText(Path.Combine(game, "bin", "Graphic_Joy_EX2_13.bin"), "bin");
            using (LoopbackServer server = new LoopbackServer())
            {
                server.Files["/changed.txt"] = Encoding.ASCII.GetBytes("changed");
                server.Files["/missing.txt"] = Encoding.ASCII.GetBytes("missing");
                server.Files["/Graphic_Joy_EX2_14.bin"] = Encoding.ASCII.GetBytes("piece");
                string section = "[{0}]\r\nmethod={1}\r\ncrc={2}\r\npath={3}\r\nfilename={4}\r\nurl=" + server.Url + "{5}\r\n";
                // Five entries: same matches its crc, changed differs, missing is absent, the
                // append entry naming Graphic_Joy_EX2_13.bin is already in bin and the one naming
                // Graphic_Joy_EX2_14.bin is not; only changed, missing and 14 are expected to
                // download.
                File.WriteAllText(Path.Combine(game, "script.ini"),
                    string.Format(section, "same", "replace", "CBF43926", "data\\", "same.txt", "same.txt")
                    + string.Format(section, "changed", "replace", "CBF43926", "data\\", "changed.txt", "changed.txt")
                    + string.Format(section, "missing", "replace", "CBF43926", "", "missing.txt", "missing.txt")
                    + string.Format(section, "Graphic_Joy_EX2_12", "append", "", "bin\\", "Graphic_Joy_EX2_13.bin", "Graphic_Joy_EX2_13.bin")
                    + string.Format(section, "Graphic_Joy_EX2_13", "append", "", "bin\\", "Graphic_Joy_EX2_14.bin", "Graphic_Joy_EX2_14.bin"));

                // True here and false at the end, once only the matching entry remains.
                Assert.True(manager.checkAllFiles());
                Recorder recorder = new Recorder();
                manager.downloadUpdateFile(recorder);
                recorder.WaitFor("finishDownload");

                // Starts arrive in script.ini order, and finishDownload follows all three.
                Assert.Equal(new List<string> { "start changed.txt", "start missing.txt", "start Graphic_Joy_EX2_14.bin", "finishDownload" }, recorder.Calls);
                Assert.Equal("changed", File.ReadAllText(temp + "\\changed.txt"));
                // Downloaded content lands in the temp folder under the file name taken from the
                // URL.
                Assert.Equal("piece", File.ReadAllText(temp + "\\Graphic_Joy_EX2_14.bin"));
            }
            File.WriteAllText(Path.Combine(game, "script.ini"), "[same]\r\nmethod=replace\r\ncrc=CBF43926\r\npath=data\\\r\nfilename=same.txt\r\n");
            Assert.False(manager.checkAllFiles());
        }

        [Fact]
        public void PostSendsTheBodyAndKeepsTheAnswer()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // The server answers this path with this JSON; its non-ASCII text checks the UTF-8
                // decoding of the reply.
                server.Files["/client/online/users"] = Encoding.UTF8.GetBytes("{\"code\":\"1000\",\"data\":[{\"area\":\"1\",\"status\":\"1\",\"statusName\":\"順暢\"}]}");
                TcpClientHttpRequest request = new TcpClientHttpRequest { Method = "POST", Action = server.Url + "client/online/users" };
                request.Send("gamecode=MLBB&ips=127.0.0.1&ports=9065");

                // LastBody is what the server received, matching the form body exactly.
                Assert.Equal("gamecode=MLBB&ips=127.0.0.1&ports=9065", server.LastBody);
                Assert.Equal("{\"code\":\"1000\",\"data\":[{\"area\":\"1\",\"status\":\"1\",\"statusName\":\"順暢\"}]}", request.Response.Xml);
            }
            // The test expects connecting to loopback port 1 to fail, with Send passing the
            // exception up.
            Assert.ThrowsAny<Exception>(() => new TcpClientHttpRequest { Method = "POST", Action = "http://127.0.0.1:1/" }.Send(""));
        }

        [Fact]
        public void BinFilesMergeIntoOne()
        {
            string folder = newFolder();
            File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[] { 1, 2 });
            File.WriteAllBytes(Path.Combine(folder, "b.bin"), new byte[] { 3 });

            Assert.True(BinTool.mergeBinFile(folder + "\\a.bin", folder + "\\b.bin", folder, "c.bin"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(folder, "c.bin")));
            // The missing first input fails before the output is created, so d.bin never appears.
            Assert.False(BinTool.mergeBinFile(folder + "\\none.bin", folder + "\\b.bin", folder, "d.bin"));
            Assert.False(File.Exists(Path.Combine(folder, "d.bin")));
        }

        [Fact]
        public void ServerNamesVersionIsSaved()
        {
            // The file is JSON, not ini; its version field is what gets copied into config.ini.
            File.WriteAllText(Path.Combine(game, "ServerNames.ini"), "{\"version\":\"3\",\"data\":[{\"ip\":\"127.0.0.1\",\"port\":\"9065\",\"id\":\"1\",\"name\":\"一服\",\"group\":\"一區\"}]}", Encoding.UTF8);
            manager.updateServerNameListVersionValue();
            Assert.Equal("3", INITool.Read("CONFIG", "ServerVersion", "", configPath));
        }
    }
}
