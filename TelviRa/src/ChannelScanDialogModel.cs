/*
 * Holds the device address for the channel scan dialog and raises PropertyChanged on each set, so
 * bound views pick up a new address or port.
 */
using System.ComponentModel;

namespace TelviRa
{
    /// <summary>
    /// Address of the device that the channel scan dialog hands on to its views.
    /// </summary>
    public class ChannelScanDialogModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private string ipAddress = "";
        /// <summary>
        /// Used until the caller sets PortNo, while IpAddress starts as an empty string.
        /// </summary>
        private int portNo = 7165;

        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                // Notifies on every assignment, even one that leaves the value unchanged; PortNo
                // does the same.
                ipAddress = value;
                NotifyPropertyChanged("IpAddress");
            }
        }

        public int PortNo
        {
            get { return portNo; }
            set
            {
                portNo = value;
                NotifyPropertyChanged("PortNo");
            }
        }
    }
}
