/*
 * Holds the state of the HDD list dialog and raises PropertyChanged from each setter for the
 * bindings. Assigning SelectedHdd also hides the notice and enables or disables the buttons, so
 * any code that sets it gets those side effects. IpAddress and PortNo give the service address
 * that every action in HddListDialog uses.
 */
using System;
using System.Collections.ObjectModel;

using System.ComponentModel;
using System.Windows;

namespace TelviRa
{
    public class HddListDialogModel : INotifyPropertyChanged
    {
        //----------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        //----------------------------------------------------------------------

        // HDDリスト
        ObservableCollection<HddModel> hdds = new ObservableCollection<HddModel>();
        public ObservableCollection<HddModel> Hdds
        {
            get { return hdds; }
            set
            {
                hdds = value;
                this.NotifyPropertyChanged("Hdds");
            }
        }

        // 選択中のHDD
        HddModel selectedHdd = null;
        public HddModel SelectedHdd
        {
            get { return selectedHdd; }
            set
            {
                selectedHdd = value;
                this.NotifyPropertyChanged("SelectedHdd");
                // Any selection change, including a change to null, hides the notice shown by
                // Select_Click, the delete path and FirstHddSelect.
                this.MessageVisible = Visibility.Hidden;

                // IsEnableButton follows the selection: a non-null row enables the buttons and
                // null disables them.
                if (selectedHdd != null)
                {
                    this.IsEnableButton = true;
                }
                else
                {
                    this.IsEnableButton = false;
                }
            }
        }
        
        // 使用中のHDD
        HddModel useHdd = null;
        /// <summary>
        /// UseHdd is the entry object and UseHddId its name, kept separately. HddListDialog sets
        /// both together, while Delete_Click may clear only UseHddId.
        /// </summary>
        public HddModel UseHdd
        {
            get { return useHdd; }
            set
            {
                useHdd = value;
                this.NotifyPropertyChanged("UseHdd");
            }
        }

        // 使用中のHDD
        string useHddId = "";
        public string UseHddId
        {
            get { return useHddId; }
            set
            {
                useHddId = value;
                this.NotifyPropertyChanged("UseHddId");
            }
        }
        
        // 通知表示
        Visibility messageVisible = Visibility.Hidden;
        public Visibility MessageVisible
        {
            get { return messageVisible; }
            set
            {
                messageVisible = value;
                this.NotifyPropertyChanged("MessageVisible");
            }
        }

        // ボタン状態
        bool isEnableButton = false;
        public bool IsEnableButton
        {
            get { return isEnableButton; }
            set
            {
                isEnableButton = value;
                this.NotifyPropertyChanged("IsEnableButton");
            }
        }

        // IPアドレス
        string ipAddress = "";
        public string IpAddress
        {
            get { return ipAddress; }
            set 
            {
                ipAddress = value;
                this.NotifyPropertyChanged("IpAddress");
            }
        }

        // ポート番号
        int portNo = 7165;
        /// <summary>
        /// This default applies when the caller assigns no port; the window reads it when it loads.
        /// </summary>
        public int PortNo
        {
            get { return portNo; }
            set 
            {
                portNo = value;
                this.NotifyPropertyChanged("PortNo");
            }
        }
    }
}
