/*
 * Shows the channels found by a scan. ChannelScanResultShow reads the address and port from the
 * view model, fetches channel records through LorrazoHttpIF and appends them to the view model's
 * Channels collection, which the list binds to. The view model is taken from LayoutRoot's
 * DataContext, so it must be set, with IpAddress and PortNo filled in, before the call. The close
 * button raises NextStep so the host can move on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TelviRa
{
    //
    // ViewModelのプロパティに保持する値
    //
    public class ChannelScanResultViewModel : INotifyPropertyChanged
    {
        //
        // INotifyPropertyChanged の実装
        //
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name, or does nothing when no handler is
        /// attached.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        //
        // 以下、クラスのメンバの実装
        //
        private ObservableCollection<ChannelModel> channels = new ObservableCollection<ChannelModel>();
        /// <summary>
        /// Assigning a new collection notifies bindings. Adding to the existing one relies on
        /// ObservableCollection's own change events.
        /// </summary>
        public ObservableCollection<ChannelModel> Channels
        {
            get { return channels; }
            set { channels = value; NotifyPropertyChanged("Channels"); }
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
        /// <summary>
        /// Defaults to 7165 until the caller sets it, and is passed unchanged to LorrazoHttpIF.
        /// </summary>
        public int PortNo
        {
            get { return portNo; }
            set { portNo = value; NotifyPropertyChanged("PortNo"); }
        }
    }

    public partial class ChannelScanResultView : UserControl
    {
        public ChannelScanResultView()
        {
            InitializeComponent();
        }

        //
        // ViewModelを取得する
        //
        public ChannelScanResultViewModel GetViewModel()
        {
            // The cast throws InvalidCastException if DataContext holds another type, and yields
            // null if DataContext is unset.
            return (ChannelScanResultViewModel)LayoutRoot.DataContext;
        }

        //
        // 画面ロード時
        //
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        //
        // スキャン結果を表示する
        //
        public void ChannelScanResultShow()
        {
            ChannelScanResultViewModel viewModel = GetViewModel();
            LorrazoHttpIF httpIF = new LorrazoHttpIF() { IPAddress = viewModel.IpAddress, PortNo = viewModel.PortNo };

            List<ChannelRecord> records = httpIF.GetChannels(1, 1);
            // A null result leaves Channels as it was.
            if (records == null)
            {
                return;
            }
            // Records are appended without clearing Channels first, so a second call lists every
            // record again.
            for (int loop = 0; loop < records.Count; loop++)
            {
                // ChannelNo puts the record type above the parsed channel number. For example,
                // Type 1 with ChannelNo "27" gives 1*10000+27 = 10027. int.Parse throws
                // FormatException on a non-numeric string, and this method does not catch it.
                viewModel.Channels.Add(new ChannelModel()
                {
                    ChannelNo = records[loop].Type * 10000 + int.Parse(records[loop].ChannelNo),
                    ServiceName = records[loop].ServiceName,
                    MaxSignalLevel = records[loop].MaxSignalLevel
                });
            }
        }

        //
        // 閉じるボタンクリック
        //
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseNextStep();
        }

        // NextStepイベント
        public event EventHandler NextStep;
        /// <summary>
        /// Handlers run synchronously on the caller's thread, and nothing happens when there are no
        /// subscribers.
        /// </summary>
        public void RaiseNextStep()
        {
            if (NextStep != null)
            {
                NextStep(this, EventArgs.Empty);
            }
        }
    }
}
