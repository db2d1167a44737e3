/*
 * Runs a channel scan as a two-step dialog. On load, the address and port held by the dialog's
 * model are copied into the scan and result view models. The scan view's NextStep swaps it out for
 * the result view and tells that view to show its result. The result view's NextStep sets
 * DialogResult to true, which ends ShowDialog.
 */
using System;
using System.Windows;

namespace TelviRa
{
    /// <summary>
    /// The channel scan: the scan view first, then its result.
    /// </summary>
    public partial class ChannelScanDialog : Window
    {
        public ChannelScanDialog()
        {
            InitializeComponent();
        }

        public ChannelScanDialogModel GetViewModel()
        {
            return (ChannelScanDialogModel)LayoutRoot.DataContext;
        }

        /// <summary>
        /// The caller sets the address before ShowDialog; both views get it here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChannelScanDialogModel model = GetViewModel();
            ChannelScanViewModel scanModel = scanView.GetViewModel();
            scanModel.IpAddress = model.IpAddress;
            scanModel.PortNo = model.PortNo;
            ChannelScanResultViewModel resultModel = resultView.GetViewModel();
            resultModel.IpAddress = model.IpAddress;
            resultModel.PortNo = model.PortNo;
        }

        private void ScanView_NextStep(object sender, EventArgs e)
        {
            // Collapsed, unlike Hidden, frees the scan view's layout space.
            scanView.Visibility = Visibility.Collapsed;
            resultView.Visibility = Visibility.Visible;
            resultView.ChannelScanResultShow();
        }

        private void ResultView_NextStep(object sender, EventArgs e)
        {
            // In WPF, setting DialogResult closes a window opened with ShowDialog, and ShowDialog
            // then returns true.
            DialogResult = true;
        }
    }
}
