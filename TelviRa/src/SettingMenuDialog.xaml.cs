/*
 * Menu window that opens the device setting dialogs. Each button handler creates its dialog owned
 * by this window, copies the IP address and port from this window's SettingMenuDialogModel into
 * the child's model, and shows the child modally. The child therefore works against the same
 * device, and the menu waits until it closes. The close button sets DialogResult, which ends this
 * window's own ShowDialog.
 */
using System.Windows;

namespace TelviRa
{
    public partial class SettingMenuDialog : Window
    {
        public SettingMenuDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires LayoutRoot's DataContext to be a SettingMenuDialogModel; any other type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public SettingMenuDialogModel GetViewModel()
        {
            return (SettingMenuDialogModel)LayoutRoot.DataContext;
        }

        private void ChannelScanButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting Owner keeps the child in front of this window.
            var dialog = new ChannelScanDialog { Owner = this };
            SettingMenuDialogModel model = GetViewModel();
            ChannelScanDialogModel dialogModel = dialog.GetViewModel();
            // The address and port must be copied before ShowDialog, because the child runs inside
            // that call. They are plain string and int values, so edits made in the child's model
            // do not flow back to this one.
            dialogModel.IpAddress = model.IpAddress;
            dialogModel.PortNo = model.PortNo;
            dialog.ShowDialog();
        }

        private void ManualScanButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ManualScanDialog { Owner = this };
            SettingMenuDialogModel model = GetViewModel();
            ManualScanDialogModel dialogModel = dialog.GetViewModel();
            dialogModel.IpAddress = model.IpAddress;
            dialogModel.PortNo = model.PortNo;
            dialog.ShowDialog();
        }

        private void ChannelListButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ChannelListDialog { Owner = this };
            SettingMenuDialogModel model = GetViewModel();
            ChannelListDialogModel dialogModel = dialog.GetViewModel();
            dialogModel.IpAddress = model.IpAddress;
            dialogModel.PortNo = model.PortNo;
            dialog.ShowDialog();
        }

        private void HddButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new HddListDialog { Owner = this };
            SettingMenuDialogModel model = GetViewModel();
            HddListDialogModel dialogModel = dialog.GetViewModel();
            dialogModel.IpAddress = model.IpAddress;
            dialogModel.PortNo = model.PortNo;
            dialog.ShowDialog();
        }

        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SettingDialog { Owner = this };
            SettingMenuDialogModel model = GetViewModel();
            SettingDialogModel dialogModel = dialog.GetViewModel();
            dialogModel.IpAddress = model.IpAddress;
            dialogModel.PortNo = model.PortNo;
            dialog.ShowDialog();
        }

        private void BcasButton_Click(object sender, RoutedEventArgs e)
        {
            // The number dialog starts polling when it loads, so the address copied here decides
            // which device it queries.
            var dialog = new BcasDialog { Owner = this };
            SettingMenuDialogModel model = GetViewModel();
            BcasDialogModel dialogModel = dialog.GetViewModel();
            dialogModel.IpAddress = model.IpAddress;
            dialogModel.PortNo = model.PortNo;
            dialog.ShowDialog();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
