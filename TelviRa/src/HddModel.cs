/*
 * A bindable record of one recording folder. Every setter stores its value and then raises
 * PropertyChanged with the property's own name, so a bound list row refreshes as soon as any field
 * changes. The two string fields start as empty strings rather than null.
 */
using System;
using System.ComponentModel;

namespace TelviRa
{
    /// <summary>
    /// One recording folder in the HDD list. It notifies, so an edit shows in the list at once.
    /// </summary>
    public class HddModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // With no subscriber yet, the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        // 登録ID
        int id;
        public int Id
        {
            get { return id; }
            // The event is raised even when the new value equals the old one.
            set
            {
                id = value;
                // The name passed must match the property exactly, or bindings never see the
                // change.
                this.NotifyPropertyChanged("Id");
            }
        }

        // hdd名
        string hddId = "";
        public string HddId
        {
            get { return hddId; }
            set
            {
                hddId = value;
                this.NotifyPropertyChanged("HddId");
            }
        }

        // パス
        string path = "";
        public string Path
        {
            get { return path; }
            set
            {
                path = value;
                this.NotifyPropertyChanged("Path");
            }
        }

        // 自動削除
        int autoDelete;
        public int AutoDelete
        {
            get { return autoDelete; }
            set
            {
                autoDelete = value;
                this.NotifyPropertyChanged("AutoDelete");
            }
        }

        int removeVolume;
        public int RemoveVolume
        {
            get { return removeVolume; }
            set
            {
                removeVolume = value;
                this.NotifyPropertyChanged("RemoveVolume");
            }
        }
    }
}
