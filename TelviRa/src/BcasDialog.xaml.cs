/*
 * Shows a number fetched from the device once a second while the dialog is open. On load, a
 * DispatcherTimer starts. Each tick reads the address and port from the bound BcasDialogModel,
 * asks LorrazoHttpIF for the number and writes it back into the model. Closing the window stops
 * the timer. The caller fills the model's address and port before ShowDialog, so the ticks already
 * have them.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace TelviRa
{
    public partial class BcasDialog : Window
    {
        private DispatcherTimer dispatcherTimer;

        public BcasDialog()
        {
            InitializeComponent();
        }

        public BcasDialogModel GetViewModel()
        {
            return (BcasDialogModel)LayoutRoot.DataContext;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                BcasDialogModel model = GetViewModel();
                var httpIf = new LorrazoHttpIF { IPAddress = model.IpAddress, PortNo = model.PortNo };
                string bcasNo = httpIf.GetBcasNo();
                GetViewModel().BcasNo = bcasNo;
            }
            catch
            {
                // Any exception from the lookup blanks the shown number rather than leaving the
                // last good value on screen.
                GetViewModel().BcasNo = "";
            }
        }

        /// <summary>
        /// OK or the close button: the poll ends with the dialog.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
