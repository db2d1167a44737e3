/*
 * Runs a channel scan and shows its progress live. Start asks LorrazoHttpIF to begin, resets the
 * view model and starts a one-second DispatcherTimer. Each tick polls the scan status, appends
 * newly reported channels, updates Progress and stops the timer once Result is 0. Stop cancels the
 * timer and asks for the scan to end. Both endings clear IsScanning, whose setter refreshes the
 * button, progress bar and message bindings, and then raise NextStep for the host.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TelviRa
{
    //
    // ViewModelのプロパティに保持する値
    //
    public class ChannelScanViewModel : INotifyPropertyChanged
    {
        //
        // INotifyPropertyChanged の実装
        //
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        //
        // 以下、クラスのメンバの実装
        //
        private ObservableCollection<ChannelModel> channels = new ObservableCollection<ChannelModel>();
        public ObservableCollection<ChannelModel> Channels
        {
            get { return channels; }
            set { channels = value; NotifyPropertyChanged("Channels"); }
        }

        // チャンネルスキャン状態
        private bool isScanning;
        public bool IsScanning
        {
            get { return isScanning; }
            set
            {
                // The setter also notifies the four properties derived from isScanning. A new
                // derived property must be added to this list, or its binding will not refresh.
                isScanning = value;
                NotifyPropertyChanged("IsScanning");
                NotifyPropertyChanged("IsEnabledStart");
                NotifyPropertyChanged("IsEnabledStop");
                NotifyPropertyChanged("ProgressVisibility");
                NotifyPropertyChanged("MessageVisibility");
            }
        }
        // スタート再生可能
        public bool IsEnabledStart
        {
            // Start and stop are enabled in opposite states, so only one of them is usable at a
            // time.
            get { return !isScanning; }
        }
        // スタートボタン再生不可
        public bool IsEnabledStop
        {
            get { return isScanning; }
        }

        // 進捗
        private int progress;
        public int Progress
        {
            get { return progress; }
            set { progress = value; NotifyPropertyChanged("Progress"); }
        }
        // ProgressBar表示
        public Visibility ProgressVisibility
        {
            // The progress bar and the message are shown in opposite states and are never visible
            // together.
            get { if (isScanning) return Visibility.Visible; else return Visibility.Collapsed; }
        }
        // Message表示
        public Visibility MessageVisibility
        {
            get { if (isScanning) return Visibility.Collapsed; else return Visibility.Visible; }
        }

        // IpAddress
        private string ipAddress = "";
        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; NotifyPropertyChanged("IpAddress"); }
        }

        // PortNo
        private int portNo = 7165;
        public int PortNo
        {
            get { return portNo; }
            set { portNo = value; NotifyPropertyChanged("PortNo"); }
        }
    }

    //
    // UserControl本体
    //
    public partial class ChannelScanView : UserControl
    {
        /// <summary>
        /// Holds the polling timer while a scan runs. Both ending paths stop it, unhook its handler
        /// and set it back to null.
        /// </summary>
        DispatcherTimer dispatcherTimer = null;

        public ChannelScanView()
        {
            InitializeComponent();
        }

        //
        // 画面ロード時
        //
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        //
        // ViewModelを取得する
        //
        public ChannelScanViewModel GetViewModel()
        {
            return (ChannelScanViewModel)LayoutRoot.DataContext;
        }

        //
        // スタートボタンクリック
        //
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            ChannelScanViewModel viewModel = GetViewModel();
            LorrazoHttpIF httpIF = new LorrazoHttpIF() { IPAddress = viewModel.IpAddress, PortNo = viewModel.PortNo };

            // スキャン開始を要求する
            httpIF.StartScan(1);

            // Clearing here makes the tick's index-based append start from the first channel the
            // server reports.
            viewModel.Channels.Clear();
            viewModel.Progress = 0;
            // Switches the bindings to the scanning state before the first tick arrives.
            viewModel.IsScanning = true;

            // 定期的にスキャン状態を取得する
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // Polls once per second. DispatcherTimer ticks run on the UI thread, so the handler
            // can update the view model and the list directly.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();
        }

        //
        // DispatcherTimer定期呼び出し
        //
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ChannelScanViewModel viewModel = GetViewModel();
            LorrazoHttpIF httpIF = new LorrazoHttpIF() { IPAddress = viewModel.IpAddress, PortNo = viewModel.PortNo };

            // スキャン状態を取得する
            ScanStatus scanStatus = httpIF.GetScanStatus();
            // A null status skips only this tick. The timer keeps running, and the next tick tries
            // again.
            if (scanStatus == null)
            {
                return;
            }

            // チャンネルを表示
            if (scanStatus.Channel != null)
            {
                // Only entries beyond those already shown are added, so the server's list must
                // keep earlier entries in the same positions. For example, with 3 shown and 5
                // reported, indices 3 and 4 are added. A shorter reported list adds nothing.
                for (int loop = viewModel.Channels.Count; loop < scanStatus.Channel.Count; loop++)
                {
                    // Here 10000 is always added to the parsed number, so "13" becomes 10013.
                    // int.Parse throws FormatException on a non-numeric string.
                    viewModel.Channels.Add(new ChannelModel()
                    {
                        ChannelNo = 10000 + int.Parse(scanStatus.Channel[loop].ChannelNo),
                        Frequency = scanStatus.Channel[loop].Frequency,
                        ServiceName = scanStatus.Channel[loop].ServiceName,
                        MaxSignalLevel = scanStatus.Channel[loop].MaxSignalLevel,
                        MaxSignalPower = scanStatus.Channel[loop].MaxSignalPower
                    });
                }
                // Scrolls to and selects the newest entry so the list follows the scan.
                if (viewModel.Channels.Count > 0)
                {
                    ChannelList.ScrollIntoView(viewModel.Channels[viewModel.Channels.Count - 1]);
                    ChannelList.SelectedItem = viewModel.Channels[viewModel.Channels.Count - 1];
                }
            }
            // プログレスバーを更新
            viewModel.Progress = scanStatus.Progress;

            // 終了したかどうかを判定
            if (scanStatus.Result == 0)
            {
                // タイマーを停止
                if (dispatcherTimer != null)
                {
                    // Stopping, unhooking and nulling the timer prevents further polls and leaves
                    // StopButton_Click nothing to stop.
                    dispatcherTimer.Stop();
                    dispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer = null;
                }

                // The bindings are reset before NextStep is raised, so handlers see a finished
                // scan.
                viewModel.IsScanning = false;

                this.RaiseNextStep();
            }
        }

        //
        // ストップボタンクリック
        //
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // タイマーを停止
            if (dispatcherTimer != null)
            {
                // The timer is stopped before the stop request, so no tick polls a scan that is
                // being cancelled.
                dispatcherTimer.Stop();
                dispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer = null;
            }

            ChannelScanViewModel viewModel = GetViewModel();
            LorrazoHttpIF httpIF = new LorrazoHttpIF() { IPAddress = viewModel.IpAddress, PortNo = viewModel.PortNo };

            // スキャン停止を要求する
            httpIF.StopScan();

            // IsScanning is cleared whatever StopScan does, because its return value is not
            // checked.
            viewModel.IsScanning = false;

            // A manual stop also raises NextStep, just like a scan that ends by itself.
            this.RaiseNextStep();
        }

        // NextStepイベント
        public event EventHandler NextStep;
        public void RaiseNextStep()
        {
            if (NextStep != null)
            {
                NextStep(this, EventArgs.Empty);
            }
        }
    }
}
