/*
 * Drives a small, always-running WPF window that connects to a tuner device over HTTP, shows what
 * each of its three tuners is doing, and starts one external live player per tuner. At startup the
 * constructor loads saved settings from XML, then Window_Loaded creates three dispatcher timers
 * and opens the connection dialog; the address and port chosen there go into the view model, and
 * every later HTTP call reads them from it. A 3-second one-shot poll calls UpdateTunerStatus and
 * re-arms itself while an address is set. Exceptions in the status, live and settings paths go to
 * DisconnectTuner, which clears that address. A one-minute timer hides the window, closing it only
 * hides it, and a one-second timer shows it again when a named system event is signalled.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

namespace TelviRa
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Native calls used by ActiveWindow to restore a player window and bring it to the front.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int ShowWindow(IntPtr handle, int command);
        [DllImport("user32.dll")]
        static extern int SetForegroundWindow(IntPtr handle);

        /// <summary>
        /// ShowWindow command value that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;
        
        /// <summary>
        /// When true, the load, activate, close, closed and ActiveWindow handlers return at once
        /// and do none of their work.
        /// </summary>
        public static Boolean shutdown = false;

        /// <summary>
        /// When true, Window_Loaded hides the window after the timers are set up and the connection
        /// dialog has run, so polling and the show event still work in the background.
        /// </summary>
        public static Boolean min_start = false;

        /// <summary>
        /// Persisted settings: the last channel type and service id for each tuner, and the saved
        /// window position (win_x of -1 means none was saved). It is replaced when the XML file
        /// loads and written back by ParameterFileSave.
        /// </summary>
        private AppSetting settingParam;
        /// <summary>
        /// Named, auto-reset event polled by showTimer_Tick; it stays null until Window_Loaded
        /// runs.
        /// </summary>
        private EventWaitHandle ewh;

        /// <summary>
        /// Status poll with a 3-second interval. It is run as a one-shot: the tick stops it and
        /// restarts it only while an address is set.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Auto-hide after one minute. Every reset is done as Stop then Start, because Start on a
        /// running DispatcherTimer does not restart its interval.
        /// </summary>
        private DispatcherTimer hideTimer;
        /// <summary>
        /// One-second poll of the named event that brings the window back.
        /// </summary>
        private DispatcherTimer showTimer;

        /// <summary>
        /// Live player process for tuner 0 (p2 and p3 are for tuners 1 and 2). A non-null value
        /// means a player is running, so the tuner button focuses it instead of starting another.
        /// </summary>
        private Process p1;
        private Process p2;
        private Process p3;

        /// <summary>
        /// Last known channel type per tuner, indexed 0 to 2. StartLive sends it when starting live
        /// viewing. It starts at -1 and is overwritten from settings and from polls that show
        /// recording or live.
        /// </summary>
        private int[] type;
        /// <summary>
        /// Last known service id per tuner, kept in step with type at the same index.
        /// </summary>
        private int[] service_id;
        
        public MainWindow()
        {
            // Defaults are created first, so a missing settings file leaves these values in place.
            settingParam = new AppSetting();
            
            // Placeholder values, replaced straight after the settings load below.
            type = new int[] { -1, -1, -1 };
            service_id = new int[] { -1, -1, -1 };

            this.InitializeComponent();
            
            // If the file exists but cannot be deserialized, ParameterFileLoad falls back to fresh
            // defaults.
            ParameterFileLoad();

            type[0] = settingParam.last_type_1;
            service_id[0] = settingParam.last_service_id_1;

            type[1] = settingParam.last_type_2;
            service_id[1] = settingParam.last_service_id_2;

            type[2] = settingParam.last_type_3;
            service_id[2] = settingParam.last_service_id_3;
            
            //ドラッグによる移動

            this.MouseLeftButtonDown += delegate{ this.DragMove(); };
            
            // The saved position is applied only if some connected screen contains that point.
            // Otherwise the XAML startup location stays, so a window saved on a monitor that has
            // since been removed does not open off-screen.
            if (settingParam.win_x != -1) {

                foreach (var screen in System.Windows.Forms.Screen.AllScreens) {
                    
                    if (screen.Bounds.Contains(settingParam.win_x, settingParam.win_y)) {

                        this.WindowStartupLocation = WindowStartupLocation.Manual;
                        this.Left = settingParam.win_x;
                        this.Top = settingParam.win_y;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the settings path under the per-user local application data folder, creating the
        /// subfolder if needed. It then replaces settingParam with the deserialized file. A missing
        /// file keeps the current object, and a broken file resets it to defaults.
        /// </summary>
        private void ParameterFileLoad() {
            
            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            
            // Adds a trailing backslash only when it is missing, so the folder name joins
            // correctly in both cases.
            if (path.Last() != '\\') {
                path += "\\";
            }
            
            path += "MonsterTVMenu";

            // CreateDirectory does nothing if the folder already exists, so it is safe on every
            // run.
            Directory.CreateDirectory(path);

            path += "\\setting.xml";
            
            //設定ファイル
            if (File.Exists(path) == true) {

                try {
                
                    using (StreamReader sr = new StreamReader(path)) {

                        Type t = typeof(AppSetting);
                        XmlSerializer xs = new XmlSerializer(t);
                        
                        // The XML must match the public shape of AppSetting. Fields absent from
                        // the file keep the values AppSetting's constructor gives them.
                        settingParam = (AppSetting)xs.Deserialize(sr);
                        
                        sr.Close();
                    }
                }
                catch {

                    settingParam = new AppSetting();
                }
            }
        }

        /// <summary>
        /// Writes settingParam to the same path ParameterFileLoad reads, overwriting the whole
        /// file. Write errors are swallowed, so callers continue either way.
        /// </summary>
        private void ParameterFileSave() {
            
            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            
            if (path.Last() != '\\') {
                path += "\\";
            }
            
            path += "MonsterTVMenu";

            Directory.CreateDirectory(path);

            path += "\\setting.xml";
            
            try {
                
                using (StreamWriter sw = new StreamWriter(path)) {

                    Type t = typeof(AppSetting);
                    XmlSerializer xs = new XmlSerializer(t);

                    xs.Serialize(sw, settingParam);

                    sw.Close();
                }
            }
            catch {
            }
        }
        
        /// <summary>
        /// Every tuner field, address and port in this window lives on the layout root's data
        /// context. Each handler reads it here, so they all share one view model instance.
        /// </summary>
        public MainWindowViewModel GetViewModel() {
		
            return (MainWindowViewModel)this.LayoutRoot.DataContext;
        }

        /// <summary>
        /// Order matters: the timers must exist before ConnectDevice, because a successful
        /// connection starts dispatcherTimer and hideTimer.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {

            if (shutdown == true) {
                return;
            }
            
            // Opens or creates the system-wide event by name, starting unsignalled. Because it is
            // auto-reset, each Set shows the window once.
            ewh = new EventWaitHandle(false, EventResetMode.AutoReset, "MonsterTvMenuEvent");
            
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);

            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            
            hideTimer = new DispatcherTimer(DispatcherPriority.Normal);
            
            hideTimer.Interval = new TimeSpan(0, 1, 0);
            
            hideTimer.Tick += new EventHandler(hideTimer_Tick);
            
            showTimer = new DispatcherTimer(DispatcherPriority.Normal);
            
            showTimer.Interval = new TimeSpan(0, 0, 1);
            
            showTimer.Tick += new EventHandler(showTimer_Tick);

            // Only the show poll starts here. Status polling and auto-hide start after a device is
            // connected.
            showTimer.Start();

			// The connection dialog opens with an empty MAC address and two fixed port numbers.
			// The same values are used whenever the app reconnects.
			ConnectDevice("", 12345, 17165);

            // Started with an argument (the autostart): everything runs, the window stays hidden.
            if (min_start == true) {
                this.Hide();
            }
        }

        /// <summary>
        /// Starts polling and the hide countdown each time the window is activated, provided a
        /// device is connected and the window is visible. Start on an already running timer changes
        /// nothing, so repeated activation does not postpone the hide.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (shutdown == true) {
                return;
            }

            MainWindowViewModel mw = GetViewModel();

            if (string.IsNullOrEmpty(mw.IpAddress) == false && this.Visibility == System.Windows.Visibility.Visible) {
                
                dispatcherTimer.Start();
                hideTimer.Start();
            }
        }

        /// <summary>
        /// Stopping before the update matters: UpdateTunerStatus can open a modal dialog, and
        /// without the stop, ticks would keep firing inside its message loop.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e) {

            dispatcherTimer.Stop();

            UpdateTunerStatus();

            MainWindowViewModel mw = GetViewModel();

            // A non-empty address after the update means the device is still connected, so the
            // poll is re-armed. DisconnectTuner clears the address when a call fails.
            if (string.IsNullOrEmpty(mw.IpAddress) == false) {

                dispatcherTimer.Start();
            }
            else if (this.Visibility == System.Windows.Visibility.Visible) {

                ConnectDevice("", 12345, 17165);
            }
        }

        /// <summary>
        /// Asks the device for its status and maps the result onto the three tuner rows of the view
        /// model. Status codes set on the rows: 2 recording, 1 live, 3 EPG, 0 idle, -2 when Result
        /// is -1 or -2, -3 when Result is -4. DisconnectTuner sets -1. Any exception, including
        /// fewer than three tuner entries, ends in DisconnectTuner.
        /// </summary>
        private void UpdateTunerStatus() {

            MainWindowViewModel mw = GetViewModel();

            try {

                LorrazoHttpIF lorrazo_http_if = new LorrazoHttpIF {

                    IPAddress = mw.IpAddress,
                    PortNo = mw.PortNo
                };

                // Sends 1 while the window is hidden and 0 while it is visible.
                int maintenance_mode = 1;

                if (this.Visibility == System.Windows.Visibility.Visible) {
                    maintenance_mode = 0;
                }
                    
                DeviceStatus device_status = lorrazo_http_if.GetDeviceStatus(maintenance_mode);

                // A null status leaves the rows and timers as they are. The caller still re-arms
                // the poll if the address is set.
                if (device_status == null) {
                    return;
                }

                // Result 2 opens the start-setting dialog, but only when the address is exactly
                // the string 127.0.0.1. Other addresses with this result leave the rows unchanged.
                if (device_status.Result == 2) {
                    
                    if (mw.IpAddress.CompareTo("127.0.0.1") == 0) {

                        // The hide timer is stopped so the window cannot hide under the modal
                        // dialog. Maintenance mode is set to 1 for the duration of the dialog and
                        // back to 0 after it.
                        hideTimer.Stop();

                        lorrazo_http_if.SetMaintenanceMode(1);

                        StartSettingDialog start_setting_dialog = new StartSettingDialog();

                        start_setting_dialog.Owner = this;
                        start_setting_dialog.IpAddress = mw.IpAddress;
                        start_setting_dialog.PortNo = mw.PortNo;

                        start_setting_dialog.ShowDialog();

                        lorrazo_http_if.SetMaintenanceMode(0);

                        hideTimer.Start();
                    }
                }
                else if (device_status.Result == -4) {
                    
                    mw.Tuner1Status = -3;
                    mw.Tuner1Channel = "";
                    mw.Tuner1Program = "";

                    mw.Tuner2Status = -3;
                    mw.Tuner2Channel = "";
                    mw.Tuner2Program = "";

                    mw.Tuner3Status = -3;
                    mw.Tuner3Channel = "";
                    mw.Tuner3Program = "";
                    
                    // Error results restart the hide countdown, so the window stays up for a full
                    // minute after the last error poll.
                    hideTimer.Stop();
                    hideTimer.Start();
                }
                else if (device_status.Result == -2 || device_status.Result == -1) {
                    
                    mw.Tuner1Status = -2;
                    mw.Tuner1Channel = "";
                    mw.Tuner1Program = "";

                    mw.Tuner2Status = -2;
                    mw.Tuner2Channel = "";
                    mw.Tuner2Program = "";

                    mw.Tuner3Status = -2;
                    mw.Tuner3Channel = "";
                    mw.Tuner3Program = "";

                    hideTimer.Stop();
                    hideTimer.Start();
                }
                else {

                    // Indexes 0, 1 and 2 are read below without a count check. A shorter list
                    // throws and ends in the catch.
                    List<TunerStatus> tuner_status = device_status.Tuner;

                    if (tuner_status == null) {

                        hideTimer.Stop();
                        hideTimer.Start();

                        return;
                    }
                    
                    // Recording takes priority over live: if both flags are 1, the row shows
                    // status 2.
                    if (tuner_status[0].DoRecord == 1) {
                        
                        mw.Tuner1Status = 2;
                        mw.Tuner1Channel = tuner_status[0].ServiceName;
                        mw.Tuner1Program = tuner_status[0].Title;

                        // Scrolls the title text leftwards forever. Left goes from 0 to twice the
                        // canvas width in 5 seconds; for a 150-pixel canvas, that is 0 to -300, or
                        // 60 pixels per second.
                        DoubleAnimation tuner_1 = new DoubleAnimation();

                        tuner_1.From = 0;
                        tuner_1.To = canMain1.ActualWidth * -2;

                        tuner_1.RepeatBehavior = RepeatBehavior.Forever;
                        tuner_1.Duration = new Duration(TimeSpan.Parse("0:0:5"));

                        tbmarquee1.BeginAnimation(Canvas.LeftProperty, tuner_1);

                        // Remembers the tuned channel both in memory and in the settings file, so
                        // StartLive and the next launch reuse it.
                        type[0] = tuner_status[0].Type;
                        service_id[0] = tuner_status[0].ServiceID;

                        settingParam.last_type_1 = type[0];
                        settingParam.last_service_id_1 = service_id[0];

                        ParameterFileSave();

                        // An active tuner resets the one-minute hide countdown on every poll. The
                        // window therefore stays visible while any tuner records or plays live.
                        hideTimer.Stop();
                        hideTimer.Start();
                    }
                    else if (tuner_status[0].DoLive == 1) {

                        mw.Tuner1Status = 1;
                        mw.Tuner1Channel = tuner_status[0].ServiceName;
                        mw.Tuner1Program = tuner_status[0].Title;

                        DoubleAnimation tuner_1 = new DoubleAnimation();

                        tuner_1.From = 0;
                        tuner_1.To = canMain1.ActualWidth * -2;

                        tuner_1.RepeatBehavior = RepeatBehavior.Forever;
                        tuner_1.Duration = new Duration(TimeSpan.Parse("0:0:5"));

                        tbmarquee1.BeginAnimation(Canvas.LeftProperty, tuner_1);

                        type[0] = tuner_status[0].Type;
                        service_id[0] = tuner_status[0].ServiceID;

                        settingParam.last_type_1 = type[0];
                        settingParam.last_service_id_1 = service_id[0];

                        ParameterFileSave();

                        hideTimer.Stop();
                        hideTimer.Start();
                    }
                    else {

                        // An idle tuner does not touch hideTimer. If all three are idle, the
                        // countdown runs out and the window hides.
                        if (tuner_status[0].DoEpg == 1) {
                            mw.Tuner1Status = 3;
                        }
                        else {
                            mw.Tuner1Status = 0;
                        }
						
                        mw.Tuner1Channel = "";
                        mw.Tuner1Program = "";
                    }

                    // Tuner index 1 follows the same rules as index 0, writing the Tuner2 fields,
                    // canvas 2 and slot 1 of the channel arrays.
                    if (tuner_status[1].DoRecord == 1) {
                        
                        mw.Tuner2Status = 2;
                        mw.Tuner2Channel = tuner_status[1].ServiceName;
                        mw.Tuner2Program = tuner_status[1].Title;

                        DoubleAnimation tuner_2 = new DoubleAnimation();
                        
                        tuner_2.From = 0;
                        tuner_2.To = canMain2.ActualWidth * -2;

                        tuner_2.RepeatBehavior = RepeatBehavior.Forever;
                        tuner_2.Duration = new Duration(TimeSpan.Parse("0:0:5"));

                        tbmarquee2.BeginAnimation(Canvas.LeftProperty, tuner_2);

                        type[1] = tuner_status[1].Type;
                        service_id[1] = tuner_status[1].ServiceID;

                        settingParam.last_type_2 = type[1];
                        settingParam.last_service_id_2 = service_id[1];

                        ParameterFileSave();

                        hideTimer.Stop();
                        hideTimer.Start();
                    }
                    else if (tuner_status[1].DoLive == 1) {
                        
                        mw.Tuner2Status = 1;
                        mw.Tuner2Channel = tuner_status[1].ServiceName;
                        mw.Tuner2Program = tuner_status[1].Title;

                        DoubleAnimation tuner_2 = new DoubleAnimation();

                        tuner_2.From = 0;
                        tuner_2.To = canMain2.ActualWidth * -2;

                        tuner_2.RepeatBehavior = RepeatBehavior.Forever;
                        tuner_2.Duration = new Duration(TimeSpan.Parse("0:0:5"));

                        tbmarquee2.BeginAnimation(Canvas.LeftProperty, tuner_2);

                        type[1] = tuner_status[1].Type;
                        service_id[1] = tuner_status[1].ServiceID;

                        settingParam.last_type_2 = type[1];
                        settingParam.last_service_id_2 = service_id[1];

                        ParameterFileSave();

                        hideTimer.Stop();
                        hideTimer.Start();
                    }
                    else {

                        if (tuner_status[1].DoEpg == 1) {
                            mw.Tuner2Status = 3;
                        }
                        else {
                            mw.Tuner2Status = 0;
                        }
						
                        mw.Tuner2Channel = "";
                        mw.Tuner2Program = "";
                    }

                    // Tuner index 2 follows the same rules, writing the Tuner3 fields, canvas 3
                    // and slot 2.
                    if (tuner_status[2].DoRecord == 1)
                    {

                        mw.Tuner3Status = 2;
                        mw.Tuner3Channel = tuner_status[2].ServiceName;
                        mw.Tuner3Program = tuner_status[2].Title;

                        DoubleAnimation tuner_3 = new DoubleAnimation();

                        tuner_3.From = 0;
                        tuner_3.To = canMain3.ActualWidth * -2;

                        tuner_3.RepeatBehavior = RepeatBehavior.Forever;
                        tuner_3.Duration = new Duration(TimeSpan.Parse("0:0:5"));

                        tbmarquee3.BeginAnimation(Canvas.LeftProperty, tuner_3);

                        type[2] = tuner_status[2].Type;
                        service_id[2] = tuner_status[2].ServiceID;

                        settingParam.last_type_3 = type[2];
                        settingParam.last_service_id_3 = service_id[2];

                        ParameterFileSave();

                        hideTimer.Stop();
                        hideTimer.Start();
                    }
                    else if (tuner_status[2].DoLive == 1) {

                        mw.Tuner3Status = 1;
                        mw.Tuner3Channel = tuner_status[2].ServiceName;
                        mw.Tuner3Program = tuner_status[2].Title;

                        DoubleAnimation tuner_3 = new DoubleAnimation();

                        tuner_3.From = 0;
                        tuner_3.To = canMain3.ActualWidth * -2;

                        tuner_3.RepeatBehavior = RepeatBehavior.Forever;
                        tuner_3.Duration = new Duration(TimeSpan.Parse("0:0:5"));

                        tbmarquee3.BeginAnimation(Canvas.LeftProperty, tuner_3);

                        type[2] = tuner_status[2].Type;
                        service_id[2] = tuner_status[2].ServiceID;

                        settingParam.last_type_3 = type[2];
                        settingParam.last_service_id_3 = service_id[2];

                        ParameterFileSave();

                        hideTimer.Stop();
                        hideTimer.Start();
                    }
                    else {

                        if (tuner_status[2].DoEpg == 1) {
                            mw.Tuner3Status = 3;
                        }
                        else {
                            mw.Tuner3Status = 0;
                        }
						
                        mw.Tuner3Channel = "";
                        mw.Tuner3Program = "";
                    }
                }
            }
            catch {

                DisconnectTuner();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
			System.Diagnostics.Process.Start("http://www.vendor-support.example/support/index.php");
        }
        
        /// <summary>
        /// Stops both timers, resets the title, marks all three rows as -1 and clears the address.
        /// The empty address is what dispatcherTimer_Tick and ConnectDevice check to tell that the
        /// device is gone.
        /// </summary>
        private void DisconnectTuner() {
            
            dispatcherTimer.Stop();
            hideTimer.Stop();

            this.TitleText.Text = "MonsterTV PCIE3 Menu";
            
            MainWindowViewModel mw = GetViewModel();

            mw.Tuner1Status = -1;
            mw.Tuner1Channel = "";
            mw.Tuner1Program = "";

            mw.Tuner2Status = -1;
            mw.Tuner2Channel = "";
            mw.Tuner2Program = "";

            mw.Tuner3Status = -1;
            mw.Tuner3Channel = "";
            mw.Tuner3Program = "";

            mw.IpAddress = "";
        }
        
        /// <summary>
        /// Opens the modal connection dialog. On success it stores the address and port it returns,
        /// then runs one status update at once. Because that update can clear the address again,
        /// the address is checked afterwards before the title is set and the timers start.
        /// </summary>
        private void ConnectDevice(String mac_address, int server_port_no, int client_port_no) {

            DeviceConnectDialog device_connect_dialog = new DeviceConnectDialog {

                Owner = this,
                MacAddress = mac_address,
                ServerPortNo = server_port_no,
                ClientPortNo = client_port_no,
                IpAddress = "",
                DeviceName = ""
            };

            if (device_connect_dialog.ShowDialog() == true) {
                
                MainWindowViewModel mw = GetViewModel();

                mw.IpAddress = device_connect_dialog.IpAddress;
                mw.PortNo = device_connect_dialog.PortNo;
                
                UpdateTunerStatus();
                
                // If the dialog succeeded but the first status update failed, the address is empty
                // here, so the same warning is shown as for a cancelled dialog.
                if (string.IsNullOrEmpty(mw.IpAddress) == false) {

                    this.TitleText.Text = device_connect_dialog.DeviceName;

                    dispatcherTimer.Start();
                    hideTimer.Start();
                }
                else {

                    MessageBox.Show("チューナーの起動に失敗しました。", "MonsterTV PCIE3", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
            else {                
                MessageBox.Show("チューナーの起動に失敗しました。", "MonsterTV PCIE3", MessageBoxButton.OK, MessageBoxImage.Warning);              
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {

            MainWindowViewModel mw = GetViewModel();

            String url = "http://" + mw.IpAddress + ":" + mw.PortNo + "/epg.html";

            Process.Start(url);
        }

        /// <summary>
        /// Same URL pattern as the EPG button, for the schedule page.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e) {

            MainWindowViewModel mw = GetViewModel();

            String url = "http://" + mw.IpAddress + ":" + mw.PortNo + "/schedule.html";

            Process.Start(url);
        }

        /// <summary>
        /// Same URL pattern as the EPG button, for the recordings page.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e) {

            MainWindowViewModel mw = GetViewModel();

            String url = "http://" + mw.IpAddress + ":" + mw.PortNo + "/rokuga.html";

            Process.Start(url);
        }

        /// <summary>
        /// Returns a new HTTP interface bound to the address and port currently held in the view
        /// model.
        /// </summary>
        private LorrazoHttpIF GetDevice() {

            MainWindowViewModel mw = GetViewModel();

            LorrazoHttpIF lorrazo_http_if = new LorrazoHttpIF();

            lorrazo_http_if.IPAddress = mw.IpAddress;
            lorrazo_http_if.PortNo = mw.PortNo;

            return lorrazo_http_if;
        }

        /// <summary>
        /// Starts the tuner 0 player, or focuses it if it is already running. The device is told to
        /// start live viewing before the player launches, and the player receives the address, port
        /// and tuner index, for example "host 80 0".
        /// </summary>
        private void Tuner1Button_Click(object sender, RoutedEventArgs e) {
            
            if (p1 != null) {
                
                ActiveWindow(p1.MainWindowHandle);
            }
            else {

                // On failure StartLive may already have disconnected the device. The warning is
                // shown either way, and no process is created.
                bool ret = StartLive(0);

                if (ret == false) {
                    MessageBox.Show("視聴可能なチャンネルがありません。", "MonsterTV PCIE3", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MainWindowViewModel mw = GetViewModel();

                string args = mw.IpAddress + " " + mw.PortNo + " 0";
                
                p1 = new Process();
                
                // Exited fires only when EnableRaisingEvents is set. The handler is attached
                // before Start, so even an immediate exit is seen.
                p1.EnableRaisingEvents = true;
                p1.Exited += new EventHandler(p1_Exited);

                // The player executable is looked up in the application's own base directory.
                string exe_path = AppDomain.CurrentDomain.BaseDirectory;
                exe_path = System.IO.Path.Combine(exe_path, "MonsterTVLivePlayer.exe");

                p1.StartInfo.FileName = exe_path;
                p1.StartInfo.Arguments = args;
                
                // Start returns false when no new process was started; the device-side live
                // session is stopped again in that case.
                if (p1.Start() == false) {
                    StopLive(0);
                }
            }
        }

        /// <summary>
        /// Exited runs on a thread-pool thread, so the process is released and StopLive run on
        /// the UI thread, where the watch buttons use p1 and StopLive reads the view model.
        /// </summary>
        private void p1_Exited(object sender, EventArgs e) {
            
            this.Dispatcher.Invoke(() => {
                p1.Dispose();
                p1 = null;
                StopLive(0);
            });
        }

        private void Tuner2Button_Click(object sender, RoutedEventArgs e) {
            
            if (p2 != null) {
                
                ActiveWindow(p2.MainWindowHandle);
            }
            else {

                bool ret = StartLive(1);

                if (ret == false) {
                    MessageBox.Show("視聴可能なチャンネルがありません。", "MonsterTV PCIE3", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                
                MainWindowViewModel mw = GetViewModel();

                string args = mw.IpAddress + " " + mw.PortNo + " 1";

                p2 = new Process();
                
                p2.EnableRaisingEvents = true;
                p2.Exited += new EventHandler(p2_Exited);

                string exe_path = AppDomain.CurrentDomain.BaseDirectory;
                exe_path = System.IO.Path.Combine(exe_path, "MonsterTVLivePlayer.exe");

                p2.StartInfo.FileName = exe_path;
                p2.StartInfo.Arguments = args;
                
                if (p2.Start() == false) {
                    StopLive(1);
                }
            }
        }

        /// <summary>
        /// Same as the tuner 0 exit handler, for p2 and tuner index 1.
        /// </summary>
        private void p2_Exited(object sender, EventArgs e) {
            
            this.Dispatcher.Invoke(() => {
                p2.Dispose();
                p2 = null;
                StopLive(1);
            });
        }

        /// <summary>
        /// Same flow as the tuner 0 button, using p2's sibling slot p3 and tuner index 2.
        /// </summary>
        private void Tuner3Button_Click(object sender, RoutedEventArgs e)
        {
            if (p3 != null)
            {

                ActiveWindow(p3.MainWindowHandle);
            }
            else
            {

                bool ret = StartLive(2);

                if (ret == false)
                {
                    MessageBox.Show("視聴可能なチャンネルがありません。", "MonsterTV PCIE3", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MainWindowViewModel mw = GetViewModel();

                string args = mw.IpAddress + " " + mw.PortNo + " 2";

                p3 = new Process();

                p3.EnableRaisingEvents = true;
                p3.Exited += new EventHandler(p3_Exited);

                string exe_path = AppDomain.CurrentDomain.BaseDirectory;
                exe_path = System.IO.Path.Combine(exe_path, "MonsterTVLivePlayer.exe");

                p3.StartInfo.FileName = exe_path;
                p3.StartInfo.Arguments = args;

                if (p3.Start() == false)
                {
                    StopLive(2);
                }
            }
        }

        /// <summary>
        /// Same as the tuner 0 exit handler, for p3 and tuner index 2.
        /// </summary>
        private void p3_Exited(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                p3.Dispose();
                p3 = null;
                StopLive(2);
            });
        }
        
        private bool StartLive(int tunerID) {

            bool ret = true;

            try {

                MainWindowViewModel mw = GetViewModel();

                LorrazoHttpIF lorrazo_http_if = new LorrazoHttpIF {

                    IPAddress = mw.IpAddress,
                    PortNo = mw.PortNo
                };

                if (mw.IpAddress.CompareTo("127.0.0.1") == 0) {

                    // tunerID must be 0, 1 or 2, because it indexes the three-slot channel arrays.
                    GenericResult generic_result = lorrazo_http_if.StartLocalLive(tunerID, type[tunerID], service_id[tunerID]);

                    if (generic_result.Result == 0) {

                        ret = true;
                    }
                    else {

                        ret = false;
                    }
                }
                else {
                
                    lorrazo_http_if.StartRemoteLive(tunerID, type[tunerID], service_id[tunerID]);
                }
            }
            catch {

                DisconnectTuner();
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Ends live viewing on one tuner with the same local or remote split as StartLive. An
        /// exception disconnects the device.
        /// </summary>
        private void StopLive(int tunerID) {

            try {

                MainWindowViewModel mw = GetViewModel();

                LorrazoHttpIF lorrazo_http_if = new LorrazoHttpIF {

                    IPAddress = mw.IpAddress,
                    PortNo = mw.PortNo
                };

                if (mw.IpAddress.CompareTo("127.0.0.1") == 0) {
                    
                    lorrazo_http_if.StopLocalLive(tunerID);
                }
                else {

                    lorrazo_http_if.StopRemoteLive(tunerID);
                }
            }
            catch {

                DisconnectTuner();
            }
        }

        /// <summary>
        /// Restores the window behind the handle and brings it to the front. It does nothing once
        /// shutdown is set.
        /// </summary>
        private void ActiveWindow(IntPtr handle) {

            if (shutdown == true) {
                return;
            }

            ShowWindow(handle, SW_RESTORE);
            SetForegroundWindow(handle);
        }

        /// <summary>
        /// Opens the settings flow, or reconnects when no device was detected. Both timers stop
        /// first so no poll runs under the modal dialogs, and they restart when the flow ends.
        /// </summary>
        private void SettingButton_Click(object sender, RoutedEventArgs e) {

            MainWindowViewModel mw = GetViewModel();

            //デバイスが見つからなかった場合
            if (mw.IsDetectDevice == false) {

                ConnectDevice("", 12345, 17165);
                return;
            }
            
            dispatcherTimer.Stop();
            hideTimer.Stop();
            
            ConfirmSettingDialog confirm_setting_dialog = new ConfirmSettingDialog();
            
            confirm_setting_dialog.Owner = this;
            
            // ShowDialog returns a nullable bool, so a null result counts as confirmed and only an
            // explicit false cancels.
            if (confirm_setting_dialog.ShowDialog() != false) {
                
                try {

                    hideTimer.Stop();

                    // All rows are shown as idle (0) while the device is in maintenance mode for
                    // the settings dialog.
                    mw.Tuner1Status = 0;
                    mw.Tuner1Channel = "";
                    mw.Tuner1Program = "";

                    mw.Tuner2Status = 0;
                    mw.Tuner2Channel = "";
                    mw.Tuner2Program = "";
                    
                    mw.Tuner3Status = 0;
                    mw.Tuner3Channel = "";
                    mw.Tuner3Program = "";
                    
                    LorrazoHttpIF lorrazo_http_if = new LorrazoHttpIF {

                        IPAddress = mw.IpAddress,
                        PortNo = mw.PortNo
                    };

                    // Maintenance mode 1 brackets the settings dialog and is set back to 0
                    // afterwards. If either call throws, the device is disconnected instead.
                    lorrazo_http_if.SetMaintenanceMode(1);

                    //設定ダイアログ
                    SettingMenuDialog setting_menu_dialog = new SettingMenuDialog();

                    setting_menu_dialog.Owner = this;

                    var vm = setting_menu_dialog.GetViewModel();

                    vm.IpAddress = mw.IpAddress;
                    vm.PortNo = mw.PortNo;

                    setting_menu_dialog.ShowDialog();
                    
                    lorrazo_http_if.SetMaintenanceMode(0);

                    dispatcherTimer.Start();
                    hideTimer.Start();
                }
                catch {

                    DisconnectTuner();
                }
            }
            else{
                
                // Cancelling resumes polling only. The hide countdown starts again on the next
                // activation or active poll.
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Hides the window at once and stops the countdown, so a pending hide tick has nothing
        /// left to do.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e) {

            hideTimer.Stop();
            this.Hide();
        }

        /// <summary>
        /// Unless shutdown is set, closing is cancelled and turned into a hide. The window object
        /// and its timers live on, and the named event can show it again.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {

            if (shutdown == true) {
                return;
            }

            hideTimer.Stop();
            this.Hide();
            
            e.Cancel = true;
        }

        private void Window_Closed(object sender, EventArgs e) {
            
            if (shutdown == true) {
                return;
            }

            // Each running player is detached from its Exited handler before it is closed. This
            // keeps the handler from disposing it and stopping live a second time, because
            // StopLive is already called here.
            dispatcherTimer.Stop();
            hideTimer.Stop();
            
            if (p1 != null) {

                p1.Exited -= this.p1_Exited;
                p1.CloseMainWindow();
                p1.Dispose();

                p1 = null;

                StopLive(0);
            }

            if (p2 != null) {

                p2.Exited -= this.p2_Exited;
                p2.CloseMainWindow();
                p2.Dispose();

                p2 = null;

                StopLive(1);
            }

            if (p3 != null) {

                p3.Exited -= this.p3_Exited;
                p3.CloseMainWindow();
                p3.Dispose();

                p3 = null;

                StopLive(2);
            }

            // The position is truncated to whole pixels and saved, so the constructor can restore
            // it on the next run.
            settingParam.win_x = (int)Left;
            settingParam.win_y = (int)Top;

            ParameterFileSave();
        }

        /// <summary>
        /// One-shot: it stops itself, so the window stays hidden until something starts the timer
        /// again.
        /// </summary>
        private void hideTimer_Tick(object sender, EventArgs e) {
            
            hideTimer.Stop();
            this.Hide();
        }
        
        /// <summary>
        /// Polls the named event once a second. The timer is stopped while it checks and restarted
        /// after, so ticks never overlap. WaitOne(1) waits at most one millisecond, and a
        /// successful wait resets the auto-reset event, so each signal shows the window once.
        /// </summary>
        private void showTimer_Tick(object sender, EventArgs e) {
            
            showTimer.Stop();

            if (ewh == null) {
                return;
            }

            if (ewh.WaitOne(1) == true) {
                
                this.Show();
                this.Activate();
            }
            
            showTimer.Start();
        }
    }
}
