/*
 * Holds the main window's bindable state: the device address and port, and a status, a channel
 * text and a programme text for each of three tuners. Every setter stores the value and raises
 * PropertyChanged under the property's own name. Setting IpAddress also sets IsDetectDevice, so
 * that flag follows whether an address is present, and a binding gets two notifications for one
 * address change.
 */
using System;
using System.ComponentModel;

namespace TelviRa
{
    /// <summary>
    /// View model of the main window. Tuner status: -3 and -2 device errors, -1 not connected,
    /// 0 idle, 1 live, 2 recording, 3 guide update.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private string ipAddress = "";
        private int portNo = 7165;
        /// <summary>
        /// Starts false, which matches the empty starting address.
        /// </summary>
        private bool isDetectDevice;
        /// <summary>
        /// Each tuner starts at -1, so all three show as not connected until a status is set.
        /// </summary>
        private int tuner1Status = -1;
        /// <summary>
        /// Channel and programme texts start empty rather than null.
        /// </summary>
        private string tuner1Channel = "";
        private string tuner1Program = "";
        private int tuner2Status = -1;
        private string tuner2Channel = "";
        private string tuner2Program = "";
        private int tuner3Status = -1;
        private string tuner3Channel = "";
        private string tuner3Program = "";

        /// <summary>
        /// An empty address means no device is connected.
        /// </summary>
        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value;
                // Null or "" gives false, while any other text, even a single space, gives true.
                // The field is already assigned, so a handler of the IsDetectDevice notification
                // reads the new address.
                IsDetectDevice = !string.IsNullOrEmpty(value);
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

        /// <summary>
        /// It can also be set on its own, which leaves it out of step with IpAddress until the next
        /// address is set.
        /// </summary>
        public bool IsDetectDevice
        {
            get { return isDetectDevice; }
            set
            {
                isDetectDevice = value;
                NotifyPropertyChanged("IsDetectDevice");
            }
        }

        /// <summary>
        /// Values are stored as given; nothing here limits them to the range in the class summary.
        /// </summary>
        public int Tuner1Status
        {
            get { return tuner1Status; }
            set
            {
                tuner1Status = value;
                NotifyPropertyChanged("Tuner1Status");
            }
        }

        public string Tuner1Channel
        {
            get { return tuner1Channel; }
            set
            {
                tuner1Channel = value;
                NotifyPropertyChanged("Tuner1Channel");
            }
        }

        public string Tuner1Program
        {
            get { return tuner1Program; }
            set
            {
                tuner1Program = value;
                NotifyPropertyChanged("Tuner1Program");
            }
        }

        public int Tuner2Status
        {
            get { return tuner2Status; }
            set
            {
                tuner2Status = value;
                NotifyPropertyChanged("Tuner2Status");
            }
        }

        public string Tuner2Channel
        {
            get { return tuner2Channel; }
            set
            {
                tuner2Channel = value;
                NotifyPropertyChanged("Tuner2Channel");
            }
        }

        public string Tuner2Program
        {
            get { return tuner2Program; }
            set
            {
                tuner2Program = value;
                NotifyPropertyChanged("Tuner2Program");
            }
        }

        public int Tuner3Status
        {
            get { return tuner3Status; }
            set
            {
                tuner3Status = value;
                NotifyPropertyChanged("Tuner3Status");
            }
        }

        public string Tuner3Channel
        {
            get { return tuner3Channel; }
            set
            {
                tuner3Channel = value;
                NotifyPropertyChanged("Tuner3Channel");
            }
        }

        public string Tuner3Program
        {
            get { return tuner3Program; }
            set
            {
                tuner3Program = value;
                NotifyPropertyChanged("Tuner3Program");
            }
        }
    }
}
