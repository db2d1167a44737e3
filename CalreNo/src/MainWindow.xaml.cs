using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace CalreNo
{
    /// <summary>
    /// Plays one tuner's live stream.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A remote device sends the stream through the remote-live client; a local one is opened
        /// directly.
        /// </summary>
        private bool IsRemote
        {
            get { return App.IpAddress.CompareTo("127.0.0.1") != 0; }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(mediaElement.WndProc);

            if (IsRemote)
            {
                mediaElement.StartRemoteLive(App.IpAddress, App.PortNo, App.TunerId);
            }
            mediaElement.Open(handle, "lorrazo://live?" + App.TunerId);

            // The title shows the tuner's channel and programme; without an answer it stays.
            try
            {
                var http = new LorrazoHttpIF { IPAddress = App.IpAddress, PortNo = App.PortNo };
                List<TunerStatus> tuners = await http.GetDeviceStatus();
                TunerStatus tuner = tuners[App.TunerId];
                this.Title = tuner.ServiceName + " " + tuner.Title;
            }
            catch
            {
            }
        }

        private void Mute_ButtonClick(object sender, EventArgs e)
        {
            mute.IsChecked = !mute.IsChecked;
            mediaElement.SetMute(mute.IsChecked);
        }

        /// <summary>
        /// Raised on the player's thread.
        /// </summary>
        private void mediaElement_EndOfStream(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(Close));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            mediaElement.StopRender();
            if (IsRemote)
            {
                mediaElement.StopRemoteLive();
            }
            mediaElement.Shutdown(new WindowInteropHelper(this).Handle);
        }
    }
}
