/*
 * View model for a manual scan dialog. It holds lists of tuners, broadcast types, channel
 * frequencies and amp settings, the current selection in each, start/stop enable flags, signal
 * readings, and the device address and port. Choosing a type rebuilds the frequency list from a
 * fixed arithmetic table and selects its first entry, so the type choice drives the frequency
 * choice. Every property setter stores its value and raises PropertyChanged under its own name.
 * The two small classes at the end are the item types those lists hold.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TelviRa
{
    public class ManualScanDialogModel : INotifyPropertyChanged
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
        /// The selections are public fields behind their properties. Assigning a field directly
        /// skips PropertyChanged and, for selectedType, also skips the frequency-list rebuild.
        /// </summary>
        public ManualScanTypeModel selectedType;
        public ManualScanFreqModel selectedFreq;
        public ManualScanTypeModel selectedAmp;
        private bool isEnableStop;
        private double signalLevel;
        private double maxSignalLevel;
        private int signalLock;

        private List<int> tuners = new List<int> { 1, 2, 3 };
        public int selectedTuner = 1;
        /// <summary>
        /// Type codes 1, 2 and 3 here are the values the SelectedType setter switches on; an item
        /// with any other code would leave the frequency list unchanged.
        /// </summary>
        private List<ManualScanTypeModel> types = new List<ManualScanTypeModel>
        {
            new ManualScanTypeModel { Name = "地デジ", Type = 1 },
            new ManualScanTypeModel { Name = "BS", Type = 2 },
            new ManualScanTypeModel { Name = "CS", Type = 3 }
        };
        /// <summary>
        /// Starts with the terrestrial list although no type is selected yet, so the frequency list
        /// is filled before a type is picked.
        /// </summary>
        private List<ManualScanFreqModel> freqs = CreateTerrestrialFreqs();
        private List<ManualScanTypeModel> amps = new List<ManualScanTypeModel>
        {
            new ManualScanTypeModel { Name = "ON", Type = 1 },
            new ManualScanTypeModel { Name = "OFF", Type = 0 }
        };
        private bool isEnableStart = true;
        private int signalPower = -100;
        private int maxSignalPower = -100;
        private string ipAddress = "";
        private int portNo = 7165;

        public ManualScanDialogModel()
        {
        }

        /// <summary>
        /// Terrestrial channels 13ch to 52ch.
        /// </summary>
        private static List<ManualScanFreqModel> CreateTerrestrialFreqs()
        {
            // Starts at 13ch and 473143, adding 6000 per channel; the 40th entry, i = 39, is
            // 473143 + 234000 = 707143, titled "52ch 707.143MHz".
            return CreateFreqs("{0}ch {1}MHz", 13, 1, 473143, 6000, 40);
        }

        /// <summary>
        /// BS channels BS-1 to BS-23 (odd numbers).
        /// </summary>
        private static List<ManualScanFreqModel> CreateBsFreqs()
        {
            return CreateFreqs("BS-{0} {1}MHz", 1, 2, 1049480, 38360, 12);
        }

        /// <summary>
        /// CS channels ND-2 to ND-24 (even numbers).
        /// </summary>
        private static List<ManualScanFreqModel> CreateCsFreqs()
        {
            // The last entry, i = 11, is 1613000 + 11*40000 = 2053000, titled "ND-24 2053.000MHz".
            return CreateFreqs("ND-{0} {1}MHz", 2, 2, 1613000, 40000, 12);
        }

        /// <summary>
        /// Builds count evenly spaced entries: entry i gets channel number firstNo + i*noStep and
        /// frequency firstFrequency + i*frequencyStep in kHz, shown as MHz with three decimals. For
        /// BS, i = 11 gives 1049480 + 11*38360 = 1471440, titled "BS-23 1471.440MHz".
        /// </summary>
        private static List<ManualScanFreqModel> CreateFreqs(string titleFormat, int firstNo, int noStep, int firstFrequency, int frequencyStep, int count)
        {
            var list = new List<ManualScanFreqModel>();
            for (int i = 0; i < count; i++)
            {
                int frequency = firstFrequency + i * frequencyStep;
                // Integer division and remainder split the kHz value, and {1:000} zero-pads the
                // remainder, so 1613000 becomes "1613.000" and 473143 becomes "473.143".
                string mhz = string.Format("{0}.{1:000}", frequency / 1000, frequency % 1000);
                list.Add(new ManualScanFreqModel
                {
                    Title = string.Format(titleFormat, firstNo + i * noStep, mhz),
                    Frequency = frequency
                });
            }
            return list;
        }

        public List<int> Tuners
        {
            get { return tuners; }
            set
            {
                tuners = value;
                NotifyPropertyChanged("Tuners");
            }
        }

        public int SelectedTuner
        {
            get { return selectedTuner; }
            set
            {
                selectedTuner = value;
                NotifyPropertyChanged("SelectedTuner");
            }
        }

        public List<ManualScanTypeModel> Types
        {
            get { return types; }
            set
            {
                types = value;
                NotifyPropertyChanged("Types");
            }
        }

        public ManualScanTypeModel SelectedType
        {
            get { return selectedType; }
            set
            {
                // The type is stored and announced before the frequency list changes, so a
                // listener on SelectedType still sees the old Freqs.
                selectedType = value;
                NotifyPropertyChanged("SelectedType");
                // Clearing the type empties the list and the selection instead of leaving stale
                // frequencies.
                if (selectedType == null)
                {
                    Freqs = new List<ManualScanFreqModel>();
                    SelectedFreq = null;
                    return;
                }
                if (selectedType.Type == 1)
                {
                    List<ManualScanFreqModel> list = CreateTerrestrialFreqs();
                    Freqs = list;
                    // Each branch's list has 40 or 12 entries, so list[0] exists; selecting it
                    // keeps SelectedFreq from pointing into the old list.
                    SelectedFreq = list[0];
                    return;
                }
                if (selectedType.Type == 2)
                {
                    List<ManualScanFreqModel> list = CreateBsFreqs();
                    Freqs = list;
                    SelectedFreq = list[0];
                    return;
                }
                // A code outside 1 to 3 falls through every branch and leaves Freqs and
                // SelectedFreq as they were.
                if (selectedType.Type == 3)
                {
                    List<ManualScanFreqModel> list = CreateCsFreqs();
                    Freqs = list;
                    SelectedFreq = list[0];
                }
            }
        }

        public List<ManualScanFreqModel> Freqs
        {
            get { return freqs; }
            set
            {
                freqs = value;
                NotifyPropertyChanged("Freqs");
            }
        }

        public ManualScanFreqModel SelectedFreq
        {
            get { return selectedFreq; }
            set
            {
                selectedFreq = value;
                NotifyPropertyChanged("SelectedFreq");
            }
        }

        public List<ManualScanTypeModel> Amps
        {
            get { return amps; }
            set
            {
                amps = value;
                NotifyPropertyChanged("Amps");
            }
        }

        public ManualScanTypeModel SelectedAmp
        {
            get { return selectedAmp; }
            set
            {
                selectedAmp = value;
                NotifyPropertyChanged("SelectedAmp");
            }
        }

        public bool IsEnableStart
        {
            get { return isEnableStart; }
            set
            {
                isEnableStart = value;
                NotifyPropertyChanged("IsEnableStart");
            }
        }

        public bool IsEnableStop
        {
            get { return isEnableStop; }
            set
            {
                isEnableStop = value;
                NotifyPropertyChanged("IsEnableStop");
            }
        }

        public double SignalLevel
        {
            get { return signalLevel; }
            set
            {
                signalLevel = value;
                NotifyPropertyChanged("SignalLevel");
            }
        }

        public double MaxSignalLevel
        {
            get { return maxSignalLevel; }
            set
            {
                maxSignalLevel = value;
                NotifyPropertyChanged("MaxSignalLevel");
            }
        }

        public int SignalPower
        {
            get { return signalPower; }
            set
            {
                signalPower = value;
                NotifyPropertyChanged("SignalPower");
            }
        }

        public int MaxSignalPower
        {
            get { return maxSignalPower; }
            set
            {
                maxSignalPower = value;
                NotifyPropertyChanged("MaxSignalPower");
            }
        }

        public int SignalLock
        {
            get { return signalLock; }
            set
            {
                signalLock = value;
                NotifyPropertyChanged("SignalLock");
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

    /// <summary>
    /// Name is the display text and Type the code. The class serves both the broadcast types and
    /// the amp choices, where ON is 1 and OFF is 0.
    /// </summary>
    public class ManualScanTypeModel
    {
        public string Name { get; set; }

        public int Type { get; set; }
    }

    /// <summary>
    /// Title is the display text built by CreateFreqs, and Frequency is the raw value in kHz.
    /// </summary>
    public class ManualScanFreqModel
    {
        public string Title { get; set; }

        public int Frequency { get; set; }
    }
}
