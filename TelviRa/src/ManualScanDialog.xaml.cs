/*
 * Runs a manual scan on one frequency. Start sends the request and starts a one-second
 * DispatcherTimer. Each tick asks the device for the scan status and copies the signal readings
 * into the view model, keeping running maxima. Stop, or closing the window, halts the timer and
 * tells the device to stop. The timer field doubles as the running flag, so a second stop does
 * nothing. Each request builds a fresh device object from the model's current address and port.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace TelviRa
{
    /// <summary>
    /// Tunes one frequency and shows its signal, polled each second.
    /// </summary>
    public partial class ManualScanDialog : Window
    {
        /// <summary>
        /// Null whenever no manual scan runs.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        public ManualScanDialog()
        {
            InitializeComponent();
        }

        public ManualScanDialogModel GetViewModel()
        {
            return (ManualScanDialogModel)LayoutRoot.DataContext;
        }

        private LorrazoHttpIF GetDevice()
        {
            ManualScanDialogModel model = GetViewModel();
            // A new object per call, so a change to the model's address or port takes effect on
            // the next request.
            return new LorrazoHttpIF { IPAddress = model.IpAddress, PortNo = model.PortNo };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ManualScanDialogModel model = GetViewModel();
            // Types must hold at least one entry, or this index throws.
            model.SelectedType = model.Types[0];
        }

        /// <summary>
        /// Tuners are shown 1 to 3 and sent 0 to 2, as the main window numbers them.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            ManualScanDialogModel model = GetViewModel();
            // The dialog switches to the running state whatever this call returns. SelectedFreq
            // must be set, or this line throws.
            GetDevice().StartManualScan(0, model.SelectedTuner - 1, model.SelectedType.Type, model.SelectedFreq.Frequency, 0);

            // The maxima are reset before polling, so the first readings above them replace them:
            // a first tick with level 12.5 and power -60 sets both maxima to those values.
            model.MaxSignalLevel = 0;
            model.MaxSignalPower = -100;
            model.IsEnableStart = false;
            model.IsEnableStop = true;

            // Created on the UI thread, so ticks run there and can write to the bound model
            // directly.
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ScanStatus status = GetDevice().GetScanStatus();
            // A null status skips this tick and keeps the last readings; polling goes on.
            if (status == null)
            {
                return;
            }

            ManualScanDialogModel model = GetViewModel();
            model.SignalLevel = status.SignalLevel;
            model.SignalPower = status.SignalPower;
            model.SignalLock = status.SignalLock;
            // The comparison is strict, so a reading equal to the maximum changes nothing.
            if (model.MaxSignalLevel < status.SignalLevel)
            {
                model.MaxSignalLevel = status.SignalLevel;
            }
            if (model.MaxSignalPower < status.SignalPower)
            {
                model.MaxSignalPower = status.SignalPower;
            }
        }

        private void StopManualScan()
        {
            // Null means no scan runs, so Stop followed by Closing sends only one stop request.
            if (dispatcherTimer == null)
            {
                return;
            }
            dispatcherTimer.Stop();
            // Cleared at once, so any later call returns early.
            dispatcherTimer = null;

            GetDevice().StopManualScan();

            ManualScanDialogModel model = GetViewModel();
            model.IsEnableStart = true;
            model.IsEnableStop = false;
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            StopManualScan();
        }

        /// <summary>
        /// Closing mid-scan stops the polling and the device's scan too.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StopManualScan();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // This closes the modally shown window, which raises Closing and so stops any running
            // scan.
            DialogResult = true;
        }
    }
}
