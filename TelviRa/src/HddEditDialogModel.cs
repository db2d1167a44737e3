/*
 * Holds the fields of the HDD edit dialog and raises PropertyChanged from every setter so that
 * bound controls refresh. ShowHddEditDialog fills HddId, Path and SelectedAutoDelete before the
 * dialog is shown, and afterwards reads HddId and SelectedAutoDelete.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;

namespace TelviRa
{
    public class HddEditDialogModel : INotifyPropertyChanged
    {
        //----------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // With no subscriber the event is null, so the check avoids a NullReferenceException
            // before any binding attaches.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        //----------------------------------------------------------------------

        // hdd名
        string hddId = "";
        public string HddId
        {
            get { return hddId; }
            set
            {
                // The notification is raised even when the new value equals the old one.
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
        List<AutoRemoveViewModel> autoDeletes = new List<AutoRemoveViewModel>()
        {   
            new AutoRemoveViewModel() { TypeView = "しない", AutoDelete = 0 },
            new AutoRemoveViewModel() { TypeView = "する", AutoDelete = 1 }
        };
        /// <summary>
        /// The index order matters: ShowHddEditDialog maps AutoDelete 1 to entry [1] ("する") and any
        /// other value to entry [0] ("しない"), so replacing or reordering this list changes that
        /// mapping.
        /// </summary>
        public List<AutoRemoveViewModel> AutoDeletes
        {
            get { return autoDeletes; }
            set
            {
                autoDeletes = value;
                this.NotifyPropertyChanged("AutoDeletes");
            }
        }

        // 選択中の自動削除
        AutoRemoveViewModel selectedAutoDelete = null;
        /// <summary>
        /// Starts null. ShowHddEditDialog assigns one of the AutoDeletes entries before the dialog
        /// is shown.
        /// </summary>
        public AutoRemoveViewModel SelectedAutoDelete
        {
            get { return selectedAutoDelete; }
            set
            {
                selectedAutoDelete = value;
                this.NotifyPropertyChanged("SelectedAutoDelete");
            }
        }
    }
}
