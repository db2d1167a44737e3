using System.Windows;

namespace TelviRa
{
    /// <summary>
    /// First-time setup of a local device without scanned channels: a message that the setup
    /// begins, then the channel scan of ChannelScanDialog.
    /// </summary>
    public class StartSettingDialog : ChannelScanDialog
    {
        public StartSettingDialog()
        {
            this.Title = "初期設定";
            this.Loaded += StartSettingDialog_Loaded;
        }

        public string IpAddress
        {
            get { return GetViewModel().IpAddress; }
            set { GetViewModel().IpAddress = value; }
        }

        public int PortNo
        {
            get { return GetViewModel().PortNo; }
            set { GetViewModel().PortNo = value; }
        }

        private void StartSettingDialog_Loaded(object sender, RoutedEventArgs e)
        {
            SettingMessageDialog message_dialog = new SettingMessageDialog();
            message_dialog.Owner = this;
            message_dialog.ShowDialog();
        }
    }
}
