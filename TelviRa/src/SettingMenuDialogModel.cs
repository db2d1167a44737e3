/*
 * Holds the device address and port used by the setting menu, and derives two flags from the
 * address: whether any device is set and whether it is the local machine. Setting IpAddress
 * updates both flags first, then announces the address.
 */
using System.ComponentModel;

namespace TelviRa
{
    public class SettingMenuDialogModel : INotifyPropertyChanged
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
        /// These flags are only recomputed by the IpAddress setter, so a value set on them directly
        /// lasts only until the next address change.
        /// </summary>
        private bool isDetectLocalDevice;
        private bool isDetectDevice;
        private string ipAddress = "";
        /// <summary>
        /// Same default port as the other dialog models, 7165.
        /// </summary>
        private int portNo = 7165;

        public SettingMenuDialogModel()
        {
        }

        public bool IsDetectLocalDevice
        {
            get { return isDetectLocalDevice; }
            set
            {
                isDetectLocalDevice = value;
                NotifyPropertyChanged("IsDetectLocalDevice");
            }
        }

        public bool IsDetectDevice
        {
            get { return isDetectDevice; }
            set
            {
                isDetectDevice = value;
                NotifyPropertyChanged("IsDetectDevice");
            }
        }

        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value;
                // A null or empty address clears both flags.
                if (string.IsNullOrEmpty(value))
                {
                    IsDetectDevice = false;
                    IsDetectLocalDevice = false;
                }
                else
                {
                    IsDetectDevice = true;
                    if (value.Equals("127.0.0.1") || value.Equals("localhost"))
                    {
                        IsDetectLocalDevice = true;
                    }
                    else
                    {
                        IsDetectLocalDevice = false;
                    }
                }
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
