/*
 * Drives the launcher's main window. On load it shows an embedded page and fetches the server list
 * when a game path is usable; otherwise it opens a dialog to set the path. Its public callbacks
 * then choose between the Update and Enter Game buttons. Work that can block runs on new threads,
 * and every callback that touches controls marshals back through Dispatcher.Invoke. The update
 * path runs from the update button through the download, progress, merge and finish callbacks,
 * each redrawing the same progress area. Child dialogs disable the main border and window dragging
 * until they close, and closing them reloads the server list and settings.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Web.Script.Serialization;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;

namespace MLLoginForPC
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, JFManagerInterface, JFEnterGameInterface
    {
        /// <summary>
        /// Created lazily by loadingAnimation and reused, so repeated refreshes restart the same
        /// spin instead of stacking new animations.
        /// </summary>
        public Storyboard _story;
        /// <summary>
        /// True while a server-list load is in flight. refreshServerListAction ignores clicks while
        /// it is set, and showServerListUI clears it at the end of every load path.
        /// </summary>
        public bool isShowServerListAnima = false;
        /// <summary>
        /// Bound as the ItemsSource in the constructor, so adding groups or servers here updates
        /// the list on screen. It is only changed on the UI thread.
        /// </summary>
        public ObservableCollection<ServerGroup> serverGroups { get; set; } = new ObservableCollection<ServerGroup>();
        
        /// <summary>
        /// Cleared while a WindowConfig or SaveGamePath dialog is open, so Window_MouseMove will
        /// not drag the main window out from under it.
        /// </summary>
        private bool canMove = true;

        public MainWindow()
        {
            InitializeComponent();
            MainItemsControl.ItemsSource = serverGroups;
            Loaded += MainWindow_Loaded;
            ContentRendered += MainWindow_ContentRendered;
            // The handler is process-wide, so unhandled exceptions from any thread, including the
            // worker threads started here, reach ErrLog.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // Runs after the first render, so the path dialog can be placed at this window's Top
            // and Left. MainWindow_Loaded skips the server list in the same case, and
            // SaveGamePath_Closed loads it later.
            if (JFManager.shared.canOpenGame() == false)
            {
                openSaveGamePathView();
            }
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The cast assumes the thrown object is an Exception.
            ErrLog(((Exception)e.ExceptionObject).ToString());
        }
        /// <summary>
        /// Appends one line per message to a file named after the current day, prefixed with the
        /// time, e.g. 14:05:09. On a write failure it retries once, adding the failure message
        /// ahead of the original one. A second failure is swallowed, so logging itself never
        /// throws.
        /// </summary>
        static void ErrLog(string msg)
        {

            // The path is relative to the process's current directory, which need not be the
            // executable's folder.
            string m_exePath = Directory.GetCurrentDirectory() + "\\MLLoginForPCErrorLog";

            if (!Directory.Exists(m_exePath))
            {
                Directory.CreateDirectory(m_exePath);
            }

            string fileDateLog = m_exePath + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            StreamWriter sw = null;
            try
            {
                sw = File.AppendText(fileDateLog);
                sw.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + msg + "\n");
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                try
                {
                    sw = File.AppendText(fileDateLog);
                    // The Chinese text in this format string is not a format specifier, so it is
                    // written literally before the time.
                    sw.WriteLine(DateTime.Now.ToString("日志记录错误HH:mm:ss") + " " + ex.Message + " " + msg + "\n");
                    sw.Flush();
                    sw.Close();
                }
                catch (Exception)
                {
                    //日志文件仍无法写入，不再抛出
                }
            }
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on its own thread so the request cannot delay window startup.
            Thread t = new Thread(JFManager.shared.sendMarkettingData);
            t.Start();

            FormsWebBrowser f = new FormsWebBrowser(webBorder, VB);
            // The millisecond timestamp gives each launch a different query string.
            f.WebBrowser.Navigate("https://www.launcher.example/game-register.html?" + JFHelpTool.GetTimeStampForMSeconds());

            // Without a usable game path the list stays empty here, and MainWindow_ContentRendered
            // opens the path dialog instead.
            if (JFManager.shared.canOpenGame())
            {
                var serverlist = JFManager.shared.getServers();
                refreshServerListUI(serverlist);
                initWindowData();
            }
        }
        /// <summary>
        /// Sets the display-mode label from the stored setting, where 2 means full screen and any
        /// other value means window mode. It then starts the script CRC download, passing this
        /// window as the receiver of its callbacks. It is rerun after the path dialog closes and
        /// for update type 2.
        /// </summary>
        private void initWindowData()
        {
            if (JFManager.shared.getCurrentWindowSetting() == 2)
            {
                configMgs.Content = "全螢幕模式";
            }
            else
            {
                configMgs.Content = "視窗模式";
            }
            JFManager.shared.downloadScript_CRC(this);

        }
        /// <summary>
        /// This callback can arrive on a worker thread. Dispatcher.Invoke runs the body on the UI
        /// thread and blocks the caller until it finishes. Only "success" continues to
        /// checkScriptINI. A result of 0 from that check, or any other status, ends in an error box
        /// asking for a restart.
        /// </summary>
        public void downloadscript_CRCFinish(string status)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                if (status == "success")
                {
                    if (JFManager.shared.checkScriptINI(this) == 0)
                    {
                        MessageBox.Show("数据错误（DSCRC1002），請重启应用。");
                    }
                }
                else
                {
                    MessageBox.Show("數據錯誤（DSCRC1001），請重启应用。");
                }
            }));
        }
        /// <summary>
        /// Resets the progress area for the file about to download, clearing any label left by the
        /// previous file.
        /// </summary>
        public void startDownloadUpdateFile(string filename)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                progressBar.Value = 0;
                updateNameLabel.Content = filename;
                progressLabel.Content = "";
            }));
        }
        /// <summary>
        /// Values arrive as strings. A TotalProgress that fails to parse, or parses to NaN or
        /// infinity, shows as 0, so the ProgressBar never gets an invalid value. The name label
        /// shows the speed in parentheses, and the right label shows received over total size.
        /// </summary>
        public void downloadProgress(string TotalProgress, string TotalSpeedInBytes, string TotalBytesReceived, string fileSize, string fileName)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                double progress = 0;
                if (double.TryParse(TotalProgress, out progress))
                {

                }
                else
                {
                    progress = 0;
                }

                if (double.IsNaN(progress) || double.IsInfinity(progress))
                {
                    progress = 0;
                }
                progressBar.Value = progress;
                updateNameLabel.Content = fileName + " (" + TotalSpeedInBytes + ")";
                progressLabel.Content = TotalBytesReceived + "/" + fileSize;
            }));
        }
        /// <summary>
        /// Sets the bar to 50 and warns the user not to close the window while files are processed.
        /// The merge runs on a new thread because this body already runs on the UI thread;
        /// mergeProgress and finishMerge redraw the same area.
        /// </summary>
        public void finishDownload()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                progressBar.Value = 50;
                updateNameLabel.Content = "開始處理文件...\n提示：請勿關閉，否則需要重新下載，謝謝。";
                progressLabel.Content = "";
                Thread t = new Thread(mergeAction);
                t.Start();
            }));
        }
        private void mergeAction()
        {
            // Passes this window so the merge can report back through the callback methods in this
            // class.
            JFManager.shared.handleDownloadFileMerge(this);
        }
        /// <summary>
        /// On success, checkAllFiles returning true shows the Update button. False shows Enter Game
        /// and records the server-name list version. In both cases the progress area is hidden.
        /// </summary>
        public void downloadScriptFinish(string status)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                if (status == "success")
                {
                    if (JFManager.shared.checkAllFiles() == true)
                    {
                        enterGameBtn.Visibility = Visibility.Hidden;
                        updateBtn.Visibility = Visibility.Visible;
                        progressGrid.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        enterGameBtn.Visibility = Visibility.Visible;
                        updateBtn.Visibility = Visibility.Hidden;
                        progressGrid.Visibility = Visibility.Hidden;

                        JFManager.shared.updateServerNameListVersionValue();
                    }

                }
                else
                {
                    MessageBox.Show("數據錯誤（DS1001），請重启应用。");
                }
            }));
        }
        /// <summary>
        /// Turns the two counts into a percentage: currentFile "3" of totalFileNumber "12" gives 3
        /// / 12 * 100 = 25. An unparsable current count counts as 0 and an unparsable total as 1. A
        /// total of 0 or less leaves the bar at 0 instead of dividing.
        /// </summary>
        public void mergeProgress(string totalFileNumber, string currentFile)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {

                double currentf = 0;
                double total = 0;
                if (double.TryParse(currentFile, out currentf))
                {

                }
                else
                {
                    currentf = 0;
                }
                if (double.TryParse(totalFileNumber, out total))
                {

                }
                else
                {
                    // Falling back to 1 keeps the division defined; with a total of 1, a current
                    // count of 1 already gives 100.
                    total = 1;
                }
                double tt = 0;
                if (total > 0)
                {
                    tt = currentf / total * 100;
                }
                if (double.IsNaN(tt) || double.IsInfinity(tt))
                {
                    tt = 0;
                }
                progressBar.Value = tt;
                // The label shows the raw strings, so unparsable input still appears exactly as
                // received.
                progressLabel.Content = currentFile + " / " + totalFileNumber;
            }));
        }
        /// <summary>
        /// Sets the same button state as a finished check with nothing to update, then reloads the
        /// server list so new names appear.
        /// </summary>
        public void finishMerge()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                enterGameBtn.Visibility = Visibility.Visible;
                updateBtn.Visibility = Visibility.Hidden;
                progressGrid.Visibility = Visibility.Hidden;
                JFManager.shared.updateServerNameListVersionValue();
                var serverlist = JFManager.shared.getServers();
                refreshServerListUI(serverlist);
            }));
        }
        private void closeMainWindowAction(Object sender, RoutedEventArgs e)
        {
            Window w = Window.GetWindow(this);
            w.Close();
            // Kill ends the process even if foreground threads started with new Thread are still
            // running, which would otherwise keep it alive after the window closes.
            Process.GetCurrentProcess().Kill();//结束进程
        }
        private void contractMainWindowAction(Object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void openGuanWangURLAction(Object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.launcher.example/" + appendMachineId());
        }
        private void callServiceAction(Object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.launcher.example/login.html?redirect=http%3A%2F%2Fwww.launcher.example%2Fcs.html" + appendMachineId());
        }
        private void openStoreURLAction(Object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.launcher.example/login.html?redirect=http%3A%2F%2Fwww.launcher.example%2Ftopup.html" + appendMachineId());
        }
        private void openShoppingURLAction(Object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.launcher.example/shop.html" + appendMachineId());
        }
        private void registerAction(Object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.launcher.example/reg.html" + appendMachineId());
        }
        /// <summary>
        /// Appends the machine id as a Base64 "m" query value, or nothing when no id is available.
        /// </summary>
        private string appendMachineId()
        {
            string machineId = JFHelpTool.getPCIndentification();
            if (string.IsNullOrEmpty(machineId))
            {
                return string.Empty;
            }
            else
            {
                return "?m=" + JFHelpTool.Base64Encode(machineId);
            }
        }
        /// <summary>
        /// Spins loadingBtn about its centre: 0 to 3600 degrees over 10 seconds is ten turns,
        /// repeated forever. The storyboard is built only once. Passing true begins it from angle 0
        /// and sets isShowServerListAnima; passing false pauses it where it stands and clears the
        /// flag.
        /// </summary>
        private void loadingAnimation(bool flag)
        {
            if (_story == null)
            {
                // The RotateTransform must be in place before the animation starts, since the
                // property path RenderTransform.Angle resolves through it.
                RotateTransform rt = new RotateTransform();
                loadingBtn.RenderTransform = rt;
                loadingBtn.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

                _story = new Storyboard();
                DoubleAnimation db = new DoubleAnimation(0, 3600, new Duration(TimeSpan.FromSeconds(10)));
                Storyboard.SetTarget(db, loadingBtn);
                Storyboard.SetTargetProperty(db, new PropertyPath("RenderTransform.Angle"));
                db.RepeatBehavior = RepeatBehavior.Forever;
                _story.Children.Add(db);
            }

            if (flag)
            {
                //开始
                _story.Begin();
                isShowServerListAnima = true;
            }
            else
            {
                //暂停
                _story.Pause();
                isShowServerListAnima = false;
            }


        }
        private void refreshServerListAction(Object sender, RoutedEventArgs e)
        {
            if (JFManager.shared.canOpenGame())
            {
                // Ignores the click while a load is running. refreshServerListUI clears the list,
                // and a second load would append its servers alongside the first.
                if (!isShowServerListAnima)
                {
                    var serverlist = JFManager.shared.getServers();
                    refreshServerListUI(serverlist);
                }
            }
            else
            {
                openSaveGamePathView();
            }
        }
        /// <summary>
        /// Clears the shown groups on the UI thread before the request thread starts, so the groups
        /// it adds start from an empty collection.
        /// </summary>
        private void refreshServerListUI(List<List<ServerInfo>> serverlist)
        {
            loadingAnimation(true);
            serverGroups.Clear();
            Thread t = new Thread(() =>
            {
                requestServerList(serverlist);
            });
            t.Start();
        }
        /// <summary>
        /// Runs on a worker thread. It joins every server's IP, port and numberId into three
        /// semicolon lists: servers ipA port 80 area 1 and ipB port 81 area 2 give "ipA;ipB",
        /// "80;81" and "1;2". It signs them with an MD5 of game code, lists, timestamp and key,
        /// then POSTs them. Every exit path calls showServerListUI, which stops the loading spin.
        /// Only a "1000" code applies live statuses.
        /// </summary>
        private void requestServerList(List<List<ServerInfo>> serverlist)
        {
            Console.WriteLine("開始請求serverlist,请求时间：" + DateTime.Now);
            string serList_newAPI = "https://api.launcher.example/client/online/users";
            string signKey = "YOUR_SIGN_KEY";
            string gameCode = "MLBB";
            String ips = "";
            String ports = "";
            String areas = "";
            foreach (List<ServerInfo> ary in serverlist)
            {
                foreach (ServerInfo sinfo in ary)
                {
                    ips += sinfo.serverIP + ";";
                    ports += sinfo.port + ";";
                    areas += sinfo.numberId + ";";
                }
            }
            // Drops the trailing separator; with no servers the strings stay empty.
            if (ips.Length > 0)
            {
                ips = ips.Remove(ips.Length - 1, 1);
            }

            if (ports.Length > 0)
            {
                ports = ports.Remove(ports.Length - 1, 1);
            }
            if (areas.Length > 0)
            {
                areas = areas.Remove(areas.Length - 1, 1);
            }
            string timestamp = JFHelpTool.GetTimeStampForMSeconds();
            // The fields are concatenated in a fixed order, and joining them in a different order
            // would produce a different MD5.
            string signature = JFHelpTool.Encrypt_MD5(gameCode + ips + ports + areas + timestamp + signKey);
            String param = String.Format("gamecode={0}&ips={1}&ports={2}&areas={3}&timestamp={4}&signature={5}&version={6}", gameCode, ips, ports, areas, timestamp, signature, JFHelpTool.GetAPPVersion());
            Console.WriteLine(param);

            try
            {
                TcpClientHttpRequest req = new TcpClientHttpRequest();
                req.Method = "POST";
                req.Action = serList_newAPI;
                req.Send(param);
                // An empty body falls back to the unchanged list plus an error box. The box must
                // go through the Dispatcher because this is not the UI thread.
                if (string.IsNullOrEmpty(req.Response.Xml))
                {
                    showServerListUI(serverlist);
                    Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        JFMessageBox.Show("網絡出錯，稍後再試");
                    }));
                    return;
                }
                Console.WriteLine("serverlist答复时间：" + DateTime.Now);
                JavaScriptSerializer jsonserializer = new JavaScriptSerializer();
                // A response that is not a JSON object, or that lacks "code", throws here and
                // lands in the catch, which still shows the unchanged list.
                IDictionary<string, object> routes_list = (IDictionary<String, object>)jsonserializer.DeserializeObject(req.Response.Xml);
                string code = (string)routes_list["code"];

                if ("1000".Equals(code))
                {
                    //请求成功，更新服务器状态
                    List<List<ServerInfo>> windowServers = new List<List<ServerInfo>>(serverlist);
                    // Each item of "data" is read as an object with area, status and statusName
                    // entries.
                    var array = (object[])routes_list["data"];
                    // For each reported area, the first server whose numberId matches gets the new
                    // status and the search stops. The copy made above duplicates only the outer
                    // list, so the inner lists are shared with serverlist and see the change too.
                    foreach (IDictionary<String, object> item in array)
                    {
                        String area = item["area"].ToString();
                        foreach (List<ServerInfo> ary2 in windowServers)
                        {
                            bool hasFind = false;
                            for (int i = 0; i < ary2.Count; i++)
                            {
                                ServerInfo sinfo = ary2[i];
                                if (sinfo.numberId.Equals(area))
                                {
                                    sinfo.setStatusAndStatusName(item["status"].ToString(), item["statusName"].ToString());
                                    hasFind = true;
                                    // Stores the updated value back into the list, so the list
                                    // holds the updated entry even if ServerInfo is a value type.
                                    ary2[i] = sinfo;
                                    break;
                                }
                            }
                            if (hasFind)
                            {
                                break;
                            }
                        }
                    }
                    showServerListUI(windowServers);
                }
                else
                {
                    showServerListUI(serverlist);
                    Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        // The server's message is shown on the UI thread while the list keeps its
                        // previous statuses.
                        JFMessageBox.Show((string)routes_list["message"]);
                    }));
                }
            }
            catch (Exception e)
            {
                showServerListUI(serverlist);
                Console.WriteLine(e);
            }
        }
        /// <summary>
        /// Groups servers by aryIndex, adding a new ServerGroup only when aryIndex is past the last
        /// group. Indexes must therefore arrive in ascending order without gaps: 0, 0, 1 gives two
        /// groups, while 0 then 2 would index past the end. It also stops the spin, which ends
        /// every load.
        /// </summary>
        private void showServerListUI(List<List<ServerInfo>> serverlist)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                foreach (List<ServerInfo> ary2 in serverlist)
                {
                    foreach (ServerInfo sinfo in ary2)
                    {
                        if (serverGroups.Count <= 0 || serverGroups.Count - 1 < sinfo.aryIndex)
                        {
                            var ssrvGp = new ServerGroup();
                            ssrvGp.Name = sinfo.aryName;
                            serverGroups.Add(ssrvGp);
                        }
                        serverGroups[sinfo.aryIndex].Servers.Add(new Server { Name = sinfo.serverName, Status = sinfo.statusName, StatusColor = new SolidColorBrush(sinfo.stateColor) });
                    }
                }
                loadingAnimation(false);
            }));
        }
        /// <summary>
        /// Opens the display-mode dialog over this window with the main content disabled.
        /// WindowCfg_Closed re-enables it and rereads the setting so the label matches what was
        /// saved.
        /// </summary>
        private void changeResolutionAction(Object sender, RoutedEventArgs e)
        {
            if (JFManager.shared.canOpenGame())
            {
                MainBoder.IsEnabled = false;
                WindowConfig wCfg = new WindowConfig(this);
                wCfg.Top = this.Top;
                wCfg.Left = this.Left;
                wCfg.Show();
                wCfg.Closed += WindowCfg_Closed;
                canMove = false;
            }
            else
            {
                openSaveGamePathView();
            }
        }
        private void WindowCfg_Closed(object sender, EventArgs e)
        {
            MainBoder.IsEnabled = true;
            canMove = true;
            if (JFManager.shared.getCurrentWindowSetting() == 2)
            {
                configMgs.Content = "全螢幕模式";
            }
            else
            {
                configMgs.Content = "視窗模式";
            }
        }
        /// <summary>
        /// Blocks the launch when five or more game instances are open. Otherwise it reports the
        /// start event on a new thread for each click. enterGameFlag lets only one checkNotiFlag
        /// run at a time, until enterGame clears the flag.
        /// </summary>
        private void enterGameAction(Object sender, RoutedEventArgs e)
        {
            if (JFManager.shared.canOpenGame())
            {
                if (JFManager.shared.getGameAppOpenCount() >= 5)
                {
                    JFMessageBox.Show("  遊戲最多允許5開，無法再開新視窗了!", "注：違規多開，一經核實將進行封號處理!");

                }
                else
                {
                    Thread t2 = new Thread(JFManager.shared.sendStartGameEventToServer);
                    t2.Start();
                    if (JFManager.enterGameFlag == false)
                    {
                        JFManager.enterGameFlag = true;
                        Thread t = new Thread(() =>
                        {
                            JFManager.shared.checkNotiFlag(this);
                        });
                        t.Start();
                    }
                }
            }
            else
            {
                openSaveGamePathView();
            }
        }
        /// <summary>
        /// When judgeChinesePath returns true, nothing opens and the window stays enabled.
        /// Otherwise the path dialog opens the same way the display-mode dialog does.
        /// </summary>
        private void openSaveGamePathView()
        {
            if (JFManager.shared.judgeChinesePath() == true)
                return;

            MainBoder.IsEnabled = false;
            SaveGamePath wCfg = new SaveGamePath(this);
            wCfg.Top = this.Top;
            wCfg.Left = this.Left;
            wCfg.Show();
            wCfg.Closed += SaveGamePath_Closed;
            canMove = false;
        }
        /// <summary>
        /// Loads servers and settings only if the dialog left a usable game path. If not, the list
        /// stays empty until a refresh click reopens the dialog.
        /// </summary>
        private void SaveGamePath_Closed(object sender, EventArgs e)
        {
            MainBoder.IsEnabled = true;
            canMove = true;
            if (JFManager.shared.canOpenGame())
            {
                var serverlist = JFManager.shared.getServers();
                refreshServerListUI(serverlist);
                initWindowData();
            }
        }
        /// <summary>
        /// Hides both buttons and shows the progress area before the download starts, so neither a
        /// second update nor entering the game can be clicked mid-download.
        /// </summary>
        private void clickedUpdateButtonAction(Object sender, RoutedEventArgs e)
        {
            enterGameBtn.Visibility = Visibility.Hidden;
            updateBtn.Visibility = Visibility.Hidden;
            progressGrid.Visibility = Visibility.Visible;
            progressBar.Value = 0;
            updateNameLabel.Content = "準備更新...";
            progressLabel.Content = "";
            JFManager.shared.downloadUpdateFile(this);
        }
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)//通过鼠标左键触发移动窗口的方法
        {
            // canMove stops dragging while a child dialog is open.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && canMove) this.DragMove();
        }

        /// <summary>
        /// Runs on the UI thread. Type "0" opens the game only when canEnterGame is true; any other
        /// type goes to autoUpdateAction. When canShowNoti is set, a notice built from the
        /// dictionary's title and content strings comes first, and the next step runs only when it
        /// returns false. The flag is cleared in every case, so a later click can check again.
        /// </summary>
        public void enterGame(bool canEnterGame, bool canShowNoti, Dictionary<string, Object> notiDic, string updateActionType)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                //遊戲正常遊戲
                if ( string.Equals("0", updateActionType))
                {
                    if (canShowNoti == true)
                    {
                        if (!JFNotiBox.Show((string)notiDic["title"], (string)notiDic["content"]).Value)
                        {
                            if (canEnterGame == true)
                            {
                                JFManager.shared.openGame();
                            }

                        }
                    }
                    else
                    {
                        if (canEnterGame == true)
                        {
                            JFManager.shared.openGame();
                        }
                    }
                }
                else
                {
                    if (canShowNoti == true)
                    {
                        if (!JFNotiBox.Show((string)notiDic["title"], (string)notiDic["content"]).Value)
                        {
                            autoUpdateAction(updateActionType);
                        }
                    }
                    else
                    {
                        autoUpdateAction(updateActionType);
                    }
                }
                JFManager.enterGameFlag = false;// 遊戲開啟完成，flag用來顯示點擊次數誰都可以 進入遊戲
            }));
        }

        /// <summary>
        /// Type "1" launches AutoUpdater.exe from the application folder with the argument update,
        /// then ends this process. Type "2" hides Enter Game and reruns the script check through
        /// initWindowData. Other values do nothing.
        /// </summary>
        private void autoUpdateAction(string updateType)
        {
            if (string.Equals("1", updateType))
            {
                //全量
                Process.Start(new ProcessStartInfo
                {
                    FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoUpdater.exe"),
                    Arguments = "update"
                });
                closeMainWindowAction(null, null);
            }
            else if (string.Equals("2", updateType))
            {
                //公告
                enterGameBtn.Visibility = Visibility.Hidden;
                initWindowData();

            }
        }

        /// <summary>
        /// Marks mouse moves inside the scroll area as handled, so MouseMove handlers above it that
        /// skip handled events do not run for them.
        /// </summary>
        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }
    }
}
