/*
 * Bindable state for the number dialog: the displayed number, plus the address and port the dialog
 * polls. Each setter stores the value and raises PropertyChanged under its own name, even when the
 * value is unchanged.
 */
using System.ComponentModel;

namespace TelviRa
{
    public class BcasDialogModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Placeholder shown until the first tick replaces it.
        /// </summary>
        private string bcasNo = "---- ---- ---- ---- ----";
        private string ipAddress = "";
        private int portNo = 7165;

        public BcasDialogModel()
        {
        }

        public string BcasNo
        {
            get { return bcasNo; }
            // Set on every timer tick, so the bound text is re-announced once a second.
            set
            {
                bcasNo = value;
                NotifyPropertyChanged("BcasNo");
            }
        }

        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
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
