using System;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;
using System.Windows;

namespace TelviRa
{
    /// <summary>
    /// Searches the devices and returns the one chosen: true with its IpAddress, PortNo and
    /// DeviceName, false when closed.
    /// </summary>
    public partial class DeviceConnectDialog : Window
    {
        public DeviceConnectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A device with this MAC address is chosen as soon as it answers.
        /// </summary>
        public string MacAddress { get; set; }
        public int ServerPortNo { get; set; }
        public int ClientPortNo { get; set; }
        public string IpAddress { get; set; }
        public int PortNo { get; set; }
        public string DeviceName { get; set; }

        public DeviceSearchDialogModel GetViewModel()
        {
            return (DeviceSearchDialogModel)LayoutRoot.DataContext;
        }

        /// <summary>
        /// The search goes to the address set in App.config (SearchAddress), the broadcast address
        /// unless set otherwise.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceSearchDialogModel model = GetViewModel();
            string address = ConfigurationManager.AppSettings["SearchAddress"] ?? "255.255.255.255";
            try
            {
                await model.Search(address, ServerPortNo, ClientPortNo, 2000);
            }
            catch (SocketException)
            {
                MessageBox.Show("チューナーの検索に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (string.IsNullOrEmpty(MacAddress) == false && this.IsVisible)
            {
                DeviceModel device = model.Devices.FirstOrDefault(d => string.Equals(d.MacAddress, MacAddress, StringComparison.OrdinalIgnoreCase));
                if (device != null)
                {
                    Select(device);
                }
            }
        }

        private void Select(DeviceModel device)
        {
            IpAddress = device.IpAddress;
            PortNo = device.PortNo;
            DeviceName = device.DeviceName;
            DialogResult = true;
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            Select(GetViewModel().SelectedDevice);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
