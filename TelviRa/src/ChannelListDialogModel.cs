/*
 * View models for the channel list dialog. ChannelListDialogModel holds the three bands, the
 * selected band, the rows on show and the device address. It raises PropertyChanged on each set so
 * that bound controls refresh. ChannelListItemModel wraps one ChannelRecord with editable copies
 * of its remote-control number and flags, and reports whether they differ from the record.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TelviRa
{
    /// <summary>
    /// View model of the channel list: the bands and the scanned channels of the selected one.
    /// </summary>
    public class ChannelListDialogModel : INotifyPropertyChanged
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
        /// The Type values 1, 2 and 3 are what the dialog passes to GetChannels and uses as its
        /// cache keys, so they must stay distinct.
        /// </summary>
        private List<ManualScanTypeModel> types = new List<ManualScanTypeModel>
        {
            new ManualScanTypeModel { Name = "地デジ", Type = 1 },
            new ManualScanTypeModel { Name = "BS", Type = 2 },
            new ManualScanTypeModel { Name = "CS", Type = 3 }
        };
        private ManualScanTypeModel selectedType;
        private List<ChannelListItemModel> channels = new List<ChannelListItemModel>();
        private string ipAddress = "";
        /// <summary>
        /// The port used until the caller sets one; ipAddress starts empty.
        /// </summary>
        private int portNo = 7165;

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
                // Every set notifies, even when the value is unchanged.
                selectedType = value;
                NotifyPropertyChanged("SelectedType");
            }
        }

        public List<ChannelListItemModel> Channels
        {
            get { return channels; }
            set
            {
                // Replacing the list, not adding to it, is what refreshes the binding, because
                // List<T> raises no change events of its own.
                channels = value;
                NotifyPropertyChanged("Channels");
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
    /// One row of the channel list: the device's record and the values being edited.
    /// </summary>
    public class ChannelListItemModel
    {
        public ChannelListItemModel(ChannelRecord record)
        {
            Record = record;
            RemokonNo = record.RemokonNo;
            // Only 1 counts as true, so 0 or any other value starts the box unchecked; Keyword
            // below follows the same rule.
            View = record.View == 1;
            Keyword = record.Keyword == 1;
        }

        public ChannelRecord Record { get; private set; }

        public int RemokonNo { get; set; }

        public bool View { get; set; }

        public bool Keyword { get; set; }

        /// <summary>
        /// True when an edited value differs from the device's.
        /// </summary>
        public bool IsChanged
        {
            // Compares against the unchanged record, so editing a value and then setting it back
            // reads as unchanged. For example, with View 1 on the device, clearing the box and
            // checking it again gives true != (1 == 1), which is false.
            get { return RemokonNo != Record.RemokonNo || View != (Record.View == 1) || Keyword != (Record.Keyword == 1); }
        }
    }
}
